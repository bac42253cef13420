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
    /// <summary>
    /// Animated banner with play/pause and rewind. Plays an embedded GIF if the resource exists,
    /// otherwise frames drawn by BannerPainter.
    /// </summary>
    internal sealed class AnimationPanel : Panel
    {
        private readonly Timer 帧计时器;
        private readonly Button 播放按钮;
        private readonly Button 回头按钮;
        private Image GIF动画;
        private Stream 动画资源;
        private int 当前帧;
        private readonly Label 状态;
        private readonly Panel 画布;

        internal AnimationPanel()
        {
            // 1000 / 6 = 166 ms per tick, so about 6 frames per second.
            帧计时器 = new Timer { Interval = 1000 / 6 };
            播放按钮 = new IconButton { Text = StringTable.GetString27(), Width = 92, Height = 30 };
            回头按钮 = new IconButton { Text = StringTable.CachedString678(), Width = 120, Height = 30 };
            状态 = new Label { AutoSize = true, Text = StringTable.CachedString679() };
            画布 = new DoubleBufferedPanel { Dock = DockStyle.Fill };
            var 标题 = new Label
            {
                Text = StringTable.CachedString680(),
                AutoSize = false,
                Dock = DockStyle.Top,
                Height = 30,
                Font = Theme.CreateFont(11, FontStyle.Bold),
            };
            var 操作区 = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 37, WrapContents = false };
            操作区.Controls.AddRange(new Control[] { 播放按钮, 回头按钮, 状态 });
            状态.Margin = new Padding(10, 9, 0, 0);
            Controls.Add(画布);
            Controls.Add(操作区);
            Controls.Add(标题);

            动画资源 = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.CachedString681());
            if (动画资源 != null)
            {
                GIF动画 = Image.FromStream(动画资源);
            }

            画布.Paint += 绘制当前画面;
            画布.Resize += (发送者, 参数) => 画布.Invalidate();
            帧计时器.Tick += 前进动画;
            播放按钮.Click += 切换播放状态;
            回头按钮.Click += 回到首帧;
            // Resumes only when shown and the play button shows its "playing" caption, so hiding
            // and reshowing a paused banner keeps it paused.
            VisibleChanged += (发送者, 参数) => 帧计时器.Enabled = Visible && 播放按钮.Text == StringTable.GetString27();
            DoubleBuffered = true;
            MinimumSize = new Size(250, 240);
            Padding = new Padding(12);
            // Starts playing at once when the control is created visible.
            帧计时器.Enabled = Visible;
        }

        /// <summary>
        /// The GIF is disposed before its stream, which must stay open as long as the image is
        /// used.
        /// </summary>
        protected override void Dispose(bool 销毁中)
        {
            if (销毁中)
            {
                帧计时器.Dispose();
                GIF动画?.Dispose();
                动画资源?.Dispose();
            }
            base.Dispose(销毁中);
        }

        private void 绘制当前画面(object 发送者, PaintEventArgs 参数)
        {
            参数.Graphics.Clear(Theme.DeepNavy);
            // A minimised or collapsed canvas has no area to draw into.
            if (画布.Width < 1 || 画布.Height < 1)
            {
                return;
            }

            // Fits an 800x440 frame while keeping its aspect. A 400x440 canvas gives scale 0.5, a
            // 400x220 area, centred at y = 110.
            float 缩放 = Math.Min(画布.Width / 800f, 画布.Height / 440f);
            var 区域 = new Rectangle(
                (画布.Width - (int)(800 * 缩放)) / 2,
                (画布.Height - (int)(440 * 缩放)) / 2,
                (int)(800 * 缩放),
                (int)(440 * 缩放));
            if (GIF动画 != null)
            {
                参数.Graphics.DrawImage(GIF动画, 区域);
                return;
            }

            BannerPainter.DrawFrame(参数.Graphics, 区域, 当前帧);
        }

        private void 前进动画(object 发送者, EventArgs 参数)
        {
            // Wraps after the GIF's last frame, or after 252 drawn frames (42 seconds at 6 fps).
            当前帧 = (当前帧 + 1) % Math.Max(1, GIF动画?.GetFrameCount(FrameDimension.Time) ?? 252);
            if (GIF动画 != null)
            {
                GIF动画.SelectActiveFrame(FrameDimension.Time, 当前帧);
            }
            // Frame / 6 is the elapsed time in whole seconds at 6 fps.
            状态.Text = StringTable.CachedString682() + (当前帧 / 6).ToString(StringTable.CachedString683()) + StringTable.CachedString684();
            画布.Invalidate();
        }

        private void 切换播放状态(object 发送者, EventArgs 参数)
        {
            // The button caption follows the timer state and is what VisibleChanged checks.
            帧计时器.Enabled = !帧计时器.Enabled;
            播放按钮.Text = 帧计时器.Enabled ? StringTable.GetString27() : StringTable.CachedString685();
        }

        private void 回到首帧(object 发送者, EventArgs 参数)
        {
            当前帧 = 0;
            if (GIF动画 != null)
            {
                GIF动画.SelectActiveFrame(FrameDimension.Time, 0);
            }
            状态.Text = StringTable.CachedString679();
            画布.Invalidate();
        }
    }
}
