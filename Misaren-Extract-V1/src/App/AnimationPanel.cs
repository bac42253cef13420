/*
 * Shows a looping animation in a fixed 800 by 440 frame, scaled to fit the panel, with a
 * play/pause button, a rewind button and a label of elapsed seconds. A timer ticking about six
 * times a second advances a shared frame index. That index either selects the active frame of a
 * GIF loaded from the assembly's resources or, when that resource is absent, is passed to
 * BannerPainter to draw the frame. Playback state is the timer's Enabled flag, mirrored in the
 * play button's text, which the visibility handler reads back to decide whether to resume.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using App.Selection;
using Resources;

namespace App
{
    internal sealed class AnimationPanel : Panel
    {
        private readonly Timer frameTimer;
        private readonly Button playButton;
        private readonly Button rewindButton;
        /// <summary>
        /// The stream is kept open for the image's whole lifetime because a GDI+ image made with
        /// Image.FromStream keeps reading from its stream; both are released in Dispose.
        /// </summary>
        private Image gifAnimation;
        private Stream animationStream;
        private int currentFrame;
        private readonly Label statusLabel;
        private readonly Panel canvas;

        internal AnimationPanel()
        {
            // Integer division gives 166 ms, a little over six ticks per second, which the seconds
            // shown in the status label assume.
            frameTimer = new Timer { Interval = 1000 / 6 };
            playButton = new IconButton { Text = StringTable.GetString27(), Width = 92, Height = 30 };
            rewindButton = new IconButton { Text = StringTable.CachedString678(), Width = 120, Height = 30 };
            statusLabel = new Label { AutoSize = true, Text = StringTable.CachedString679() };
            canvas = new DoubleBufferedPanel { Dock = DockStyle.Fill };
            var title = new Label
            {
                Text = StringTable.CachedString680(),
                AutoSize = false,
                Dock = DockStyle.Top,
                Height = 30,
                Font = Theme.CreateFont(11, FontStyle.Bold),
            };
            var actionBar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 37, WrapContents = false };
            actionBar.Controls.AddRange(new Control[] { playButton, rewindButton, statusLabel });
            statusLabel.Margin = new Padding(10, 9, 0, 0);
            Controls.Add(canvas);
            Controls.Add(actionBar);
            Controls.Add(title);

            // Null when the resource is missing, in which case no GIF is loaded and frames are
            // drawn by BannerPainter instead.
            animationStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.CachedString681());
            if (animationStream != null)
            {
                gifAnimation = Image.FromStream(animationStream);
            }

            canvas.Paint += DrawCurrentFrame;
            canvas.Resize += (sender, e) => canvas.Invalidate();
            frameTimer.Tick += AdvanceAnimation;
            playButton.Click += TogglePlayback;
            rewindButton.Click += RewindToStart;
            // Hiding the panel stops the timer; showing it again restarts it only if the button
            // still shows the playing label, so a paused animation stays paused.
            VisibleChanged += (sender, e) => frameTimer.Enabled = Visible && playButton.Text == StringTable.GetString27();
            DoubleBuffered = true;
            MinimumSize = new Size(250, 240);
            Padding = new Padding(12);
            // Playback begins according to the visibility reported at construction; later changes
            // go through the VisibleChanged handler.
            frameTimer.Enabled = Visible;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                frameTimer.Dispose();
                // The image is disposed before the stream it reads from.
                gifAnimation?.Dispose();
                animationStream?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void DrawCurrentFrame(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(Theme.DeepNavy);
            // Skips drawing for a zero-sized canvas, where the scale would be zero and the target
            // rectangle empty.
            if (canvas.Width < 1 || canvas.Height < 1)
            {
                return;
            }

            // Uses the largest scale at which the 800 by 440 design size fits, then centres it; a
            // 400 by 440 canvas gives scale 0.5 and a 400 by 220 area at (0, 110).
            float scale = Math.Min(canvas.Width / 800f, canvas.Height / 440f);
            var area = new Rectangle(
                (canvas.Width - (int)(800 * scale)) / 2,
                (canvas.Height - (int)(440 * scale)) / 2,
                (int)(800 * scale),
                (int)(440 * scale));
            if (gifAnimation != null)
            {
                e.Graphics.DrawImage(gifAnimation, area);
                return;
            }

            BannerPainter.DrawFrame(e.Graphics, area, currentFrame);
        }

        /// <summary>
        /// Math.Max(1, ...) keeps the modulus from being zero if the GIF reports no frames.
        /// </summary>
        private void AdvanceAnimation(object sender, EventArgs e)
        {
            // Wraps after the GIF's last frame, or after 252 drawn frames (42 seconds at 6 fps).
            currentFrame = (currentFrame + 1) % Math.Max(1, gifAnimation?.GetFrameCount(FrameDimension.Time) ?? BannerPainter.FrameCount);
            if (gifAnimation != null)
            {
                gifAnimation.SelectActiveFrame(FrameDimension.Time, currentFrame);
            }
            // The frame index divided by 6 approximates whole seconds at the timer's rate, so
            // frame 13 shows 2.
            statusLabel.Text = StringTable.CachedString682() + (currentFrame / 6).ToString(StringTable.CachedString683()) + StringTable.CachedString684();
            canvas.Invalidate();
        }

        private void TogglePlayback(object sender, EventArgs e)
        {
            // The timer's Enabled flag is the playback state, and the button text follows it.
            frameTimer.Enabled = !frameTimer.Enabled;
            playButton.Text = frameTimer.Enabled ? StringTable.GetString27() : StringTable.CachedString685();
        }

        private void RewindToStart(object sender, EventArgs e)
        {
            // Rewinding leaves the play or pause state as it is and only resets the index, the
            // GIF's active frame and the status text.
            currentFrame = 0;
            if (gifAnimation != null)
            {
                gifAnimation.SelectActiveFrame(FrameDimension.Time, 0);
            }
            statusLabel.Text = StringTable.CachedString679();
            canvas.Invalidate();
        }
    }
}
