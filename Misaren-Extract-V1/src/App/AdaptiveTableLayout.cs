/*
 * Before each layout pass of a five-row panel, sets the third row's height to 30% of the client
 * height, clamped to 215–235.
 */
using System;
using System.Windows.Forms;

namespace App
{
    internal sealed class AdaptiveTableLayout : TableLayoutPanel
    {
        private bool adjusting;
        protected override void OnLayout(LayoutEventArgs e)
        {
            // The adjusting flag stops the height change from re-entering this check during
            // layout.
            if (!adjusting && RowStyles.Count == 5) { adjusting = true; try { float height = Math.Max(215f, Math.Min(235f, ClientSize.Height * .3f)); if (Math.Abs(RowStyles[2].Height - height) > 1f) RowStyles[2].Height = height; } finally { adjusting = false; } }
            base.OnLayout(e);
        }
    }
}
