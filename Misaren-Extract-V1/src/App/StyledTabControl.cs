/*
 * Supplies the app's visual styling: an owner-drawn tab strip, a recursive routine that restyles a
 * control tree, and a list entry type. ApplyTheme sets each control's font and colors from a dark
 * flag. It adds type-specific tweaks and role overrides chosen by comparing the control's Tag text
 * with StringTable strings. It passes the dark flag to StyledTabControl through UseAccentColors,
 * which OnDrawItem reads on the next repaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Resources;

namespace App
{
    internal sealed class StyledTabControl : TabControl
    {
        /// <summary>
        /// Set by ControlThemer.ApplyTheme to its dark flag; it switches tabs from a white
        /// background with navy text to a navy background with light text.
        /// </summary>
        internal bool UseAccentColors;
        internal StyledTabControl()
        {
            // OwnerDrawFixed makes WinForms call OnDrawItem for every tab and give each tab the
            // same 210x44 size.
            this.DrawMode = TabDrawMode.OwnerDrawFixed;
            this.ItemSize = new Size(210, 44);
            this.Padding = new Point(18, 10);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // The selected tab gets bold text in AccentColor plus an underline bar; other tabs use
            // the regular font and the theme's foreground.
            bool sel = e.Index == this.SelectedIndex;
            Color bg = this.UseAccentColors ? Theme.Navy : Color.White;
            Color fg = this.UseAccentColors ? Color.FromArgb(223, 234, 244) : Theme.PanelNavy;
            using (SolidBrush b = new SolidBrush(bg)) { e.Graphics.FillRectangle(b, e.Bounds); }
            Rectangle rc = e.Bounds;
            // Shrinks the text area by 12 px on each side and 3 px top and bottom, so a 210x44 tab
            // draws its text within 186x38 and long titles end in an ellipsis.
            rc.Inflate(-12, -3);
            using (Font f = Theme.CreateFont(9f, sel ? FontStyle.Bold : FontStyle.Regular))
                TextRenderer.DrawText(e.Graphics, this.TabPages[e.Index].Text, f, rc, sel ? ControlThemer.AccentColor : fg,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter);
            // The underline spans the same 12 px inset as the text and is 3 px tall, starting 4 px
            // above the tab's bottom edge.
            if (sel)
                using (SolidBrush c = new SolidBrush(ControlThemer.AccentColor))
                    e.Graphics.FillRectangle(c, e.Bounds.Left + 12, e.Bounds.Bottom - 4, e.Bounds.Width - 24, 3);
        }
    }

    internal static class ControlThemer
    {
        internal static readonly Color AccentColor = Color.FromArgb(220, 38, 38);
        internal static readonly Color PrimaryColor = Color.FromArgb(0, 174, 70);

        /// <summary>
        /// Applies general font and colors first, then type-specific settings, then role overrides,
        /// so the later assignments win for matching controls.
        /// </summary>
        internal static void ApplyTheme(Control c, bool dark)
        {
            Color row = dark ? Theme.Navy : Color.White;
            Color ink = dark ? Color.FromArgb(235, 242, 251) : Theme.PanelNavy;
            Color muted = dark ? Color.FromArgb(158, 179, 204) : Color.FromArgb(99, 116, 132);
            Color border = dark ? Color.FromArgb(49, 67, 88) : Theme.BorderColor;
            // The role is the control's Tag as text; roles only switch on when this string equals
            // one of the StringTable values.
            string role = Convert.ToString(c.Tag);
            c.Font = Theme.CreateFont(9f, FontStyle.Regular);
            c.ForeColor = ink;
            // Forms get the page background, while every other control gets the row color.
            c.BackColor = c is Form ? (dark ? Theme.DeepNavy : Theme.PageBackground) : row;
            if (c is Label l)
            {
                l.BackColor = Color.Transparent;
                if (role == StringTable.GetString236()) { l.Font = Theme.CreateFont(11f, FontStyle.Bold); l.ForeColor = AccentColor; }
                if (role == StringTable.GetString73()) l.ForeColor = muted;
            }
            if (c is TextBox t)
            {
                t.BorderStyle = BorderStyle.FixedSingle;
                if (role == StringTable.GetString237())
                {
                    t.Font = Theme.CreateFont(19f, FontStyle.Regular);
                    t.TextAlign = HorizontalAlignment.Center;
                }
            }
            if (c is ComboBox cb) cb.FlatStyle = FlatStyle.Flat;
            // Only stores the flag; the tab colors change when the control next repaints its tabs.
            if (c is StyledTabControl ts) ts.UseAccentColors = dark;
            if (c is Button b)
            {
                b.FlatStyle = FlatStyle.Flat;
                b.FlatAppearance.BorderSize = 1;
                b.FlatAppearance.BorderColor = border;
                b.ForeColor = ink;
                b.BackColor = row;
                b.Cursor = Cursors.Hand;
                // These role checks come after the general button colors, so a role button keeps
                // its own colors instead of the defaults.
                if (role == StringTable.GetString106())
                {
                    b.BackColor = PrimaryColor;
                    b.ForeColor = Color.White;
                    b.FlatAppearance.BorderColor = PrimaryColor;
                    b.Font = Theme.CreateFont(9f, FontStyle.Bold);
                }
                if (role == StringTable.GetString107())
                {
                    b.BackColor = dark ? Color.FromArgb(65, 30, 43) : Color.FromArgb(255, 240, 242);
                    b.ForeColor = dark ? Color.FromArgb(255, 171, 183) : Color.FromArgb(173, 40, 64);
                }
                if (role == StringTable.GetString238())
                {
                    b.Font = Theme.CreateFont(15f, FontStyle.Regular);
                    b.BackColor = dark ? Theme.DeepNavy : Theme.PageBackground;
                }
            }
            if (c is DataGridView g)
            {
                g.EnableHeadersVisualStyles = false;
                g.BackgroundColor = row;
                g.DefaultCellStyle.BackColor = row;
                g.DefaultCellStyle.ForeColor = ink;
                g.DefaultCellStyle.SelectionBackColor = dark ? Color.FromArgb(22, 68, 54) : Color.FromArgb(225, 247, 235);
                g.DefaultCellStyle.SelectionForeColor = ink;
                g.ColumnHeadersDefaultCellStyle.BackColor = Theme.DeepNavy;
                g.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
                g.ColumnHeadersDefaultCellStyle.Font = Theme.CreateFont(8.5f, FontStyle.Bold);
                g.ColumnHeadersHeight = 36;
                g.RowTemplate.Height = 34;
                g.GridColor = border;
                // Returning here skips both the recursion into the grid's child controls and the
                // role check below.
                return;
            }
            // Children are styled before the role check below, so that check's DeepNavy and white
            // colors overwrite what the recursion set on direct children.
            foreach (Control child in c.Controls) ApplyTheme(child, dark);
            if (role == StringTable.GetString239())
            {
                c.BackColor = Theme.DeepNavy;
                foreach (Control child in c.Controls)
                {
                    child.BackColor = Theme.DeepNavy;
                    child.ForeColor = Color.White;
                    if (child is Label) child.Font = Theme.CreateFont(14f, FontStyle.Bold);
                }
            }
        }
    }

    /// <summary>
    /// ToString returns Title, so list and combo controls holding these items show the Title text.
    /// </summary>
    internal sealed class ListItem
    {
        internal string Key;
        internal string Title;
        internal string Subtitle;
        internal Item Details;
        public override string ToString() { return Title; }
    }
}
