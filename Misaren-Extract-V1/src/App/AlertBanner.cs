/*
 * Validates alert records from a payload and shows them one at a time in a banner docked at the
 * top, which rotates through the alerts active at the current time and hides itself when none are.
 * SetAlerts parses the items with Alert.Parse and compares a key for the batch with the previous
 * one. It then chooses the alert to show through Pick. A 33 ms timer runs Tick, which scrolls the
 * text, moves to the next alert and clears the banner once 45 s pass without a new batch. OnPaint
 * draws the kind label and the scrolling text from the shared fields current, shift and
 * contentWidth.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Resources;

namespace App;
internal sealed class Alert {
    internal string Id, Text, Kind;
    internal long Sequence;
    internal double Start, End;
    /// <summary>
    /// Reads each field through the SignedApiClient helpers, then throws one exception if any check
    /// fails: the Id must match the pattern, the Text must be 1 to 600 characters with no control
    /// characters, the Kind must be one of three values, the Sequence must be at least 1, and Start
    /// and End must be finite with End after Start.
    /// </summary>
    internal static Alert Parse(object m) {
        var d = SignedApiClient.AsDictionary(m);
        var alert = new Alert { Id = SignedApiClient.GetString(d, StringTable.GetString0()), Text = SignedApiClient.GetString(d, StringTable.GetString1()), Kind = SignedApiClient.GetString(d, StringTable.GetString2()), Sequence = SignedApiClient.GetLong(d, StringTable.GetString3()), Start = Convert.ToDouble(d[StringTable.GetString4()]), End = Convert.ToDouble(d[StringTable.GetString5()]) };
        if (!Regex.IsMatch(alert.Id, StringTable.GetString6()) || alert.Text.Length < 1 || alert.Text.Length > 600 ||
            alert.Text.Any(char.IsControl) || !new[] { StringTable.GetString7(), StringTable.GetString8(), StringTable.GetString9() }.Contains(alert.Kind) ||
            alert.Sequence < 1 || double.IsNaN(alert.Start) || double.IsInfinity(alert.Start) ||
            double.IsNaN(alert.End) || double.IsInfinity(alert.End) || alert.End <= alert.Start) throw new Exception(StringTable.GetString10());
        return alert;
    }
}
internal sealed class Banner : Control {
    private readonly Timer timer = new() { Interval = 33 };
    private readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Restarted on every SetAlerts call, so it measures the age of the latest batch.
    /// </summary>
    private readonly Stopwatch receivedClock = Stopwatch.StartNew();
    private readonly ToolTip tooltip = new() { AutoPopDelay = 20000, InitialDelay = 400 };
    private readonly Font labelFont = new(StringTable.GetString11(), 8.5f, FontStyle.Bold);
    private List<Alert> pending = [];
    private Alert? current;
    private Func<long> nowMs;
    /// <summary>
    /// Key of the last accepted batch, used by SetAlerts to tell a changed batch from a repeated
    /// one.
    /// </summary>
    private string rawBatch = StringTable.GetString12();
    private int contentWidth;
    /// <summary>
    /// Pixels the text has scrolled left; Pick resets it to zero.
    /// </summary>
    private float shift;
    /// <summary>
    /// Clock time of the previous tick, used to compute each frame's delta.
    /// </summary>
    private double shownAt;
    /// <summary>
    /// Scrolling starts only when the clock reaches this value, which Pick sets 2 s after a new
    /// alert appears.
    /// </summary>
    private double resumeAt;
    private bool hovered;
    private bool staticMode;
    /// <summary>
    /// nowMs gives the time compared with each alert's Start and End, so both must use its units.
    /// Clicking or pressing Space toggles staticMode, which pauses scrolling.
    /// </summary>
    internal Banner(Func<long> nowMs) {
        this.nowMs = nowMs;
        Dock = DockStyle.Top;
        Height = 56;
        Visible = false;
        TabStop = true;
        Cursor = Cursors.Hand;
        Font = new(StringTable.GetString11(), 18, FontStyle.Bold);
        AccessibleRole = AccessibleRole.StaticText;
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        timer.Tick += (_, _) => Tick();
        MouseEnter += (_, _) => hovered = true;
        MouseLeave += (_, _) => { hovered = false; shownAt = clock.Elapsed.TotalSeconds; };
        Click += (_, _) => { staticMode = !staticMode; Invalidate(); };
        KeyDown += (_, e) => { if (e.KeyCode == Keys.Space) { staticMode = !staticMode; e.Handled = true; e.SuppressKeyPress = true; Invalidate(); } };
    }
    /// <summary>
    /// Every check runs before pending is replaced, so a payload with more than 200 items or any
    /// invalid item throws and leaves the old state in place.
    /// </summary>
    internal void SetAlerts(object payload) {
        var o = SignedApiClient.AsDictionary(payload);
        object[] items = SignedApiClient.AsArray(o[StringTable.GetString13()]);
        if (items.Length > 200) throw new Exception(StringTable.GetString14());
        var next = items.Select(Alert.Parse).ToList();
        // The key joins each alert's Id and Sequence, so a new sequence number or a new order
        // counts as a changed batch.
        string raw = string.Join(StringTable.GetString15(), next.Select(Raw));
        pending = next;
        receivedClock.Restart();
        // A changed batch clears current, so Pick starts again at the first visible alert. For a
        // repeated batch, the alert with the same Id is looked up again, and Pick runs if it is
        // gone.
        if (rawBatch != raw) { rawBatch = raw; current = null; Pick(); }
        else if (current != null) { current = pending.FirstOrDefault(n => n.Id == current.Id); if (current == null) Pick(); }
        if (pending.Count > 0) timer.Start(); else { timer.Stop(); current = null; Visible = false; }
    }
    /// <summary>
    /// Resetting rawBatch makes the next SetAlerts call count as a changed batch.
    /// </summary>
    internal void Clear() { pending.Clear(); current = null; rawBatch = StringTable.GetString12(); timer.Stop(); Visible = false; }
    private static string Raw(Alert n) => string.Concat(n.Id, StringTable.GetString20(), n.Sequence);
    /// <summary>
    /// Moves to the next alert active now, wrapping around. With 3 visible alerts and current at
    /// index 2, (2+1)%3 gives index 0. If current is null or no longer visible, FindIndex gives -1,
    /// so the first alert is chosen.
    /// </summary>
    private void Pick() {
        long now = nowMs();
        var visible = pending.Where(n => n.Start <= now && n.End > now).ToList();
        int idx = current == null ? -1 : visible.FindIndex(n => n.Id == current.Id);
        current = visible.Count == 0 ? null : visible[(idx + 1) % visible.Count];
        shift = 0; resumeAt = clock.Elapsed.TotalSeconds + 2; shownAt = clock.Elapsed.TotalSeconds;
        Visible = current != null;
        if (current == null) return;
        // The measured width decides when scrolling has moved the whole text past and when the
        // wrapped copy is drawn.
        contentWidth = TextRenderer.MeasureText(current.Text, Font, Size.Empty, TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width;
        BackColor = current.Kind == StringTable.GetString7() ? Color.FromArgb(163, 28, 43) : current.Kind == StringTable.GetString8() ? Color.FromArgb(19, 100, 65) : Color.FromArgb(17, 24, 39);
        ForeColor = Color.White;
        AccessibleName = current.Text; AccessibleDescription = StringTable.GetString16();
        tooltip.SetToolTip(this, current.Text);
        AccessibilityNotifyClients(AccessibleEvents.NameChange, -1); Invalidate();
    }
    /// <summary>
    /// Each delta is capped at 0.2 s, so a late tick cannot make the text jump. The speed is 65
    /// px/s at a height of 56, so a 33 ms tick moves the text about 2.1 px. With menu animation
    /// off, the text does not move, and the next alert comes 12 s after resumeAt, which is 14 s
    /// after Pick.
    /// </summary>
    private void Tick() {
        if (IsDisposed) return;
        long now = nowMs();
        var batchAge = receivedClock.Elapsed;
        if (batchAge.TotalSeconds > 45) { Clear(); return; }
        // The timer stops here when nothing is active, and only SetAlerts starts it again.
        if (current == null || current.End <= now || current.Start > now) { Pick(); if (current == null) { timer.Stop(); return; } }
        double seconds = clock.Elapsed.TotalSeconds;
        double delta = Math.Min(0.2, seconds - shownAt); shownAt = seconds;
        if (!hovered && !staticMode && seconds >= resumeAt) {
            if (SystemInformation.IsMenuAnimationEnabled) { shift += (float)(delta * 65 * Height / 56); if (shift > contentWidth + 40) Pick(); }
            else if (seconds >= resumeAt + 12) Pick();
        }
        Invalidate();
    }

    protected override void OnFontChanged(EventArgs e) {
        base.OnFontChanged(e);
        if (current != null) contentWidth = TextRenderer.MeasureText(current.Text, Font, Size.Empty, TextFormatFlags.SingleLine | TextFormatFlags.NoPadding).Width;
    }
    /// <summary>
    /// The layout scales with Height/56. The label sits in the left column and the text is clipped
    /// between the margins. A second copy of the text is drawn contentWidth+40 px after the first,
    /// so the text appears to wrap around as it scrolls.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e) {
        base.OnPaint(e);
        if (current == null) return;
        float scale = Height / 56f;
        int left = (int)(118 * scale), right = ClientSize.Width - (int)(14 * scale);
        string label = current.Kind == StringTable.GetString7() ? StringTable.GetString19() : current.Kind == StringTable.GetString8() ? StringTable.GetString18() : StringTable.GetString17();
        TextRenderer.DrawText(e.Graphics, label, labelFont, new Rectangle((int)(12 * scale), 0, left - (int)(20 * scale), Height), Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        var clip = new Rectangle(left, 0, Math.Max(1, right - left), Height);
        var state = e.Graphics.Save(); e.Graphics.SetClip(clip);
        TextRenderer.DrawText(e.Graphics, current.Text, Font, new Point(left - (int)shift, (Height - Font.Height) / 2), Color.White, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding);
        if (shift > 0) TextRenderer.DrawText(e.Graphics, current.Text, Font, new Point(left - (int)shift + contentWidth + 40, (Height - Font.Height) / 2), Color.White, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding);
        e.Graphics.Restore(state);
        if (Focused) ControlPaint.DrawFocusRectangle(e.Graphics, Rectangle.Inflate(ClientRectangle, -3, -3), Color.White, BackColor);
    }
    /// <summary>
    /// Also disposes the Font that the constructor created.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing) { timer.Dispose(); tooltip.Dispose(); labelFont.Dispose(); Font.Dispose(); }
        base.Dispose(disposing);
    }
}
