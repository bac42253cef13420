/*
 * Shared colors, a font family and a rounded, bordered panel that hosts a single input field. The
 * font family is chosen once per run, with a fallback when the preferred family is not installed.
 * RoundedInputPanel fills a rounded shape in its own BackColor over the parent's color and then
 * outlines it. Both steps use CardPanel.CreateRoundedPath with radius 8.
 */
namespace App
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Text;
    using System.Linq;
    using System.Web.Script.Serialization;
    using System.Windows.Forms;

    internal static class Theme // Shared visual tokens keep every page, dialog, list, toolbar, input and badge consistent.
    {
        internal static readonly Color DeepNavy = Color.FromArgb(11, 20, 39), Navy = Color.FromArgb(20, 36, 61), AccentBlue = Color.FromArgb(37, 99, 235), AccentTeal = Color.FromArgb(22, 200, 190), PageBackground = Color.FromArgb(243, 246, 251), PanelNavy = Color.FromArgb(19, 35, 59), BorderColor = Color.FromArgb(226, 232, 240); // Palette
        /// <summary>
        /// Evaluated once when the class initializes, and uses a second table name if no installed
        /// family matches the preferred one.
        /// </summary>
        internal static readonly string FontName = new InstalledFontCollection().Families.Any(family => family.Name == Resources.StringTable.GetPreferredFontName()) ? Resources.StringTable.GetPreferredFontName() : Resources.StringTable.GetString11();
        internal static Font CreateFont(float size, FontStyle style = FontStyle.Regular) { return new Font(FontName, size, style); }
        /// <summary>
        /// Linear per-channel blend that returns an opaque color. For example, (0,0,0) to
        /// (200,100,50) at 0.5 gives (100,50,25). An amount outside 0 to 1 can push a channel
        /// beyond 0–255, which FromArgb rejects.
        /// </summary>
        internal static Color BlendColors(Color from, Color to, float amount) { return Color.FromArgb((int)(from.R + (to.R - from.R) * amount), (int)(from.G + (to.G - from.G) * amount), (int)(from.B + (to.B - from.B) * amount)); }
    }

    internal sealed class RoundedInputPanel : Panel // Bordered field container.
    {
        internal Color OutlineColor = Theme.BorderColor;
        /// <summary>
        /// The TextBox border is removed and the ComboBox is made flat so the panel outline is the
        /// only border, and combo boxes get tighter padding.
        /// </summary>
        internal RoundedInputPanel(Control field) { SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true); Padding = new Padding(11, 8, 11, 7); Height = 39; Margin = new Padding(0, 0, 10, 0); TabStop = false; field.Dock = DockStyle.Fill; field.Margin = Padding.Empty; if (field is TextBox textBox) textBox.BorderStyle = BorderStyle.None; if (field is ComboBox comboBox) { comboBox.FlatStyle = FlatStyle.Flat; Padding = new Padding(8, 6, 8, 5); } Controls.Add(field); }
        /// <summary>
        /// Clearing with the parent's color makes the corners outside the rounded fill blend in.
        /// Sizes below 3 pixels are skipped.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) { e.Graphics.Clear(Parent == null ? Theme.PageBackground : Parent.BackColor); e.Graphics.SmoothingMode = SmoothingMode.AntiAlias; if (Width < 3 || Height < 3) return; using (var path = Selection.CardPanel.CreateRoundedPath(new Rectangle(0, 0, Width - 1, Height - 1), 8)) using (var brush = new SolidBrush(BackColor)) e.Graphics.FillPath(brush, path); }
        /// <summary>
        /// The outline is drawn after base painting, and Width-1 and Height-1 keep the right and
        /// bottom edges inside the control.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) { base.OnPaint(e); if (Width < 3 || Height < 3) return; e.Graphics.SmoothingMode = SmoothingMode.AntiAlias; using (var path = Selection.CardPanel.CreateRoundedPath(new Rectangle(0, 0, Width - 1, Height - 1), 8)) using (var pen = new Pen(OutlineColor)) e.Graphics.DrawPath(pen, path); }
    }
}
