/*
 * Builds bold caption labels and supplies the form's background, surface, text and muted-text
 * colors. Each color method reads the darkMode field on every call: light mode returns Theme
 * values or fixed RGB colors, and dark mode returns fixed RGB colors.
 */
using System.Drawing;
using System.Windows.Forms;
using Resources;

namespace App
{
    internal sealed partial class MainForm : Form
    {
        #region Methods

        /// <summary>
        /// Auto-sized so the label grows to fit the text; the 8-pixel bottom margin spaces it from
        /// the control below.
        /// </summary>
        private static Label CreateCaptionLabel(string text)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.Font = Theme.CreateFont(8f, FontStyle.Bold);
            label.Tag = StringTable.GetString73();
            label.Margin = new Padding(0, 0, 0, 8);
            return label;
        }

        #endregion

        /// <summary>
        /// The result is not cached, so after darkMode changes, colors must be fetched again.
        /// </summary>
        private Color BackgroundColor()
        {
            if (!darkMode)
            {
                return Theme.PageBackground;
            }

            return Color.FromArgb(11, 20, 39);
        }

        private Color SurfaceColor()
        {
            if (!darkMode)
            {
                return Color.White;
            }

            return Color.FromArgb(20, 36, 61);
        }

        private Color TextColor()
        {
            if (!darkMode)
            {
                return Theme.PanelNavy;
            }

            return Color.FromArgb(236, 242, 252);
        }

        private Color MutedTextColor()
        {
            if (!darkMode)
            {
                return Color.FromArgb(105, 124, 151);
            }

            return Color.FromArgb(155, 175, 202);
        }
    }
}
