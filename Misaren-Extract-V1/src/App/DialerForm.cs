/*
 * Hosts a WinForms call desk that lists records from server-side sources or imported exports, lets
 * the user pick a phone number from a row, and places, tracks and ends calls through a SIP client.
 * A source chosen in the combo box sets the source, page offset, continuation token and optional
 * ItemReader that LoadGridAsync reads to fill the grid 100 rows at a time. A generation counter
 * and a semaphore keep late or overlapping loads from overwriting newer ones. Call and audio
 * actions go through GuardedRunAsync, which shows errors in the status bar, and VerifyLoginAsync,
 * which checks the session with the API before each action. Status and record callbacks from the
 * call client arrive off the UI thread and are marshalled back with RunOnUi. Closing cancels the
 * shared token, flushes a pending settings save and disposes the call client, timers, reader and
 * database.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Selection;
using Resources;

namespace App
{
    /// <summary>
    /// Owns every control it builds. Closing and closed handlers registered in the constructor
    /// release the long-lived services it creates.
    /// </summary>
    internal sealed class DialerForm : Form
    {
        /// <summary>
        /// Sends every server request, including the login check, and supplies the state directory
        /// where settings and the session database live.
        /// </summary>
        private readonly SignedApiClient apiClient;
        /// <summary>
        /// Holds imported exports; its change event rebuilds the source list, and each of its items
        /// becomes a source whose rows are read locally.
        /// </summary>
        private readonly ExportService exportService;
        /// <summary>
        /// Shared by the call client and the history view; its change event makes the history list
        /// refresh.
        /// </summary>
        private readonly SessionDatabase sessionDatabase;
        /// <summary>
        /// Registers, places calls, sends tones and mutes; UpdateButtons asks it whether it is
        /// registered or in a call.
        /// </summary>
        private readonly SipCallClient callClient;
        /// <summary>
        /// History list shown on the third tab; choosing an entry fills the dial box through
        /// OnRecordSelected.
        /// </summary>
        private readonly RecordListView recordListView;
        /// <summary>
        /// Lists server sources first, then export items, each wrapped in a ListItem whose Key is
        /// used to keep the selection across rebuilds.
        /// </summary>
        private readonly ComboBox sourceComboBox;
        /// <summary>
        /// Its columns are rebuilt on every load from the page's column list, and each row's Tag
        /// holds the CallRequest for that row.
        /// </summary>
        private readonly DataGridView recordsGrid;
        private readonly Label statusLabel;
        private readonly Label callInfoLabel;
        private readonly TextBox dialTextBox;
        private readonly Button callButton;
        private readonly Button hangUpButton;
        private readonly Button previousPageButton;
        private readonly Button nextPageButton;
        private readonly CheckBox autoRegisterToggle;
        private readonly CheckBox enabledToggle;
        private readonly Label dialPreviewLabel;
        /// <summary>
        /// Delays saving the dial rule and the two toggles by 350 ms, so a burst of typing ends in
        /// one save.
        /// </summary>
        private readonly Timer saveTimer;
        /// <summary>
        /// True while LoadSettings writes into controls, so the change events it sets off do not
        /// schedule a save.
        /// </summary>
        private bool loadingSettings;
        private readonly CheckBox muteCheckBox;
        private readonly TextBox serverTextBox;
        private readonly TextBox authNameTextBox;
        private readonly TextBox displayNameTextBox;
        private readonly TextBox passwordTextBox;
        private readonly TextBox domainTextBox;
        private readonly TextBox dialRuleTextBox;
        private readonly NumericUpDown portUpDown;
        private readonly ComboBox transportComboBox;
        private readonly ComboBox inputDeviceComboBox;
        private readonly ComboBox outputDeviceComboBox;
        private readonly ProgressBar levelProgressBar;
        /// <summary>
        /// Cancelled when the form closes so pending API calls, grid loads and audio delays stop;
        /// GuardedRunAsync treats the resulting cancellation as silent.
        /// </summary>
        private readonly System.Threading.CancellationTokenSource cancellation = new System.Threading.CancellationTokenSource();
        /// <summary>
        /// Lets only one grid load run between fetching and filling at a time; a new load waits for
        /// the previous one to release it.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim gridLock = new System.Threading.SemaphoreSlim(1);
        /// <summary>
        /// Raw source rows from the API or from SetRows; PopulateSources filters them into the
        /// combo box.
        /// </summary>
        private List<Dictionary<string, object>> sources = new List<Dictionary<string, object>>();
        /// <summary>
        /// Reader for the selected export item; it is null for server sources and is replaced and
        /// disposed each time the source changes.
        /// </summary>
        private ItemReader itemReader;
        /// <summary>
        /// Source in use for the grid; LoadGridAsync takes a copy at its start so a later change
        /// cannot mix sources within one load.
        /// </summary>
        private ListItem selectedSource;
        /// <summary>
        /// Record behind the number in the dial box; it is dropped when the typed number no longer
        /// matches one of its phone fields.
        /// </summary>
        private CallRequest currentRequest;
        /// <summary>
        /// Row offset of the shown page, always a multiple of 100 and never below 0.
        /// </summary>
        private int pageOffset;
        /// <summary>
        /// Raised by each LoadGridAsync call; a load whose captured value no longer matches has
        /// been replaced and discards its results.
        /// </summary>
        private int loadGeneration;
        /// <summary>
        /// Counts clock ticks so the slower checks run on every tenth second.
        /// </summary>
        private int tickCount;
        /// <summary>
        /// Continuation token from the last server page, sent with the next query; it is reset when
        /// the source changes or a refresh runs.
        /// </summary>
        private string nextPageToken = StringTable.GetString12();
        /// <summary>
        /// Stops OnSourceChanged from reloading while PopulateSources clears and refills the combo
        /// box.
        /// </summary>
        private bool populatingSources;
        /// <summary>
        /// Set while a registration runs, so a second registration, an audio test or a call cannot
        /// start then.
        /// </summary>
        private bool registering;
        /// <summary>
        /// Set while a microphone or tone test owns the audio endpoint; calls and registration are
        /// refused meanwhile.
        /// </summary>
        private bool audioTestRunning;
        /// <summary>
        /// Cleared by SetConnectionState(false) or on close; VerifyLoginAsync refuses to contact
        /// the server while it is false.
        /// </summary>
        private bool sessionActive = true;
        /// <summary>
        /// Set once at the start of closing; it makes the closing handler run once and stops
        /// RunOnUi and the menu wait loop.
        /// </summary>
        private bool closing;
        /// <summary>
        /// Set only during an audio test and disposed in that test's finally block.
        /// </summary>
        private NAudioEndpoint audioEndpoint;
        /// <summary>
        /// Latest call record pushed by the call client, shown in the side panel by UpdateCallInfo.
        /// </summary>
        private SessionRecord currentRecord;
        /// <summary>
        /// One-second tick that refreshes call details and, every tenth tick, the record and the
        /// session expiry check.
        /// </summary>
        private readonly Timer clockTimer = new Timer { Interval = 1000 };

        /// <summary>
        /// Builds a themed button whose minimum width is the measured text width plus 30 pixels, so
        /// labels are not clipped when AutoSize shrinks it.
        /// </summary>
        private static Button CreateButton(string text) => new IconButton
        {
            Text = text,
            Font = Theme.CreateFont(9f, FontStyle.Regular),
            MinimumSize = new Size(TextRenderer.MeasureText(text, Theme.CreateFont(9f, FontStyle.Regular)).Width + 30, 34),
            AutoSize = true,
            Height = 34,
            Margin = new Padding(4)
        };
        private static TextBox CreateTextBox() => new TextBox { Width = 230 };
        private static ComboBox CreateComboBox() => new ComboBox { Width = 230, DropDownStyle = ComboBoxStyle.DropDownList };

        /// <summary>
        /// Builds all controls and layout, wires events, and starts the clock; settings and sources
        /// are loaded later, in OnShown, once the form is visible.
        /// </summary>
        internal DialerForm(SignedApiClient client)
        {
            // The call client and history view share one SessionDatabase, so records written
            // during calls show up in history.
            apiClient = client;
            exportService = ExportService.ForClient(client);
            sessionDatabase = new SessionDatabase(client.GetStateDirectory());
            callClient = new SipCallClient(sessionDatabase);
            recordListView = new RecordListView(sessionDatabase);

            // All controls are created before BuildRecordsTab and BuildSettingsTab run, because
            // those methods place these fields into their tabs.
            sourceComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 440 };
            recordsGrid = new DataGridView();
            statusLabel = new Label { Dock = DockStyle.Bottom, Height = 36, TextAlign = ContentAlignment.MiddleLeft };
            callInfoLabel = new Label { AutoSize = false, Height = 84, Width = 250 };
            dialTextBox = new TextBox { Width = 245 };
            callButton = CreateButton(StringTable.GetString240());
            hangUpButton = CreateButton(StringTable.GetString241());
            previousPageButton = CreateButton(StringTable.GetString242());
            nextPageButton = CreateButton(StringTable.GetString243());
            autoRegisterToggle = new RoundedToggleButton { Text = StringTable.GetString244(), Width = 118, Height = 32 };
            enabledToggle = new RoundedToggleButton { Text = StringTable.GetString245(), Width = 118, Height = 32 };
            dialPreviewLabel = new Label { Width = 245, Height = 42, Tag = StringTable.GetString73() };
            saveTimer = new Timer { Interval = 350 };
            muteCheckBox = new CheckBox { Text = StringTable.GetString246(), AutoSize = true };
            serverTextBox = CreateTextBox();
            authNameTextBox = CreateTextBox();
            displayNameTextBox = CreateTextBox();
            passwordTextBox = CreateTextBox();
            domainTextBox = CreateTextBox();
            dialRuleTextBox = CreateTextBox();
            portUpDown = new NumericUpDown { Minimum = 1, Maximum = 65535, Value = 5060, Width = 230 };
            transportComboBox = CreateComboBox();
            inputDeviceComboBox = CreateComboBox();
            outputDeviceComboBox = CreateComboBox();
            levelProgressBar = new ProgressBar { Width = 220, Height = 12 };

            this.Text = StringTable.GetString247();
            this.Size = new Size(1320, 900);
            this.MinimumSize = new Size(1020, 720);
            this.Font = Theme.CreateFont(9f, FontStyle.Regular);
            this.StartPosition = FormStartPosition.CenterParent;
            this.BackColor = Theme.PageBackground;
            var header = new Panel { Dock = DockStyle.Top, Height = 108, Tag = StringTable.GetString239(), Padding = new Padding(16), BackColor = Theme.DeepNavy };
            var logo = new PictureBox { Dock = DockStyle.Left, Width = 230, SizeMode = PictureBoxSizeMode.Zoom };
            // The logo is copied into a new Bitmap because an image made by Image.FromStream needs
            // its stream kept open, and this stream is disposed at the end of the using block.
            using (var logoStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.GetString248()))
                if (logoStream != null)
                    using (var image = Image.FromStream(logoStream))
                        logo.Image = new Bitmap(image);
            using (var iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.GetString74()))
                if (iconStream != null)
                    Icon = new Icon(iconStream);
            header.Controls.Add(new Label { Text = StringTable.GetString249(), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, ForeColor = Color.White, Font = Theme.CreateFont(13f, FontStyle.Bold), Padding = new Padding(20, 0, 0, 0) });
            header.Controls.Add(logo);

            var tabs = new StyledTabControl { Dock = DockStyle.Fill };
            var recordsPage = new TabPage(StringTable.GetString250());
            var settingsPage = new TabPage(StringTable.GetString251());
            var historyPage = new TabPage(StringTable.GetString252());
            tabs.TabPages.AddRange(new[] { recordsPage, settingsPage, historyPage });
            historyPage.Controls.Add(recordListView);
            this.BuildRecordsTab(recordsPage);
            this.BuildSettingsTab(settingsPage);
            var sidePanel = new FlowLayoutPanel
            {
                Dock = DockStyle.Right,
                Width = 300,
                AutoScroll = true,
                FlowDirection = FlowDirection.TopDown,
                WrapContents = false,
                Padding = new Padding(12),
                BackColor = Color.White
            };
            sidePanel.Controls.Add(new Label { Text = StringTable.GetString253(), Tag = StringTable.GetString236(), Font = Theme.CreateFont(11f, FontStyle.Bold), AutoSize = true, Margin = new Padding(4, 4, 4, 14) });
            sidePanel.Controls.Add(callInfoLabel);
            sidePanel.Controls.Add(new Label { Text = StringTable.GetString254(), AutoSize = true, Margin = new Padding(4, 4, 4, 2) });
            dialRuleTextBox.Width = 245;
            sidePanel.Controls.Add(dialRuleTextBox);
            var togglePanel = new FlowLayoutPanel { Width = 250, Height = 40, WrapContents = false, Margin = new Padding(0) };
            togglePanel.Controls.Add(autoRegisterToggle);
            togglePanel.Controls.Add(enabledToggle);
            sidePanel.Controls.Add(togglePanel);
            sidePanel.Controls.Add(dialTextBox);
            sidePanel.Controls.Add(dialPreviewLabel);
            sidePanel.Controls.Add(callButton);
            sidePanel.Controls.Add(hangUpButton);
            sidePanel.Controls.Add(muteCheckBox);
            // A 3-by-4 grid gives twelve cells for the key characters placed below.
            var keypad = new TableLayoutPanel { Width = 250, Height = 180, ColumnCount = 3, RowCount = 4, Margin = new Padding(0, 20, 0, 10) };
            for (int column = 0; column < 3; column++) keypad.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33f));
            var keys = StringTable.GetString255();
            for (int index = 0; index < keys.Length; index++)
            {
                var key = keys[index];
                var keyButton = CreateButton(key.ToString());
                keyButton.Dock = DockStyle.Fill;
                keyButton.Tag = StringTable.GetString238();
                // While a call is up, a key press sends a DTMF tone; otherwise it appends the key
                // to the dial box.
                keyButton.Click += async (sender, e) =>
                {
                    if (callClient.IsInCall())
                    {
                        // '*' maps to tone 10, '#' to 11, and a digit to its numeric value, so '7'
                        // becomes 7.
                        byte tone = key == '*' ? (byte)10 : key == '#' ? (byte)11 : (byte)(key - '0');
                        await GuardedRunAsync(() => callClient.SendDtmfAsync(tone));
                    }
                    else
                    {
                        dialTextBox.AppendText(key.ToString());
                    }
                };
                // Keys fill the grid row by row: index 4 lands in column 1, row 1, and index 11 in
                // column 2, row 3.
                keypad.Controls.Add(keyButton, index % 3, index / 3);
            }
            sidePanel.Controls.Add(keypad);
            sidePanel.Controls.Add(new Label { Text = StringTable.GetString256(), Width = 245, Height = 85, Tag = StringTable.GetString73(), ForeColor = Color.DimGray });
            var body = new Panel { Dock = DockStyle.Fill, Padding = new Padding(12) };
            body.Controls.Add(tabs);
            body.Controls.Add(sidePanel);
            // The fill panel is added before the status bar and header because WinForms docks
            // later-added controls first, so the body takes only the space left.
            this.Controls.Add(body);
            this.Controls.Add(statusLabel);
            this.Controls.Add(header);

            passwordTextBox.UseSystemPasswordChar = true;
            dialTextBox.Tag = StringTable.GetString237();
            callButton.Tag = StringTable.GetString106();
            hangUpButton.Tag = StringTable.GetString107();
            callButton.AutoSize = hangUpButton.AutoSize = false;
            callButton.Size = hangUpButton.Size = new Size(245, 40);
            callInfoLabel.Height = 68;
            // Applies the theme and the history view's compact mode for the client kind before the
            // form is shown.
            this.SetInteractive(client.IsNewClient);
            callInfoLabel.Text = StringTable.GetString257();

            dialRuleTextBox.TextChanged += this.OnDialRuleTextChanged;
            autoRegisterToggle.CheckedChanged += this.OnAutoRegisterChanged;
            enabledToggle.CheckedChanged += this.OnEnabledChanged;
            dialTextBox.TextChanged += this.OnDialTextChanged;
            // When the debounce timer fires it stops itself and saves only the dial rule and the
            // two toggles; a save error goes to the status bar instead of being thrown.
            saveTimer.Tick += (sender, e) => { saveTimer.Stop(); try { var settings = new AccountSettings { DialRule = dialRuleTextBox.Text, AutoRegister = autoRegisterToggle.Checked, Enabled = enabledToggle.Checked }; settings.SaveRegistration(client.GetStateDirectory()); } catch (Exception ex) { statusLabel.Text = ex.Message; } };
            callButton.Click += this.OnCallClick;
            hangUpButton.Click += this.OnHangUpClick;
            muteCheckBox.CheckedChanged += this.OnMuteChanged;
            // The call client calls these handlers off the UI thread; both handlers hand their
            // work to RunOnUi.
            callClient.AddStatusHandler(this.OnStatusChanged);
            callClient.AddRecordHandler(this.OnRecordUpdated);
            sessionDatabase.AddChanged(recordListView.RequestRefresh);
            recordListView.AddRecordSelectedHandler(this.OnRecordSelected);
            // Second TextChanged handler on the dial box; it runs after the preview update and
            // decides whether the current record still matches the number.
            dialTextBox.TextChanged += this.OnDialTextEdited;
            exportService.AddChanged(this.OnExportsChanged);
            // Every second it refreshes call details and status. Every ten seconds it refreshes
            // the call record, and if ServerTime (read as Unix seconds) is positive and already
            // passed, it marks the session inactive.
            clockTimer.Tick += (sender, e) => { UpdateCallInfo(); if (callClient.IsInCall()) statusLabel.Text = callClient.GetCallStatus(); if (++tickCount % 10 == 0) { callClient.RefreshRecord(); if (client.ServerTime > 0 && DateTime.UtcNow > new DateTime(1970, 1, 1).AddSeconds(client.ServerTime)) this.SetConnectionState(false); } };
            clockTimer.Start();
            Shown += this.OnShown;
            // Closing sets the flags first so callbacks stop, writes a pending debounced save at
            // once and ignores its errors, then cancels the token before disposing the call client
            // and any audio endpoint.
            FormClosing += (sender, e) => { if (closing) return; closing = true; sessionActive = false; if (saveTimer.Enabled) { saveTimer.Stop(); try { var settings = new AccountSettings { DialRule = dialRuleTextBox.Text, AutoRegister = autoRegisterToggle.Checked, Enabled = enabledToggle.Checked }; settings.SaveRegistration(client.GetStateDirectory()); } catch (Exception) { } } cancellation.Cancel(); callClient.Dispose(); if (audioEndpoint != null) audioEndpoint.Dispose(); };
            // After the window closes, handlers on shared services are removed before the database
            // and reader they use are disposed; the logo bitmap copied in the constructor is freed
            // here.
            FormClosed += (sender, e) => { exportService.RemoveChanged(this.OnExportsChanged); sessionDatabase.RemoveChanged(recordListView.RequestRefresh); clockTimer.Dispose(); saveTimer.Dispose(); if (itemReader != null) itemReader.Dispose(); sessionDatabase.Dispose(); if (logo.Image != null) logo.Image.Dispose(); };
            // Sets the initial enabled state of the buttons; the call button stays off until the
            // client reports registration.
            this.UpdateButtons();
        }

        /// <summary>
        /// Sets up the grid as read-only with single full-row selection and manual column widths,
        /// and places the source toolbar above it and the pager below it.
        /// </summary>
        private void BuildRecordsTab(TabPage page)
        {
            recordsGrid.Dock = DockStyle.Fill;
            recordsGrid.ReadOnly = true;
            recordsGrid.AllowUserToAddRows = recordsGrid.AllowUserToDeleteRows = false;
            recordsGrid.RowHeadersVisible = false;
            recordsGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            recordsGrid.MultiSelect = false;
            recordsGrid.BackgroundColor = Color.White;
            recordsGrid.BorderStyle = BorderStyle.None;
            recordsGrid.RowTemplate.Height = 32;
            recordsGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            var toolbar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 52, Padding = new Padding(6) };
            var refreshButton = CreateButton(StringTable.GetString258());
            var importButton = CreateButton(StringTable.GetString259());
            toolbar.WrapContents = false;
            toolbar.Controls.Add(sourceComboBox);
            toolbar.Controls.Add(refreshButton);
            toolbar.Controls.Add(importButton);
            // Keeps the source combo box as wide as the toolbar allows after the two buttons,
            // margins, padding and an 18-pixel allowance, but never narrower than 200.
            toolbar.SizeChanged += (sender, e) => sourceComboBox.Width = Math.Max(200, toolbar.ClientSize.Width - refreshButton.Width - importButton.Width - refreshButton.Margin.Horizontal - importButton.Margin.Horizontal - sourceComboBox.Margin.Horizontal - toolbar.Padding.Horizontal - 18);
            var pager = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 46 };
            pager.Controls.Add(previousPageButton);
            pager.Controls.Add(nextPageButton);
            var detailsButton = CreateButton(StringTable.GetString260());
            pager.Controls.Add(detailsButton);
            page.Controls.Add(recordsGrid);
            page.Controls.Add(pager);
            page.Controls.Add(toolbar);

            sourceComboBox.SelectedIndexChanged += this.OnSourceChanged;
            previousPageButton.Click += this.OnPreviousPageClick;
            nextPageButton.Click += this.OnNextPageClick;
            refreshButton.Click += this.OnRefreshClick;
            importButton.Click += this.OnImportClick;
            detailsButton.Click += OnDetailsClick;
            recordsGrid.CellContentClick += this.OnCellContentClick;
        }

        /// <summary>
        /// Builds one label-and-control row per account or device field, then the account, audio
        /// test and notices buttons.
        /// </summary>
        private void BuildSettingsTab(TabPage page)
        {
            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, FlowDirection = FlowDirection.TopDown, WrapContents = false, Padding = new Padding(20) };
            // Starts with the first transport chosen so ReadSettings never gets an empty selection
            // before saved settings load.
            transportComboBox.Items.AddRange(new object[] { StringTable.GetString261(), StringTable.GetString262(), StringTable.GetString263() }); transportComboBox.SelectedIndex = 0;
            var fields = new Dictionary<string, Control> {
                { StringTable.GetString264(), serverTextBox }, { StringTable.GetString265(), portUpDown }, { StringTable.GetString266(), transportComboBox }, { StringTable.GetString267(), authNameTextBox }, { StringTable.GetString268(), displayNameTextBox }, { StringTable.GetString269(), passwordTextBox }, { StringTable.GetString270(), domainTextBox }, { StringTable.GetString271(), inputDeviceComboBox }, { StringTable.GetString272(), outputDeviceComboBox }
            };
            foreach (var field in fields)
            {
                var row = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = new Padding(0, 3, 0, 3) };
                row.Controls.Add(new Label { Text = field.Key, Width = 295, Height = 26, TextAlign = ContentAlignment.MiddleLeft });
                row.Controls.Add(field.Value);
                layout.Controls.Add(row);
            }
            var accountButtons = new FlowLayoutPanel { AutoSize = true, Margin = new Padding(0, 16, 0, 10) };
            var applyButton = CreateButton(StringTable.GetString273()); var registerButton = CreateButton(StringTable.GetString274()); var unregisterButton = CreateButton(StringTable.GetString275());
            registerButton.Tag = StringTable.GetString106();
            accountButtons.Controls.Add(applyButton);
            accountButtons.Controls.Add(registerButton);
            accountButtons.Controls.Add(unregisterButton);
            layout.Controls.Add(accountButtons);
            var audioButtons = new FlowLayoutPanel { AutoSize = true };
            var micTestButton = CreateButton(StringTable.GetString276()); var toneTestButton = CreateButton(StringTable.GetString277());
            audioButtons.Controls.Add(micTestButton);
            audioButtons.Controls.Add(toneTestButton);
            audioButtons.Controls.Add(levelProgressBar);
            layout.Controls.Add(audioButtons);
            var noticesButton = CreateButton(StringTable.GetString278());
            noticesButton.Click += this.OnNoticesClick;
            layout.Controls.Add(noticesButton);
            layout.Controls.Add(new Label { Text = StringTable.GetString279(), AutoSize = true, Margin = new Padding(0, 12, 0, 0) });
            page.Controls.Add(layout);

            applyButton.Click += this.OnApplyClick;
            // Registration runs through GuardedRunAsync, so a failed login check or start only
            // sets the status text.
            registerButton.Click += async (sender, e) => await GuardedRunAsync(async () =>
            {
                // A second click during registration, or any click during an audio test, is
                // ignored rather than queued.
                if (registering || audioTestRunning) return;
                registering = true;
                registerButton.Enabled = false;
                try
                {
                    // The session is checked first, so nothing is saved or started while it is
                    // inactive.
                    await VerifyLoginAsync();
                    var settings = ReadSettings();
                    // Settings are saved before starting, so what is on disk matches what the
                    // client registers with.
                    settings.Save(apiClient.GetStateDirectory());
                    await callClient.StartAsync(settings);
                }
                finally
                {
                    // Reset in finally so a failed registration does not leave the button disabled
                    // or the flag stuck on.
                    registering = false;
                    registerButton.Enabled = true;
                }
            });
            unregisterButton.Click += this.OnUnregisterClick;
            micTestButton.Click += this.OnMicTestClick;
            toneTestButton.Click += this.OnToneTestClick;
        }

        /// <summary>
        /// Fills the account fields from saved settings while loadingSettings stops saves, then
        /// refreshes the dial preview once with the loaded dial rule.
        /// </summary>
        private void LoadSettings()
        {
            loadingSettings = true;
            var settings = AccountSettings.Load(apiClient.GetStateDirectory());
            serverTextBox.Text = settings.Server; portUpDown.Value = settings.Port; authNameTextBox.Text = settings.AuthName; displayNameTextBox.Text = settings.DisplayName; passwordTextBox.Text = settings.Password; domainTextBox.Text = settings.Domain; dialRuleTextBox.Text = settings.DialRule;
            autoRegisterToggle.Checked = settings.AutoRegister; enabledToggle.Checked = settings.Enabled; transportComboBox.SelectedItem = settings.Transport;
            // Device lists are read fresh from the audio system each load, so a saved device that
            // is gone can still appear through FillDeviceCombo's fallback.
            FillDeviceCombo(inputDeviceComboBox, NAudioEndpoint.GetWaveInDeviceNames(), settings.InputDevice);
            FillDeviceCombo(outputDeviceComboBox, NAudioEndpoint.GetRenderDeviceNames(), settings.OutputDevice);
            loadingSettings = false;
            UpdateDialPreview();
        }

        /// <summary>
        /// Slot 0 holds a placeholder meaning no specific device, so a found device index n is
        /// selected at n + 1; for example, index 2 selects item 3.
        /// </summary>
        private static void FillDeviceCombo(ComboBox comboBox, string[] deviceNames, string selected)
        {
            comboBox.Items.Clear(); comboBox.Items.Add(StringTable.GetString280()); comboBox.Items.AddRange(deviceNames);
            // If the saved name cannot be matched, the lookup's InvalidOperationException is
            // caught and the saved name is appended and selected, so it is kept on the next save.
            try { comboBox.SelectedIndex = NAudioEndpoint.FindDeviceIndex(deviceNames, selected) + 1; }
            catch (InvalidOperationException) { comboBox.Items.Add(selected); comboBox.SelectedIndex = comboBox.Items.Count - 1; }
        }

        /// <summary>
        /// Snapshots every account field; a device combo on the placeholder or with nothing
        /// selected stores StringTable.GetString12() instead of a name.
        /// </summary>
        private AccountSettings ReadSettings() => new AccountSettings { Server = serverTextBox.Text, Port = (int)portUpDown.Value, AuthName = authNameTextBox.Text, DisplayName = displayNameTextBox.Text, Password = passwordTextBox.Text, Domain = domainTextBox.Text, DialRule = dialRuleTextBox.Text, AutoRegister = autoRegisterToggle.Checked, Enabled = enabledToggle.Checked, Transport = Convert.ToString(transportComboBox.SelectedItem), InputDevice = inputDeviceComboBox.SelectedIndex <= 0 ? StringTable.GetString12() : Convert.ToString(inputDeviceComboBox.SelectedItem), OutputDevice = outputDeviceComboBox.SelectedIndex <= 0 ? StringTable.GetString12() : Convert.ToString(outputDeviceComboBox.SelectedItem) };
        /// <summary>
        /// Each call restarts the 350 ms timer, so only the last change in a burst is saved; the
        /// preview still updates at once.
        /// </summary>
        private void ScheduleSave() { UpdateDialPreview(); if (!loadingSettings) { saveTimer.Stop(); saveTimer.Start(); } }
        /// <summary>
        /// Any error from formatting the dial target is shown in the preview label instead of
        /// escaping the event handler.
        /// </summary>
        private void UpdateDialPreview() { try { dialPreviewLabel.Text = string.IsNullOrWhiteSpace(dialTextBox.Text) ? StringTable.GetString282() : StringTable.GetString281() + CallRequest.FormatDialTarget(dialTextBox.Text, dialRuleTextBox.Text, autoRegisterToggle.Checked, enabledToggle.Checked); } catch (Exception ex) { dialPreviewLabel.Text = ex.Message; } }

        /// <summary>
        /// Opens the chosen input and output devices for a short test: with levels it shows the
        /// microphone level for five seconds, otherwise it plays a test tone.
        /// </summary>
        private async Task RunAudioTestAsync(bool withLevels)
        {
            // Refuses to start while another test, a call or a registration holds the audio
            // devices.
            if (audioTestRunning || callClient.IsInCall() || registering) throw new InvalidOperationException(StringTable.GetString855());
            await VerifyLoginAsync();
            audioTestRunning = true;
            try
            {
                // Uses the same placeholder rule as ReadSettings when turning the combo selections
                // into device indexes.
                audioEndpoint = new NAudioEndpoint(NAudioEndpoint.FindDeviceIndex(NAudioEndpoint.GetWaveInDeviceNames(), inputDeviceComboBox.SelectedIndex <= 0 ? StringTable.GetString12() : Convert.ToString(inputDeviceComboBox.SelectedItem)), NAudioEndpoint.FindDeviceIndex(NAudioEndpoint.GetRenderDeviceNames(), outputDeviceComboBox.SelectedIndex <= 0 ? StringTable.GetString12() : Convert.ToString(outputDeviceComboBox.SelectedItem)));
                if (withLevels)
                {
                    // Level callbacks may arrive off the UI thread; the level is scaled to a
                    // percent and clamped, so 0.42 shows 42 and 1.3 shows 100.
                    audioEndpoint.AddAudioLevelHandler(level => this.RunOnUi(() => levelProgressBar.Value = Math.Max(0, Math.Min(100, (int)(level * 100)))));
                    // The five-second wait uses the form's token, so closing the form ends the
                    // test early.
                    await audioEndpoint.StartAudio(); statusLabel.Text = StringTable.GetString856(); await Task.Delay(5000, cancellation.Token);
                }
                else
                {
                    await audioEndpoint.PlayTestTone();
                }
                statusLabel.Text = StringTable.GetString857();
            }
            finally { audioEndpoint?.Dispose(); audioEndpoint = null; audioTestRunning = false; levelProgressBar.Value = 0; }
        }

        /// <summary>
        /// Throws when the session is inactive; otherwise it makes one API request, and any failure
        /// from that request aborts the caller's action.
        /// </summary>
        private async Task VerifyLoginAsync()
        {
            if (!sessionActive) throw new InvalidOperationException(StringTable.GetString858());
            await apiClient.RequestAsync(StringTable.GetString723(), new Dictionary<string, object> { { StringTable.GetString179(), StringTable.GetString23() } }, cancellation.Token);
        }

        internal void SetInteractive(bool value) { recordListView.compactMode = value; ControlThemer.ApplyTheme(this, value); Invalidate(true); }
        /// <summary>
        /// Turning the session off tears down the call client and any audio test endpoint, and the
        /// button update then disables calling.
        /// </summary>
        internal void SetConnectionState(bool active) { sessionActive = active; if (!active) { callClient.Teardown(); audioEndpoint?.Dispose(); statusLabel.Text = StringTable.GetString283(); } UpdateButtons(); }

        /// <summary>
        /// Places a call for a record and number, with the same refusals as the audio tests and
        /// registration, then updates buttons whether it worked or not.
        /// </summary>
        private async Task OpenRecordAsync(CallRequest request, string number)
        {
            await GuardedRunAsync(async () =>
            {
                if (audioTestRunning || registering) throw new InvalidOperationException(StringTable.GetString1086());
                await VerifyLoginAsync();
                var settings = ReadSettings();
                // Current settings are applied to the call client and saved before dialling, so
                // edits made since registering take effect for this call.
                callClient.ApplySettings(settings);
                settings.Save(apiClient.GetStateDirectory());
                // currentRequest is set before the dial text, because changing the text runs
                // OnDialTextEdited, which keeps the request only if the number belongs to it.
                currentRequest = request;
                dialTextBox.Text = number;
                await callClient.PlaceCallAsync(request, number);
            });
            UpdateButtons();
        }

        /// <summary>
        /// Runs an action and turns any failure except cancellation into status text, so async
        /// event handlers never pass an exception to the UI loop.
        /// </summary>
        private async Task GuardedRunAsync(Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                if (!IsDisposed) statusLabel.Text = ex.Message;
            }
        }

        /// <summary>
        /// Posts work to the UI thread. Nothing is posted once the form is disposed, closing or has
        /// no handle, and an InvalidOperationException from a handle destroyed meanwhile is
        /// swallowed.
        /// </summary>
        private void RunOnUi(Action action)
        {
            if (IsDisposed || closing || !IsHandleCreated) return;
            try { BeginInvoke(action); } catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Shows call id, callee, state and duration of the latest record; with no record yet, the
        /// label keeps its current text.
        /// </summary>
        private void UpdateCallInfo()
        {
            if (currentRecord == null) return;
            callInfoLabel.Text = currentRecord.CallId + StringTable.GetString284() + currentRecord.Callee + StringTable.GetString176() + currentRecord.CallState + StringTable.GetString284() + RecordListView.FormatDuration(currentRecord);
            // While a call is active, the record's EndTicks is reset to zero after the text is
            // built.
            if (callClient.IsInCall()) currentRecord.EndTicks = 0;
        }

        /// <summary>
        /// Calling needs an active session, a registered client and no call in progress; leaving a
        /// call unchecks mute, which fires OnMuteChanged and unmutes.
        /// </summary>
        private void UpdateButtons() { callButton.Enabled = sessionActive && callClient.IsRegistered() && !callClient.IsInCall(); hangUpButton.Enabled = callClient.IsInCall(); muteCheckBox.Enabled = callClient.IsInCall(); if (!callClient.IsInCall()) muteCheckBox.Checked = false; }
        private void OnExportsChanged() => this.RunOnUi(this.PopulateSources);

        /// <summary>
        /// Replaces the source rows with a copy of the given list and rebuilds the combo box; it
        /// does nothing once the form is disposed.
        /// </summary>
        internal void SetRows(List<Dictionary<string, object>> rows)
        {
            if (IsDisposed) return;
            sources = rows.ToList();
            PopulateSources();
        }

        /// <summary>
        /// Checks the session, then loads the source list from the API, turning each array element
        /// into a dictionary before rebuilding the combo box.
        /// </summary>
        private async Task FetchSourcesAsync()
        {
            await VerifyLoginAsync();
            var response = await apiClient.RequestAsync(StringTable.GetString859(), new Dictionary<string, object>(), cancellation.Token);
            sources = SignedApiClient.AsArray(response).Select(SignedApiClient.AsDictionary).ToList();
            PopulateSources();
        }

        /// <summary>
        /// Rebuilds the source list and reselects the entry whose Key matches the previous
        /// selection. If none matches, it selects the first entry, which fires OnSourceChanged and
        /// loads that source.
        /// </summary>
        private void PopulateSources()
        {
            string selectedKey = selectedSource?.Key ?? StringTable.GetString12();
            // While this flag is set, clearing and refilling the list does not trigger
            // OnSourceChanged; a selection restored inside the loop therefore keeps the current
            // grid.
            populatingSources = true;
            try
            {
                sourceComboBox.Items.Clear();
                // Only server rows with a positive count field and a non-empty subtitle field are
                // listed. Their keys get a fixed prefix, and their Details stay null, which marks
                // them as server sources.
                foreach (var source in sources.Where(row => SignedApiClient.GetLong(row, StringTable.GetString135()) > 0 && !string.IsNullOrEmpty(SignedApiClient.GetString(row, StringTable.GetString286()))))
                    sourceComboBox.Items.Add(new ListItem { Key = StringTable.GetString285() + SignedApiClient.GetString(source, StringTable.GetString0()), Subtitle = SignedApiClient.GetString(source, StringTable.GetString286()), Title = SignedApiClient.GetString(source, StringTable.GetString179()) + StringTable.GetString176() + SignedApiClient.GetLong(source, StringTable.GetString135()).ToString(StringTable.GetString140()) + StringTable.GetString287() + SignedApiClient.GetString(source, StringTable.GetString288()) });
                // Export items carry themselves in Details, which tells LoadGridAsync to read them
                // through an ItemReader instead of the API.
                foreach (var item in exportService.GetItems())
                    sourceComboBox.Items.Add(new ListItem { Key = item.Id, Title = item.ToString(), Details = item });
                for (int index = 0; index < sourceComboBox.Items.Count; index++)
                    if (((ListItem)sourceComboBox.Items[index]).Key == selectedKey) { sourceComboBox.SelectedIndex = index; break; }
            }
            finally { populatingSources = false; }
            // Runs after the flag is cleared so that this fallback selection does load the grid.
            if (sourceComboBox.SelectedIndex < 0 && sourceComboBox.Items.Count > 0) sourceComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Loads the page at pageOffset for the selected source and rebuilds the grid, dropping
        /// results if a newer load started while it waited.
        /// </summary>
        private async Task LoadGridAsync()
        {
            // Source, reader and offset are captured before any await, so later clicks cannot
            // change what this load fetches.
            int generation = ++loadGeneration;
            var source = selectedSource;
            var reader = itemReader;
            if (source == null) return;
            int offset = pageOffset;
            // The pager is disabled for the whole load so the offset is not moved while the
            // request runs.
            previousPageButton.Enabled = nextPageButton.Enabled = false;
            // Waits for any earlier load to finish filling the grid; a cancellation here is thrown
            // before the try, so Release is never called for a lock not taken.
            await gridLock.WaitAsync(cancellation.Token);
            try
            {
                await VerifyLoginAsync();
                RecordPage page;
                if (source.Details != null)
                {
                    // Export sources read from the reader captured at the start, using the same
                    // offset as server pages.
                    page = await reader.ReadPageAsync(offset, cancellation.Token);
                }
                else
                {
                    // With a continuation token, the query asks for the page at the current
                    // offset. Without one, it sends an initial query with an empty filter and no
                    // sort, at the same offset. Both ask for 100 rows, matching the 100-row step
                    // of the pager buttons.
                    var query = !string.IsNullOrEmpty(nextPageToken)
                        ? new Dictionary<string, object> { { StringTable.GetString748(), nextPageToken }, { StringTable.GetString735(), offset }, { StringTable.GetString736(), 100 } }
                        : new Dictionary<string, object> { { StringTable.GetString749(), new Dictionary<string, object>() }, { StringTable.GetString750(), new object[0] }, { StringTable.GetString735(), offset }, { StringTable.GetString736(), 100 } };
                    // The chosen source's subtitle is sent as the identifier, together with the
                    // query built above.
                    var result = await apiClient.RequestAsync(StringTable.GetString860(), new Dictionary<string, object> { { StringTable.GetString752(), source.Subtitle }, { StringTable.GetString753(), query } }, cancellation.Token);
                    var response = SignedApiClient.AsDictionary(result);
                    page = new RecordPage { Columns = SignedApiClient.AsArray(response[StringTable.GetString754()]).Select(value => Convert.ToString(value)).ToArray(), HasMore = Convert.ToBoolean(response[StringTable.GetString740()]), TotalCount = SignedApiClient.GetLong(response, StringTable.GetString758()) };
                    foreach (var row in SignedApiClient.AsArray(response[StringTable.GetString135()]).Select(SignedApiClient.AsDictionary))
                        page.Records.Add(new CallRequest { RecordId = SignedApiClient.GetString(row, StringTable.GetString0()), SourceKey = source.Key, SourceTitle = source.Title, Fields = SignedApiClient.AsDictionary(row[StringTable.GetString755()]).ToDictionary(pair => pair.Key, pair => Convert.ToString(pair.Value)) });
                    // Only the newest load stores its token, so a late response cannot replace the
                    // token of a newer page.
                    if (generation == loadGeneration)
                        nextPageToken = SignedApiClient.GetString(response, StringTable.GetString748());
                }
                // A replaced load or a closing form leaves the grid alone; the finally block still
                // releases the lock.
                if (generation != loadGeneration || closing) return;
                recordsGrid.Columns.Clear();
                foreach (var column in page.Columns)
                {
                    // Each text column gets a unique name from its position and keeps the source
                    // column name in Tag for lookups on click.
                    recordsGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = StringTable.GetString290() + recordsGrid.Columns.Count, HeaderText = column, Tag = column, Width = 150, SortMode = DataGridViewColumnSortMode.NotSortable });
                    // A phone column is followed by a call button column with the same Tag, so a
                    // button click can find the field it dials.
                    if (CallRequest.IsPhoneColumn(column))
                        recordsGrid.Columns.Add(new DataGridViewButtonColumn { HeaderText = StringTable.GetString861(), Tag = column, Text = StringTable.GetString240(), UseColumnTextForButtonValue = true, Width = 80 });
                }
                int displayIndex = 0;
                // Phone text and button columns are moved to the front in their current order, so
                // a table with phone columns at positions 3 and 7 shows both pairs first.
                foreach (var gridColumn in recordsGrid.Columns.Cast<DataGridViewColumn>().Where(c => CallRequest.IsPhoneColumn(Convert.ToString(c.Tag))).ToArray())
                    gridColumn.DisplayIndex = displayIndex++;
                recordsGrid.Rows.Clear();
                foreach (var record in page.Records)
                {
                    // Each row adds one value per column plus the button text after each phone
                    // column, so the cell count matches the grid layout built above.
                    var cells = new List<object>();
                    foreach (var column in page.Columns)
                    {
                        record.Fields.TryGetValue(column, out string value);
                        cells.Add(value ?? StringTable.GetString12());
                        if (CallRequest.IsPhoneColumn(column)) cells.Add(StringTable.GetString240());
                    }
                    // The CallRequest is stored on the row so the details and call buttons can
                    // recover it.
                    recordsGrid.Rows[recordsGrid.Rows.Add(cells.ToArray())].Tag = record;
                }
                // Previous is on for any page after the first; Next follows the page's HasMore
                // flag.
                previousPageButton.Enabled = offset > 0;
                nextPageButton.Enabled = page.HasMore;
                // Page numbers count from 1, so offset 200 shows as page 3.
                statusLabel.Text = page.Records.Count + StringTable.GetString862() + ((offset / 100) + 1) + StringTable.GetString176() + source.Title;
            }
            catch when (generation == loadGeneration)
            {
                // A failed load leaves the grid as it was; the pager is turned back on so the
                // user can move on or try again.
                previousPageButton.Enabled = offset > 0;
                // HasMore is unknown after a failure, so Next is enabled to let the same page be
                // retried.
                nextPageButton.Enabled = true;
                throw;
            }
            finally
            {
                gridLock.Release();
            }
        }

        /// <summary>
        /// Shows every field of a record as a name and value row in a modal window, themed like the
        /// main form; the dialog is disposed when it closes.
        /// </summary>
        private void ShowRecordDetails(CallRequest request)
        {
            var dialog = new Form { Text = StringTable.GetString289() + request.Describe(), Size = new Size(700, 580), StartPosition = FormStartPosition.CenterParent };
            using (dialog)
            {
                var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
                grid.Columns.Add(StringTable.GetString290(), StringTable.GetString291());
                grid.Columns.Add(StringTable.GetString292(), StringTable.GetString293());
                foreach (var field in request.Fields) grid.Rows.Add(field.Key, field.Value);
                dialog.Controls.Add(grid);
                ControlThemer.ApplyTheme(dialog, apiClient.IsNewClient);
                dialog.ShowDialog(this);
            }
        }

        /// <summary>
        /// Only the dial rule and the two toggles schedule the debounced save; other account fields
        /// are saved by Apply, Register or a call.
        /// </summary>
        private void OnDialRuleTextChanged(object sender, EventArgs e) => ScheduleSave();
        private void OnAutoRegisterChanged(object sender, EventArgs e) => ScheduleSave();
        private void OnEnabledChanged(object sender, EventArgs e) => ScheduleSave();
        private void OnDialTextChanged(object sender, EventArgs e) => UpdateDialPreview();
        /// <summary>
        /// currentRequest may be null here when the number was typed by hand; the call then goes
        /// out without a record.
        /// </summary>
        private async void OnCallClick(object sender, EventArgs e) => await OpenRecordAsync(currentRequest, dialTextBox.Text);
        private void OnHangUpClick(object sender, EventArgs e) => callClient.HangUp();
        private void OnMuteChanged(object sender, EventArgs e) => callClient.SetMuted(muteCheckBox.Checked);
        private void OnStatusChanged(string status) => RunOnUi(() => { statusLabel.Text = status; UpdateButtons(); });
        private void OnRecordUpdated(SessionRecord record) => RunOnUi(() => { currentRecord = record; UpdateCallInfo(); UpdateButtons(); });
        /// <summary>
        /// Rebuilds a CallRequest from a history entry, then sets the dial text; if the caller
        /// number is not in one of the copied phone fields, OnDialTextEdited drops the request
        /// again.
        /// </summary>
        private void OnRecordSelected(SessionRecord record) { currentRequest = new CallRequest { RecordId = record.Detail, SourceKey = record.Summary, SourceTitle = record.Target, Fields = new Dictionary<string, string>(record.Headers) }; dialTextBox.Text = record.Caller; callInfoLabel.Text = StringTable.GetString294() + record.CallId + StringTable.GetString284() + record.Target; }
        /// <summary>
        /// Keeps the current record only while the dial text exactly matches a number parsed from
        /// one of its phone fields.
        /// </summary>
        private void OnDialTextEdited(object sender, EventArgs e) { if (currentRequest != null && !currentRequest.Fields.Where(pair => CallRequest.IsPhoneColumn(pair.Key)).Any(pair => CallRequest.ParseNumbers(pair.Value).Contains(dialTextBox.Text))) currentRequest = null; }
        /// <summary>
        /// Settings are loaded before sources are fetched; a failure in either ends the sequence
        /// and shows its message.
        /// </summary>
        private async void OnShown(object sender, EventArgs e) { try { LoadSettings(); await FetchSourcesAsync(); } catch (Exception ex) { statusLabel.Text = ex.Message; } }

        /// <summary>
        /// A new selection starts at the first page with no token and a fresh reader, disposing the
        /// reader of the previous export.
        /// </summary>
        private async void OnSourceChanged(object sender, EventArgs e)
        {
            if (populatingSources) return;
            selectedSource = sourceComboBox.SelectedItem as ListItem;
            pageOffset = 0;
            nextPageToken = StringTable.GetString12();
            itemReader?.Dispose();
            itemReader = selectedSource != null && selectedSource.Details != null ? new ItemReader(selectedSource.Details) : null;
            await GuardedRunAsync(LoadGridAsync);
        }

        /// <summary>
        /// Moves back 100 rows, stopping at 0.
        /// </summary>
        private async void OnPreviousPageClick(object sender, EventArgs e) { pageOffset = Math.Max(0, pageOffset - 100); await GuardedRunAsync(LoadGridAsync); }
        /// <summary>
        /// Moves forward 100 rows; the previous continuation token is sent with the new offset.
        /// </summary>
        private async void OnNextPageClick(object sender, EventArgs e) { pageOffset += 100; await GuardedRunAsync(LoadGridAsync); }
        private async void OnRefreshClick(object sender, EventArgs e) => await GuardedRunAsync(RefreshAsync);

        /// <summary>
        /// Imports the chosen file into the export service; its change event rebuilds the source
        /// list.
        /// </summary>
        private void OnImportClick(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = StringTable.GetString295() })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    exportService.ImportFile(dialog.FileName, StringTable.GetString296(), null);
        }

        /// <summary>
        /// Shows details for the selected row only; rows without a CallRequest tag are skipped.
        /// </summary>
        private void OnDetailsClick(object sender, EventArgs e)
        {
            if (recordsGrid.SelectedRows.Count == 0) return;
            var request = recordsGrid.SelectedRows[0].Tag as CallRequest;
            if (request != null) ShowRecordDetails(request);
        }

        /// <summary>
        /// Only clicks on call button cells count; the button column's Tag names the record field
        /// that holds the numbers.
        /// </summary>
        private async void OnCellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || !(recordsGrid.Columns[e.ColumnIndex] is DataGridViewButtonColumn)) return;
            var request = recordsGrid.Rows[e.RowIndex].Tag as CallRequest;
            string column = Convert.ToString(recordsGrid.Columns[e.ColumnIndex].Tag);
            if (request == null || !request.Fields.TryGetValue(column, out string value)) return;
            var numbers = CallRequest.ParseNumbers(value);
            // With no usable number, a message is shown and no call is placed; with one number, it
            // is dialled at once.
            if (numbers.Count == 0) { statusLabel.Text = StringTable.GetString853(); return; }
            if (numbers.Count == 1) { await OpenRecordAsync(request, numbers[0]); return; }
            using (var menu = new ContextMenuStrip())
            {
                // With several numbers, a menu lists one entry per number, and each entry places
                // its own call.
                foreach (var number in numbers) menu.Items.Add(StringTable.GetString854() + number, null, new EventHandler(async (menuSender, menuArgs) => await OpenRecordAsync(request, number)));
                menu.Show(Cursor.Position);
                // The short delay lets the menu appear; the loop then keeps the using block open
                // while the menu is visible, so the menu is not disposed before a choice is made.
                await Task.Delay(1);
                while (menu.Visible && !closing) await Task.Delay(80);
            }
        }

        /// <summary>
        /// Re-fetches sources, then reloads from the current offset without a token; a load started
        /// by a changed selection is replaced through the generation counter.
        /// </summary>
        private async Task RefreshAsync()
        {
            await FetchSourcesAsync();
            nextPageToken = StringTable.GetString12();
            await LoadGridAsync();
        }

        /// <summary>
        /// Shows an embedded text resource in a read-only window; if the resource is missing,
        /// nothing is shown.
        /// </summary>
        private void OnNoticesClick(object sender, EventArgs e)
        {
            using (var dialog = new Form { Text = StringTable.GetString297(), Size = new Size(850, 650), StartPosition = FormStartPosition.CenterParent })
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.GetString298()))
            {
                if (stream == null) return;
                using (var reader = new StreamReader(stream))
                {
                    dialog.Controls.Add(new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Text = reader.ReadToEnd() });
                    dialog.ShowDialog(this);
                }
            }
        }

        private async void OnApplyClick(object sender, EventArgs e) => await GuardedRunAsync(ApplySettingsAsync);
        /// <summary>
        /// Tears down the call client directly without a login check or status message.
        /// </summary>
        private void OnUnregisterClick(object sender, EventArgs e) => callClient.Teardown();
        private async void OnMicTestClick(object sender, EventArgs e) => await GuardedRunAsync(() => RunAudioTestAsync(true));
        private async void OnToneTestClick(object sender, EventArgs e) => await GuardedRunAsync(() => RunAudioTestAsync(false));

        /// <summary>
        /// Applies and saves the account settings without registering; it refuses during a call. It
        /// is not async, so its exception is thrown when GuardedRunAsync invokes it, inside that
        /// method's try.
        /// </summary>
        private Task ApplySettingsAsync()
        {
            if (callClient.IsInCall()) throw new InvalidOperationException(StringTable.GetString299());
            var settings = ReadSettings();
            settings.Save(apiClient.GetStateDirectory());
            callClient.ApplySettings(settings);
            statusLabel.Text = StringTable.GetString300();
            // Returns a completed task so the synchronous work fits GuardedRunAsync.
            return Task.FromResult(0);
        }
    }
}
