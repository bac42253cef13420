/*
 * Runs a two-page setup dialog and draws an animated seven-page banner. Page 0 shows embedded
 * text, and its accept check box must be ticked before Next is enabled. Page 1 shows four option
 * check boxes and the data directory. Next on page 1 copies the check boxes into the shared
 * DisplayOptions, calls SelfUpdater.Install, may launch the application, and then closes the
 * dialog with OK. The field _page is shared by ShowPage, OnNextClick and OnAcceptChanged, and the
 * check boxes are long-lived fields that are moved between pages. BannerPainter is stateless: the
 * caller passes a frame number, and it draws that frame into any rectangle.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace App
{
    /// <summary>
    /// The dialog closes with OK only after the Install call returns without throwing. Closing
    /// through the Cancel button or Escape gives DialogResult.Cancel.
    /// </summary>
    internal sealed class SetupDialog : Form
    {
        private readonly StoragePaths _paths;
        private readonly DisplayOptions _options;
        /// <summary>
        /// Read only in OnNextClick, where a launch is attempted only when both this flag and the
        /// chosen ShowScale option are true.
        /// </summary>
        private readonly bool _canLaunch;
        /// <summary>
        /// ShowPage clears and refills this panel on every page change. The check boxes below are
        /// fields rather than locals, so they survive the Clear and keep their Checked state when
        /// the user goes back and forth.
        /// </summary>
        private readonly Panel _contentPanel = new();
        private readonly Button _nextButton = new();
        private readonly Button _backButton = new();
        private readonly CheckBox _acceptCheckBox = new();
        private readonly CheckBox _labelsCheckBox = new();
        private readonly CheckBox _markersCheckBox = new();
        private readonly CheckBox _regionsCheckBox = new();
        private readonly CheckBox _scaleCheckBox = new();
        /// <summary>
        /// Holds 0 or 1. OnNextClick uses it to decide between advancing and installing, and
        /// OnAcceptChanged uses it to decide whether acceptance gates Next.
        /// </summary>
        private int _page;

        internal SetupDialog(StoragePaths paths, DisplayOptions options, bool canLaunch)
        {
            _paths = paths;
            _options = options;
            _canLaunch = canLaunch;
            Text = Resources.StringTable.GetString610();
            Name = Resources.StringTable.GetString611();
            // The hard-coded control positions below assume this 800-pixel width. For example,
            // Next at Left 648 with Width 132 ends at 780, which leaves the same 20 pixels as the
            // footer padding.
            ClientSize = new Size(800, 650);
            MinimumSize = new Size(720, 600);
            StartPosition = FormStartPosition.CenterScreen;
            Font = new Font(Resources.StringTable.GetString11(), 10F);
            BackColor = Color.FromArgb(245, 247, 250);
            ForeColor = Color.FromArgb(20, 36, 55);
            // With Dpi scaling, the fixed pixel positions and sizes below are scaled with the
            // screen DPI instead of staying at raw pixel values.
            AutoScaleMode = AutoScaleMode.Dpi;

            using (Stream icon = typeof(SetupDialog).Assembly.GetManifestResourceStream(Resources.StringTable.GetString74()))
                Icon = new Icon(icon);

            Panel header = new()
            {
                Dock = DockStyle.Top,
                Height = 100,
                BackColor = Color.FromArgb(11, 23, 42)
            };

            PictureBox bannerPictureBox = new()
            {
                Left = 24,
                Top = 16,
                Width = 280,
                Height = 65,
                SizeMode = PictureBoxSizeMode.Zoom
            };

            // Image.FromStream needs its stream to stay open for as long as the image lives.
            // Copying into a new Bitmap lets both the stream and the first image be disposed when
            // the block ends. The Dispose override releases the copy.
            using (Stream bannerStream = typeof(SetupDialog).Assembly.GetManifestResourceStream(Resources.StringTable.GetString78()))
            using (var image = Image.FromStream(bannerStream))
                bannerPictureBox.Image = new Bitmap(image);

            header.Controls.Add(bannerPictureBox);


            header.Controls.Add(new Label
            {
                Text = Resources.StringTable.GetString612(),
                ForeColor = Color.White,
                AutoSize = true,
                Left = 495,
                Top = 40
            });

            Panel footer = new()
            {
                Dock = DockStyle.Bottom,
                Height = 66,
                Width = ClientSize.Width,
                Padding = new Padding(20)
            };

            // Because DialogResult is Cancel, a click closes a modal dialog with Cancel without
            // any handler. Assigning it to CancelButton below also makes Escape press it.
            Button cancelButton = new()
            {
                Text = Resources.StringTable.GetString482(),
                Width = 100,
                Height = 34,
                Left = 20,
                Top = 16,
                DialogResult = DialogResult.Cancel
            };

            _nextButton.Text = Resources.StringTable.GetString243();
            _nextButton.Width = 132;
            _nextButton.Height = 34;
            // Anchoring to the top right keeps Next at the right edge when the form is widened
            // beyond 800 pixels.
            _nextButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _nextButton.Left = 648;
            _nextButton.Top = 16;
            _nextButton.BackColor = Color.FromArgb(0, 165, 70);
            _nextButton.ForeColor = Color.White;
            _nextButton.FlatStyle = FlatStyle.Flat;
            _backButton.Text = Resources.StringTable.GetString242();
            _backButton.Width = 118;
            _backButton.Height = 34;
            // Back ends at 518 + 118 = 636, which leaves a 12-pixel gap before Next at 648.
            // Copying Next's anchor makes both buttons move together.
            _backButton.Left = 518;
            _backButton.Top = 16;
            _backButton.Anchor = _nextButton.Anchor;
            _backButton.Click += new EventHandler(OnBackClick);
            _nextButton.Click += new EventHandler(OnNextClick);
            footer.Controls.AddRange(new Control[] { cancelButton, _backButton, _nextButton });
            CancelButton = cancelButton;
            // WinForms docks controls in reverse order of addition. So the header (added last)
            // takes the top first, the footer takes the bottom, and the Fill panel added first
            // gets only the space left between them.
            _contentPanel.Dock = DockStyle.Fill;
            _contentPanel.Padding = new Padding(24, 12, 24, 6);
            Controls.Add(_contentPanel);
            Controls.Add(footer);
            Controls.Add(header);
            _acceptCheckBox.Text = Resources.StringTable.GetString613();
            _acceptCheckBox.Name = Resources.StringTable.GetString614();
            // Docked to the bottom of whichever panel it is added to, so it stays under the text
            // box on page 0.
            _acceptCheckBox.Dock = DockStyle.Bottom;
            _acceptCheckBox.Height = 42;
            // Acceptance can change while page 0 is showing, so Next has to be re-evaluated on
            // every toggle and not only in ShowPage.
            _acceptCheckBox.CheckedChanged += new EventHandler(OnAcceptChanged);
            // All four options start checked and have a fixed height of 40. This default stays in
            // place unless stored state overrides it below.
            foreach (CheckBox checkBox in new[]
            {
                _labelsCheckBox,
                _markersCheckBox,
                _regionsCheckBox,
                _scaleCheckBox
            })
            {
                checkBox.Checked = true;
                checkBox.AutoSize = false;
                checkBox.Height = 40;
                checkBox.Dock = DockStyle.Top;
            }
            _labelsCheckBox.Text = Resources.StringTable.GetString615();
            _labelsCheckBox.Name = Resources.StringTable.GetString616();
            _markersCheckBox.Text = Resources.StringTable.GetString617();
            _regionsCheckBox.Text = Resources.StringTable.GetString618();
            _regionsCheckBox.Name = Resources.StringTable.GetString619();
            _scaleCheckBox.Text = Resources.StringTable.GetString620();
            {
                // Stored values are applied only when IsInstallationValid says so. Only the
                // labels, markers and regions boxes are restored; the scale box always starts
                // checked. Each stored value goes through Convert.ToBoolean, so a bool true or the
                // string "True" both tick the box.
                Dictionary<string, object> state = SelfUpdater.ReadState(paths);
                if (SelfUpdater.IsInstallationValid(paths))
                {
                    foreach (Tuple<CheckBox, string> tuple in new[]
                    {
                        Tuple.Create(_labelsCheckBox, Resources.StringTable.GetString589()),
                        Tuple.Create(_markersCheckBox, Resources.StringTable.GetString590()),
                        Tuple.Create(_regionsCheckBox, Resources.StringTable.GetString591())
                    })
                    {
                        if (state.ContainsKey(tuple.Item2))
                            tuple.Item1.Checked = Convert.ToBoolean(state[tuple.Item2]);
                    }
                }
                // Shown last so that Next starts disabled, because the accept box is unchecked at
                // this point.
                ShowPage(0);
            }
        }

        /// <summary>
        /// Rebuilds the content panel for the given page. Any value other than 0 gets the options
        /// layout, and Back is visible only on page 1. Next's enabled rule here is the same
        /// expression as in OnAcceptChanged. The two must stay in step, or Next could be enabled
        /// without acceptance.
        /// </summary>
        private void ShowPage(int page)
        {
            _page = page;
            _contentPanel.Controls.Clear();
            _backButton.Visible = page == 1;
            _nextButton.Enabled = page != 0 || _acceptCheckBox.Checked;
            _nextButton.Text = page == 0 ? Resources.StringTable.GetString243() : Resources.StringTable.GetString621();
            if (page == 0)
            {
                // The text comes from SelfUpdater.ReadEmbeddedText every time page 0 is shown, so
                // returning with Back reloads it.
                RichTextBox licenseBox = new()
                {
                    ReadOnly = true,
                    Dock = DockStyle.Fill,
                    Text = SelfUpdater.ReadEmbeddedText(),
                    BackColor = Color.White,
                    BorderStyle = BorderStyle.FixedSingle,
                    Font = new Font(Resources.StringTable.GetString11(), 9F),
                    DetectUrls = true,
                    ScrollBars = RichTextBoxScrollBars.Vertical
                };
                // Added in this order because of the reverse docking rule: the heading label
                // claims the top and the check box claims the bottom before the Fill text box
                // takes the middle.
                _contentPanel.Controls.Add(licenseBox);
                _contentPanel.Controls.Add(_acceptCheckBox);
                _contentPanel.Controls.Add(new Label
                {
                    Text = Resources.StringTable.GetString622(),
                    Dock = DockStyle.Top,
                    Height = 36,
                    Font = new Font(Resources.StringTable.GetString11(), 16F, FontStyle.Bold)
                });
                // Return here so the page 1 controls below are never added on top of page 0.
                return;
            }
            // Controls are added to this panel in reverse of their on-screen order, because the
            // last added docks first. From top down, the result is: the heading, the directory
            // label, labels, markers, regions and scale, with the long label docked at the bottom.
            Panel optionsPanel = new()
            {
                Dock = DockStyle.Fill
            };
            optionsPanel.Controls.Add(new Label
            {
                Text = Resources.StringTable.GetString623(),
                Dock = DockStyle.Bottom,
                Height = 112
            });
            optionsPanel.Controls.Add(_scaleCheckBox);
            optionsPanel.Controls.Add(_regionsCheckBox);
            optionsPanel.Controls.Add(_markersCheckBox);
            optionsPanel.Controls.Add(_labelsCheckBox);
            optionsPanel.Controls.Add(new Label
            {
                Text = Resources.StringTable.GetString624() + _paths.DataDirectory,
                Dock = DockStyle.Top,
                Height = 76
            });
            optionsPanel.Controls.Add(new Label
            {
                Text = Resources.StringTable.GetString625(),
                Dock = DockStyle.Top,
                Height = 44,
                Font = new Font(Resources.StringTable.GetString11(), 16F, FontStyle.Bold)
            });
            _contentPanel.Controls.Add(optionsPanel);
        }

        /// <summary>
        /// On page 0, Next only advances. On page 1, it runs the install. Acceptance is checked
        /// again in both branches even though the button is disabled without it.
        /// </summary>
        private void OnNextClick(object sender, EventArgs e)
        {
            if (_page == 0)
            {
                if (_acceptCheckBox.Checked)
                    ShowPage(1);
                return;
            }
            if (!_acceptCheckBox.Checked)
                return;
            // The choices are written into the shared options object before Install is called, so
            // Install receives them. The object keeps these values even if Install then throws.
            _options.ShowLabels = _labelsCheckBox.Checked;
            _options.ShowMarkers = _markersCheckBox.Checked;
            _options.ShowRegions = _regionsCheckBox.Checked;
            _options.ShowScale = _scaleCheckBox.Checked;
            // Both buttons are disabled and the wait cursor is shown because Install runs on the
            // UI thread. This stops a second click from starting a second install.
            _nextButton.Enabled = _backButton.Enabled = false;
            Cursor = Cursors.WaitCursor;
            try
            {
                SelfUpdater.Install(_paths, _options, SelfUpdater.GetExecutablePath());
                // A launch is tried only when the scale option is on and the caller allowed
                // launching. If the running executable is the same path as DataFile, a message is
                // shown instead of launching.
                if (_options.ShowScale && _canLaunch)
                {
                    if (SelfUpdater.PathsEqual(SelfUpdater.GetExecutablePath(), _paths.DataFile))
                        MessageBox.Show(Resources.StringTable.GetString626(), Resources.StringTable.GetString574());
                    else
                    {
                        // Launch failures are caught here so they do not reach the outer catch.
                        // The install still counts as done, and the dialog still closes with OK.
                        try
                        {
                            SelfUpdater.LaunchApplication(_paths);
                        }
                        catch (Exception launchError)
                        {
                            MessageBox.Show(Resources.StringTable.GetString627() + launchError.Message + Resources.StringTable.GetString628(), Resources.StringTable.GetString574(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                }
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception installError)
            {
                MessageBox.Show(installError.Message, Resources.StringTable.GetString629(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                _nextButton.Enabled = _backButton.Enabled = true;
            }
            finally
            {
                // Runs on both success and failure, so the wait cursor never stays after this
                // handler.
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Walks the top-level controls and one level into each Panel to dispose PictureBox images.
        /// This reaches the banner Bitmap in the header, which the form owns. Then base.Dispose
        /// releases the controls themselves.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Control control in Controls)
                {
                    if (control is Panel panel)
                    {
                        foreach (Control c in panel.Controls)
                        {
                            if (c is PictureBox pb && pb.Image != null)
                                pb.Image.Dispose();
                        }
                    }
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The accept box keeps its state across pages, so Next is already enabled on return if it
        /// was ticked before.
        /// </summary>
        private void OnBackClick(object sender, EventArgs e)
        {
            ShowPage(0);
        }

        /// <summary>
        /// On page 1 the expression is always true, so unticking is not possible there and Next
        /// stays enabled.
        /// </summary>
        private void OnAcceptChanged(object sender, EventArgs e)
        {
            _nextButton.Enabled = _page != 0 || _acceptCheckBox.Checked;
        }
    }

    /// <summary>
    /// Has no state. Every drawing object is created and disposed within a single call, so frames
    /// can be drawn in any order.
    /// </summary>
    internal static class BannerPainter
    {
        /// <summary>
        /// Holds seven entries indexed by page number 0 to 6. PageDescriptions must stay the same
        /// length, and both must match the 7 used in DrawFrame.
        /// </summary>
        private static readonly string[] PageTitles = new[]
        {
            Resources.StringTable.GetString664(),
            Resources.StringTable.GetString665(),
            Resources.StringTable.GetString666(),
            Resources.StringTable.GetString667(),
            Resources.StringTable.GetString668(),
            Resources.StringTable.GetString669(),
            Resources.StringTable.GetString670()
        };

        private static readonly string[] PageDescriptions = new[]
        {
            Resources.StringTable.GetString671(),
            Resources.StringTable.GetString672(),
            Resources.StringTable.GetString673(),
            Resources.StringTable.GetString674(),
            Resources.StringTable.GetString675(),
            Resources.StringTable.GetString676(),
            Resources.StringTable.GetString677()
        };

        /// <summary>
        /// Seven pages of 36 frames make one whole cycle of the drawn banner.
        /// </summary>
        internal const int FrameCount = 252;
        /// <summary>
        /// This is the last index of the seven pages, 7 minus 1.
        /// </summary>
        internal const int LastPageIndex = 6;

        /// <summary>
        /// Splits the frame into a page and a progress value. For example, frame 100 gives page 100
        /// / 36 % 7 = 2 and progress 28 / 35 = 0.8. Frame 252 wraps back to page 0. Frames must not
        /// be negative: the C# remainder would give a negative page and an invalid array index.
        /// </summary>
        internal static void DrawFrame(Graphics graphics, Rectangle bounds, int frame)
        {
            int page = frame / 36 % 7;
            // Dividing by 35 rather than 36 makes progress run from 0 on a page's first frame to
            // exactly 1 on its last.
            float progress = frame % 36 / 35f;
            // Saving and restoring the Graphics state undoes the transforms and smoothing mode
            // below, so the caller's Graphics is left unchanged.
            GraphicsState state = graphics.Save();
            graphics.TranslateTransform(bounds.X, bounds.Y);
            // Everything after this is drawn on a fixed 800 by 440 canvas. For example, bounds of
            // 400 by 220 draw everything at half size. If the aspect ratio differs, the two axes
            // are stretched differently.
            graphics.ScaleTransform(bounds.Width / 800f, bounds.Height / 440f);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Color background = Color.FromArgb(11, 20, 39);
            Color surface = Color.FromArgb(20, 36, 61);
            Color light = Color.FromArgb(236, 242, 252);
            Color muted = Color.FromArgb(155, 175, 202);
            Color accent = Color.FromArgb(37, 99, 235);
            Color highlight = Color.FromArgb(22, 200, 190);
            using (var solidBrush = new SolidBrush(background))
                graphics.FillRectangle(solidBrush, 0, 0, 800, 440);
            DrawText(graphics, Resources.StringTable.GetString630(), 24f, 18f, 12f, highlight, true);
            DrawText(graphics, Resources.StringTable.GetString631(), 505f, 18f, 10f, muted, false);
            DrawText(graphics, PageTitles[page], 24f, 48f, 23f, light, true);
            using (var font = new Font(Resources.StringTable.GetString11(), 11f))
            using (var solidBrush = new SolidBrush(muted))
                graphics.DrawString(PageDescriptions[page], font, solidBrush, new RectangleF(24f, 91f, 750f, 49f));
            // The inner card spans x 24 to 776 and y 146 to 392. Every page's content is placed
            // inside it.
            using (var solidBrush = new SolidBrush(surface))
                graphics.FillRectangle(solidBrush, 24, 146, 752, 246);
            DrawText(graphics, Resources.StringTable.GetString79(), 42f, 158f, 13f, light, true);
            if (page == 0)
            {
                FillBox(graphics, 55, 209, 315, 58, accent);
                DrawText(graphics, Resources.StringTable.GetString632(), 75f, 226f, 16f, light, true);
                FillBox(graphics, 410, 207, 330, 120, background);
                DrawText(graphics, Resources.StringTable.GetString633(), 428f, 223f, 13f, light, true);
                // The second line switches text halfway through the page's 36 frames.
                DrawText(graphics, progress > 0.5 ? Resources.StringTable.GetString635() : Resources.StringTable.GetString634(), 428f, 264f, 12f, muted, false);
            }
            else if (page == 1)
            {
                DrawText(graphics, Resources.StringTable.GetString127(), 52f, 200f, 14f, light, true);
                FillBox(graphics, 52, 237, 432, 42, background);
                // The field text changes after a quarter of the page. The button turns to the
                // highlight colour and changes text after 0.65.
                DrawText(graphics, progress > 0.25 ? Resources.StringTable.GetString637() : Resources.StringTable.GetString636(), 66f, 247f, 14f, muted, false);
                FillBox(graphics, 505, 237, 230, 42, progress > 0.65 ? highlight : accent);
                DrawText(graphics, progress > 0.65 ? Resources.StringTable.GetString638() : Resources.StringTable.GetString35(), 526f, 249f, 13f, light, true);
            }
            else if (page == 2)
            {
                string[] labels =
                {
                    Resources.StringTable.GetString100(),
                    Resources.StringTable.GetString101(),
                    Resources.StringTable.GetString102()
                };
                string[] values =
                {
                    Resources.StringTable.GetString639(),
                    Resources.StringTable.GetString640(),
                    Resources.StringTable.GetString641()
                };
                // Draws three columns at x = 52, 287 and 522. Value i appears once progress passes
                // i * 0.22. At progress 0 no value is shown, column 0 appears from the second
                // frame, and column 2 appears after 0.44.
                for (int i = 0; i < 3; i++)
                {
                    int x = 52 + i * 235;
                    DrawText(graphics, labels[i], x, 209f, 12f, muted, false);
                    FillBox(graphics, x, 243, 221, 48, background);
                    DrawText(graphics, progress > i * 0.22f ? values[i] : Resources.StringTable.GetString642(), x + 11, 259f, 12f, light, true);
                }
            }
            else if (page == 3)
            {
                // Draws two columns at x 52 and 402. Row j of column i is ticked once progress
                // passes (j + i) * 0.18, so the last row of the second column needs more than
                // 0.54.
                for (int i = 0; i < 2; i++)
                {
                    int x = 52 + i * 350;
                    DrawText(graphics, i == 0 ? Resources.StringTable.GetString644() : Resources.StringTable.GetString643(), x, 198f, 13f, light, true);
                    string[] items = i != 0
                        ? new[]
                        {
                            Resources.StringTable.GetString645(),
                            Resources.StringTable.GetString646(),
                            Resources.StringTable.GetString647()
                        }
                        : new[]
                        {
                            Resources.StringTable.GetString648(),
                            Resources.StringTable.GetString649(),
                            Resources.StringTable.GetString650()
                        };
                    for (int j = 0; j < 3; j++)
                    {
                        bool done = progress > (j + i) * 0.18f;
                        FillBox(graphics, x, 233 + j * 32, 19, 19, done ? accent : background);
                        if (done)
                            DrawText(graphics, Resources.StringTable.GetString651(), x + 2, 232 + j * 32, 12f, light, true);
                        DrawText(graphics, items[j], x + 31, 232 + j * 32, 13f, light, false);
                    }
                }
            }
            else if (page == 4)
            {
                FillBox(graphics, 52, 200, 215, 43, accent);
                DrawText(graphics, Resources.StringTable.GetString26(), 64f, 212f, 13f, light, true);
                // The counter climbs with progress and reaches 12500 on the page's last frame. It
                // is formatted with a format string from the table.
                DrawText(graphics, ((int)(progress * 12500f)).ToString(Resources.StringTable.GetString140()) + Resources.StringTable.GetString652(), 330f, 204f, 25f, light, true);
                DrawText(graphics, Resources.StringTable.GetString653(), 330f, 247f, 12f, muted, false);
                // Draws (int)(progress * 5) rows, which runs from 0 to 5. All five appear only on
                // the last frame: 34 / 35 * 5 is 4.86, which truncates to 4. Row colours alternate
                // by index.
                for (int i = 0; i < (int)(progress * 5f); i++)
                {
                    FillBox(graphics, 52, 265 + i * 21, 680, 17, i % 2 == 0 ? background : surface);
                    DrawText(graphics, Resources.StringTable.GetString654() + (i + 1) + Resources.StringTable.GetString655(), 65f, 264 + i * 21, 10f, muted, false);
                }
            }
            else if (page == 5)
            {
                DrawText(graphics, Resources.StringTable.GetString656(), 52f, 200f, 14f, light, true);
                for (int i = 0; i < 3; i++)
                    DrawText(graphics, Resources.StringTable.GetString657() + (i + 1) + Resources.StringTable.GetString658() + (progress > 0.5 ? Resources.StringTable.GetString659() : i == 1 ? Resources.StringTable.GetString660() : Resources.StringTable.GetString659()), 52f, 240 + i * 27, 13f, muted, false);
                // The overlay box appears only while progress is strictly between 0.2 and 0.65,
                // which is about frames 8 to 22 of the page.
                if (progress > 0.2 && progress < 0.65)
                {
                    FillBox(graphics, 453, 228, 245, 96, background);
                    DrawText(graphics, Resources.StringTable.GetString661(), 467f, 240f, 12f, light, true);
                    FillBox(graphics, 465, 272, 210, 32, accent);
                    DrawText(graphics, Resources.StringTable.GetString659(), 480f, 278f, 13f, light, true);
                }
                FillBox(graphics, 52, 346, 170, 31, accent);
                FillBox(graphics, 237, 346, 170, 31, accent);
                DrawText(graphics, Resources.StringTable.GetString30(), 68f, 351f, 12f, light, true);
                DrawText(graphics, Resources.StringTable.GetString31(), 253f, 351f, 12f, light, true);
            }
            else
            {
                // Reached for page 6 only, since page is always 0 to 6. At progress 0.5, the
                // accent colour moves from the second button to the first and the status text
                // changes.
                DrawText(graphics, Resources.StringTable.GetString109(), 52f, 202f, 16f, light, true);
                FillBox(graphics, 52, 239, 680, 42, background);
                DrawText(graphics, Resources.StringTable.GetString662() + (progress < 0.5 ? Resources.StringTable.GetString69() : Resources.StringTable.GetString67()), 66f, 251f, 13f, light, false);
                FillBox(graphics, 52, 305, 175, 40, progress < 0.5 ? surface : accent);
                DrawText(graphics, Resources.StringTable.GetString27(), 112f, 315f, 13f, light, true);
                FillBox(graphics, 242, 305, 175, 40, progress < 0.5 ? accent : surface);
                DrawText(graphics, Resources.StringTable.GetString28(), 286f, 315f, 13f, light, true);
                DrawText(graphics, Resources.StringTable.GetString663(), 443f, 317f, 12f, muted, false);
            }

            // Sets the pointer position. Pages 1 and 5 use fixed points. Page 3 moves from x 68 to
            // 418. Pages 0, 2, 4 and 6 move from x 180 to 265. Changing the nested ternaries
            // changes which pages move.
            float cursorX = page == 5 ? 550.0f : page != 3 ? (page != 1 ? 180f + progress * 85f : 550f) : 68f + progress * 350f;
            float cursorY = page == 5 ? 287 : page != 3 ? (page != 1 ? 229 : 259) : 245;
            // A translucent circle of alpha 210, about 21 units wide, is centred on the pointer
            // tip. The outline drawn after it ends at its start point, which closes the arrow
            // shape.
            using (var solidBrush = new SolidBrush(Color.FromArgb(210, highlight)))
                graphics.FillEllipse(solidBrush, cursorX - 10f, cursorY - 10f, 21f, 21f);
            using (var pen = new Pen(light, 2f))
                graphics.DrawLines(pen, new[]
                {
                    new PointF(cursorX, cursorY),
                    new PointF(cursorX + 12f, cursorY + 24f),
                    new PointF(cursorX + 15f, cursorY + 15f),
                    new PointF(cursorX + 24f, cursorY + 13f),
                    new PointF(cursorX, cursorY)
                });
            // Draws seven indicator bars, each 96 wide on a 108 step, ending at x 768 inside the
            // 800 canvas. Only the current page's bar uses the highlight colour.
            for (int i = 0; i < 7; i++)
                FillBox(graphics, 24 + i * 108, 410, 96, 4, i == page ? highlight : surface);
            graphics.Restore(state);
        }

        /// <summary>
        /// A new brush is made and disposed for each box. Coordinates are in the 800 by 440 canvas
        /// because DrawFrame has already applied its transform.
        /// </summary>
        private static void FillBox(Graphics graphics, int x, int y, int width, int height, Color color)
        {
            using (var solidBrush = new SolidBrush(color))
                graphics.FillRectangle(solidBrush, x, y, width, height);
        }

        /// <summary>
        /// A new font is made for each call at the given size. Since the transform is scaled, the
        /// size is in canvas units and grows or shrinks with the bounds.
        /// </summary>
        private static void DrawText(Graphics graphics, string text, float x, float y, float size, Color color, bool bold)
        {
            using (var font = new Font(Resources.StringTable.GetString11(), size, bold ? FontStyle.Bold : FontStyle.Regular))
            using (var solidBrush = new SolidBrush(color))
                graphics.DrawString(text, font, solidBrush, x, y);
        }
    }

    /// <summary>
    /// A panel with double-buffering enabled and ResizeRedraw set so it repaints
    /// fully when resized.
    /// </summary>
    internal sealed class DoubleBufferedPanel : Panel
    {
        internal DoubleBufferedPanel() : base()
        {
            // Painting into an off-screen buffer avoids visible flicker when a paint handler
            // redraws the whole area, for example on each banner frame.
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }
    }
}
