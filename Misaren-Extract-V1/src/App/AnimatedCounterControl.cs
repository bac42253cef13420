/*
 * Custom-painted control that shows a place's counter and animates increases. SetPlace records the
 * new target, a 50 ms timer calls AdvanceAnimation to ease the shown value toward it, and OnPaint
 * draws labels, a graphic with moving particles and the delta, all from the shared fields. Every
 * change of the shown number goes through SetDisplayedValue, which raises ValueChanged. Clicking,
 * Space or Return switches between the circular and the line graphic, and hiding the control stops
 * the timer and snaps the shown value to the target.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Resources;

namespace App
{
    sealed class AnimatedCounterControl : Control
    {
        /// <summary>
        /// Runs only while an increase is animating. SetPlace or becoming visible starts it; it
        /// stops when the 1.25 s window ends, when animation is turned off, when the control is
        /// hidden, or on dispose.
        /// </summary>
        readonly Timer animationTimer = new Timer { Interval = 50 };
        readonly Font titleFont = Theme.CreateFont(8F, FontStyle.Bold);
        readonly Font labelFont = Theme.CreateFont(8F, FontStyle.Regular);
        readonly Font valueFont = Theme.CreateFont(13F, FontStyle.Bold);
        string placeId = StringTable.GetString12();
        string placeKind = StringTable.GetString12();
        string deltaText = StringTable.Eb();
        /// <summary>
        /// targetValue is the latest value given, displayedValue the number currently shown,
        /// startValue where the running animation began, and delta the size of the last increase,
        /// which is zero after a reset.
        /// </summary>
        long targetValue; long displayedValue; long startValue, delta;
        /// <summary>
        /// MinValue makes the elapsed time huge, so nothing counts as animating until an increase
        /// sets a real start.
        /// </summary>
        DateTime animationStart = DateTime.MinValue;
        bool animated = true, circularView = true;

        /// <summary>
        /// Raised only when the shown value actually changes, once for each step of an animation.
        /// </summary>
        internal Action<long> ValueChanged;
        internal long GetTargetValue() => this.targetValue;
        internal long GetDisplayedValue() => this.displayedValue;
        internal long GetDelta() => this.delta;
        internal bool IsTimerRunning() => this.animationTimer.Enabled;
        internal bool IsAnimated() => this.animated;
        internal void SetAnimated(bool enabled)
        {
            // Turning animation off stops the timer and jumps to the target, so the shown number
            // never stays partway.
            this.animated = enabled; if (!enabled) { this.animationTimer.Stop(); this.SetDisplayedValue(this.targetValue); }
            Invalidate();
        }

        internal AnimatedCounterControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Theme.DeepNavy; TabStop = true; Cursor = Cursors.Hand; AccessibleRole = AccessibleRole.Graphic;
            AccessibleName = StringTable.EC();
            this.animationTimer.Tick += this.HandleTimerTick; Click += this.HandleClick; KeyDown += this.HandleKeyDown; VisibleChanged += this.HandleVisibleChanged;
        }

        internal void SetPlace(string id, long value, string kind)
        {
            // Negative input is clamped to zero. A new id or a lower value resets the counter
            // without animation, and a higher value for the same id animates the increase. An
            // equal value changes only the kind and the description.
            value = Math.Max(0, value); this.placeKind = kind;
            if (this.placeId != id || value < this.targetValue)
            {
                this.placeId = id; this.targetValue = value; this.delta = 0;
                this.deltaText = StringTable.Ec(); this.animationTimer.Stop(); this.SetDisplayedValue(value); this.animationStart = DateTime.MinValue;
            }
            else if (value > this.targetValue)
            {
                // The animation starts from the value on screen, so a second increase
                // mid-animation continues from there. For example, with 400 shown on the way to
                // 500, a new value of 700 gives a delta of 200 and an animation from 400 to 700.
                this.delta = value - this.targetValue; this.startValue = this.displayedValue; this.targetValue = value; this.animationStart = DateTime.UtcNow;
                this.deltaText = StringTable.ED() + this.delta.ToString(StringTable.GetString140()) + StringTable.Ed();
                // Without animation, or while the control is hidden, the value jumps at once;
                // HandleVisibleChanged may start the timer later.
                if (this.animated && Visible) this.animationTimer.Start(); else this.SetDisplayedValue(this.targetValue);
            }
            AccessibleDescription = this.GetKindLabel() + StringTable.EE() + this.targetValue.ToString(StringTable.GetString140()) + StringTable.Ee() + this.deltaText + StringTable.EF();
            Invalidate();
        }
        void SetDisplayedValue(long value)
        {
            // The early return keeps ValueChanged from firing for a repeated value.
            if (this.displayedValue == value) return; this.displayedValue = value;
            if (this.ValueChanged != null) this.ValueChanged(value);
        }

        void AdvanceAnimation()
        {
            var elapsed = (DateTime.UtcNow - this.animationStart).TotalSeconds;
            // Ease-out cubic over 0.55 s: progress is clamped to 0..1, and 1-(1-p)^3 puts most of
            // the growth first. For example, start 100, target 1100 and elapsed 0.275 s give p
            // 0.5, factor 0.875 and a shown value of 975.
            var progress = Math.Min(1, Math.Max(0, elapsed / 0.55));
            var currentValue = this.startValue + (long)((this.targetValue - this.startValue) * (1 - Math.Pow(1 - progress, 3)));
            this.SetDisplayedValue(Math.Min(this.targetValue, currentValue));
            // The value is final after 0.55 s, but the timer runs on to 1.25 s so OnPaint keeps
            // moving the particles; then the value snaps to the target and the timer stops.
            if (elapsed >= 1.25) { this.SetDisplayedValue(this.targetValue); this.animationTimer.Stop(); }
            Invalidate();
        }
        string GetKindLabel() => this.placeKind switch
        {
            var _ when this.placeKind == StringTable.GetString61() => StringTable.EH(),
            var _ when this.placeKind == StringTable.GetString66() || this.placeKind == StringTable.Ef() => StringTable.Eh(),
            var _ when this.placeKind == StringTable.GetString62() => StringTable.EI(),
            var _ when this.placeKind == StringTable.GetString63() || this.placeKind == StringTable.EG() => StringTable.Ei(),
            var _ when this.placeKind == StringTable.GetString64() || this.placeKind == StringTable.Eg() => StringTable.EJ(),
            var _ when this.placeKind == StringTable.GetString65() => StringTable.Ej(),
            _ => StringTable.EK()
        };
        static void DrawText(Graphics graphics, string text, Font font, Color color, Rectangle bounds, TextFormatFlags flags = TextFormatFlags.Default)
        { TextRenderer.DrawText(graphics, text, font, bounds, color, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | flags); }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            var width = ClientSize.Width; var height = ClientSize.Height;
            // Below this size there is no room for the layout, so nothing but the base paint is
            // drawn.
            if (width < 40 || height < 80) return;
            var accent = Theme.AccentTeal; var muted = Color.FromArgb(145, 165, 194);
            var light = Color.FromArgb(232, 241, 255); var dark = Color.FromArgb(40, 64, 93);
            DrawText(graphics, StringTable.Ek(), this.titleFont, accent, new Rectangle(7, 7, width - 14, 20));
            DrawText(graphics, this.GetKindLabel(), this.labelFont, muted, new Rectangle(7, 29, width - 14, 20));
            if (height >= 270) DrawText(graphics, StringTable.EL(), this.labelFont, muted, new Rectangle(7, 49, width - 14, 18));
            var elapsed = (DateTime.UtcNow - this.animationStart).TotalSeconds;
            // Particles are drawn only during the 1.25 s after an increase. An unset start gives a
            // huge elapsed time and so false.
            var transitioning = this.animated && this.delta > 0 && elapsed >= 0 && elapsed < 1.25;
            // Centre and radius scale with height, and the radius is kept within 14..44. For
            // height 200, cy is max(65, 62+18) = 80 and the radius is 68/2 = 34.
            float cx = width / 2F, cy = Math.Max(65F, (height - 76) / 2F + 18F);
            var radius = Math.Min(44F, Math.Max(14F, (height - 132) / 2F));
            // The graphic is drawn only when the height is at least 160 px.
            if (height >= 160)
            {
                using var pen = new Pen(dark, 1.2F);
                if (this.circularView)
                {
                    graphics.DrawEllipse(pen, cx - radius, cy - radius, radius * 2, radius * 2);
                    graphics.DrawEllipse(pen, cx - radius * .67F, cy - radius * .67F, radius * 1.34F, radius * 1.34F);
                    graphics.DrawLines(pen, new[] { new PointF(cx - radius * .8F, cy - radius * .5F), new PointF(cx, cy + radius * .65F), new PointF(cx + radius * .8F, cy - radius * .5F) });
                }
                else
                {
                    graphics.DrawLines(pen, new[] { new PointF(15F, cy + 15F), new PointF(cx - 20, cy - 17), new PointF(cx + 18, cy + 17), new PointF(width - 15F, cy - 15F) });
                    using var nodeBrush = new SolidBrush(dark);
                    foreach (var nodeX in new[] { 15F, cx - 20, cx + 18, width - 15F }) graphics.FillEllipse(nodeBrush, nodeX - 3, cy - 3, 6, 6);
                }
                if (transitioning)
                    for (var i = 0; i < 6; i++)
                    {
                        // Six particles, spaced a sixth of a cycle apart, each complete one cycle
                        // per 1.25 s. The circular path starts at the top; the line path runs left
                        // to right over one and a half sine waves of 17 px.
                        var phase = (elapsed / 1.25 + i / 6D) % 1;
                        float qx, qy;
                        if (this.circularView)
                        {
                            var angle = phase * Math.PI * 2 - Math.PI / 2; qx = cx + (float)Math.Cos(angle) * radius; qy = cy + (float)Math.Sin(angle) * radius;
                        }
                        else
                        {
                            qx = 15F + (width - 30) * (float)phase; qy = cy + (float)Math.Sin(phase * Math.PI * 3) * 17F;
                        }
                        using var haloBrush = new SolidBrush(Color.FromArgb(24, accent)); graphics.FillEllipse(haloBrush, qx - 9, qy - 9, 18, 18);
                        using var particleBrush = new SolidBrush(i % 2 == 0 ? accent : Color.FromArgb(96, 165, 250)); graphics.FillEllipse(particleBrush, qx - 2.5f, qy - 2.5f, 5, 5);
                    }
                DrawText(graphics, StringTable.El(), this.valueFont, light, new Rectangle((int)cx - 13, (int)cy - 13, 26, 26), TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            // Without the graphic, the delta text moves up under the labels.
            var textTop = height >= 160 ? height - 68 : 58;
            DrawText(graphics, this.delta > 0 ? StringTable.ED() + this.delta.ToString(StringTable.GetString140()) : StringTable.GetString314(), this.valueFont, light, new Rectangle(7, textTop, width - 14, 27));
            DrawText(graphics, this.delta > 0 ? StringTable.Em() : StringTable.EM(), this.labelFont, muted, new Rectangle(7, textTop + 27, width - 14, 18));
            if (height >= 180)
            {
                var scale = 1000L;
                while (scale <= this.targetValue && scale < 1000000000000L) scale *= 10;
                DrawText(graphics, StringTable.EN() + scale.ToString(StringTable.GetString140()), this.labelFont, accent, new Rectangle(7, height - 20, width - 14, 18));
            }
            if (Focused) ControlPaint.DrawFocusRectangle(graphics, new Rectangle(2, 2, width - 5, height - 5), muted, BackColor);
        }

        protected override void Dispose(bool disposing)
        {
            // The timer and the three fonts belong to this control and are released only when
            // managed resources are disposed.
            if (disposing) { this.animationTimer.Stop(); this.animationTimer.Dispose(); this.titleFont.Dispose(); this.labelFont.Dispose(); this.valueFont.Dispose(); }
            base.Dispose(disposing);
        }

        void HandleTimerTick(object sender, EventArgs e) { this.AdvanceAnimation(); }
        void HandleClick(object sender, EventArgs e) { this.circularView = !this.circularView; Invalidate(); }
        void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Return)
            {
                this.circularView = !this.circularView; Invalidate(); e.Handled = true;
            }
        }
        void HandleVisibleChanged(object sender, EventArgs e)
        {
            // Hiding ends any animation at once at the final value.
            if (!Visible) { this.animationTimer.Stop(); this.SetDisplayedValue(this.targetValue); return; }
            // The animation resumes only if it is still inside its 1.25 s window, from the value
            // shown, which is already final, so only the particles finish.
            if (this.animated && (DateTime.UtcNow - this.animationStart).TotalSeconds < 1.25) { this.startValue = this.displayedValue; this.animationTimer.Start(); }
        }
    }
}
