using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

public class WindowTests
{
    /// <summary>
    /// The number of options loaded into a criterion, whatever the search box hides.
    /// </summary>
    static int Rows(Criterion c) { return c.Rows.Count; }
    static CheckedListBox List(Criterion c) { return Window.Part<CheckedListBox>(c, "list"); }

    [Fact]
    public void OpensOnTheOffersWithoutLicenceAndShowsTheRefusalOfAStoredOne()
    {
        using (var api = Shared.Client())
        {
            using (var w = new Window(api))
            {
                // With no stored licence, the window opens on page 1, the account page, with three
                // offers.
                w.Until(() => w.Field<ComboBox>("plans").Items.Count == 3, "offers");
                Assert.Equal(1, w.Ui(() => w.Field<PageHost>("pages").SelectedIndex));
                Assert.Equal("Licence & paiement", w.Text("pageTitle"));
                Assert.StartsWith("Starter · 49 USDT · 30 jours", w.Text("plans"));
            }
            // A stored licence is tried at start, and its refusal shows in the status line.
            api.License = "KEY-3";
            using (var w = new Window(api))
                w.Until(() => w.Text("status").StartsWith("Licence refusée"), "refusal of the stored licence");
        }
    }

    [Fact]
    public void ActivationShowsTheErrorOfAnEmptyOrRefusedKeyAndKeepsIt()
    {
        using (var api = Shared.Client())
        using (var w = Window.Opened(api))
        {
            w.Click("activate");
            w.Until(() => w.Text("status") == "Clé de licence manquante.", "empty key");
            w.Ui(() => w.Field<TextBox>("license").Text = "KEY-4");
            w.Click("activate");
            w.Until(() => w.Text("status").StartsWith("Licence refusée"), "refused key");
            // A refused key stays in the box, and no token is kept.
            Assert.Equal("KEY-4", w.Text("license")); Assert.Equal("", api.Token);
        }
    }

    [Fact]
    public void AnOrderShowsWhatToPayAndItsPaymentIsChecked()
    {
        using (var api = Shared.Client())
        using (var w = Window.Opened(api))
        {
            // Checking stays disabled until an order exists.
            Assert.False(w.Ui(() => w.Field<Button>("check").Enabled));
            w.Ui(() => w.Field<ComboBox>("plans").SelectedIndex = 1);
            w.Click("buy");
            w.Until(() => w.Text("paymentInfo").StartsWith("Commande : CMD-"), "order");
            var info = w.Text("paymentInfo");
            Assert.Contains("Montant exact à recevoir : 129.", info); Assert.Contains("USDT", info);
            Assert.Contains("Réseau exact : TRC20", info); Assert.Contains("Adresse OKX : T", info); Assert.Contains("Valable jusqu’au", info);
            w.Click("check");
            w.Until(() => w.Text("status").StartsWith("Paiement : pending"), "unpaid");
            Shared.Stub.MarkPaid(w.Field<string>("order"));
            w.Click("check");
            // The paid order's licence is then activated and refused by the stub, while the order
            // details stay on screen.
            w.Until(() => w.Text("status").StartsWith("Licence refusée"), "paid licence refused");
            Assert.StartsWith("Commande : ", w.Text("paymentInfo"));
        }
    }

    [Fact]
    public void PreviewCapturesTheLoadedWindowOrSaysItIsNotLoaded()
    {
        string png = Path.Combine(Shared.State, "preview.png");
        // With this path set, startup writes a PNG and a JSON summary. The finally clears it so
        // later windows write nothing.
        Environment.SetEnvironmentVariable("MISAREN_PREVIEW_PATH", png);
        try
        {
            // Without a loaded session, the preview reports that nothing is loaded and writes no
            // file.
            using (var api = Shared.Client())
            using (var w = new Window(api))
                w.Until(() => w.Text("status").StartsWith("Interface non chargée : "), "nothing loaded");
            Assert.False(File.Exists(png));
            ClientApi licensed;
            using (var w = Window.Licensed(out licensed))
            {
                w.CompletedJob();
                // Startup is built by reflection and given the form and client, then StartLoading
                // runs it. The form must be disposed when it finishes.
                var loader = typeof(MainForm).GetNestedType("Startup", BindingFlags.NonPublic);
                var startup = Activator.CreateInstance(loader);
                loader.GetField("form").SetValue(startup, w.Form); loader.GetField("api").SetValue(startup, licensed);
                var run = w.Ui(() => (Task)loader.GetMethod("StartLoading").Invoke(startup, null));
                Assert.True(run.Wait(30000)); Assert.Null(run.Exception);
                Assert.True(w.Form.IsDisposed);
                // The form is already disposed, so Window.Dispose's Invoke fails, is swallowed,
                // and never reaches the client. It is released here instead.
                licensed.Dispose();
            }
            Assert.True(new FileInfo(png).Length > 0);
            var summary = ClientApi.Map(ClientApi.Json.DeserializeObject(File.ReadAllText(png + ".json")));
            // The summary expects three countries with France selected, one source, two criteria
            // panels, 100 rows shown, and both exports enabled.
            Assert.Equal(3, ClientApi.Num(summary, "countries")); Assert.Equal("France", summary["selected_country"]);
            Assert.Equal(1, ClientApi.Num(summary, "sources")); Assert.Equal(2, ClientApi.Num(summary, "criteria_panels"));
            Assert.Equal(100, ClientApi.Num(summary, "displayed_rows")); Assert.True((bool)summary["csv_enabled"]); Assert.True((bool)summary["xlsx_enabled"]);
        }
        finally { Environment.SetEnvironmentVariable("MISAREN_PREVIEW_PATH", null); }
    }

    [Fact]
    public void TheSessionFillsCountriesSourcesAndCriteria()
    {
        ClientApi api;
        using (var w = Window.Licensed(out api))
        {
            Assert.Equal(new[] { "Belgique", "France", "Luxembourg" }, w.Ui(() => w.Field<ComboBox>("country").Items.Cast<string>().ToArray()));
            Assert.Equal("France", w.Text("country"));
            Assert.Equal(new[] { "Particuliers", "Entreprises" }, w.Ui(() => w.Field<ComboBox>("audience").Items.Cast<string>().ToArray()));
            Assert.Equal("France · Particuliers", w.Text("profile"));
            Assert.StartsWith("Licence valide jusqu’au ", w.Text("licenseState"));
            Assert.StartsWith("Offre Pro · 25 fiches/seconde", w.Text("entitlementLabel"));
            var c = w.Criteria();
            Assert.Equal(2, c.Length);
            // The first load brings 500 options, "more" brings the remaining 60, and the button
            // then hides.
            w.Until(() => Rows(c[0]) == 500, "first 500 options");
            Assert.True(w.Ui(() => Window.Part<Button>(c[0], "more").Visible));
            w.Ui(() => Window.Part<Button>(c[0], "more").PerformClick());
            w.Until(() => Rows(c[0]) == 560, "next options");
            Assert.False(w.Ui(() => Window.Part<Button>(c[0], "more").Visible));
            // Search only narrows the visible list. "all" checks just the visible item, so one
            // commune is selected.
            w.Ui(() => Window.Part<TextBox>(c[0], "search").Text = "Beaulieu-aux");
            Assert.Equal(1, w.Ui(() => List(c[0]).Items.Count));
            w.Ui(() => Window.Part<Button>(c[0], "all").PerformClick());
            Assert.Equal(1, c[0].Selected.Count);
            // A selection reloads the later steps after the debounce.
            w.Until(() => Rows(c[1]) == 1, "region of the chosen commune");
            w.Ui(() => Window.Part<TextBox>(c[0], "search").Text = "");
            w.Ui(() => Window.Part<Button>(c[0], "none").PerformClick());
            Assert.Empty(c[0].Selected); w.Until(() => Rows(c[1]) == 0, "later step cleared");
            // An answer that a newer selection or schema has overtaken is dropped.
            var load = w.Ui(() => { var t = (Task)typeof(MainForm).GetMethod("LoadStep", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(w.Form, new object[] { 1, false }); w.Set("generation", w.Field<int>("generation") + 1); return t; });
            Assert.True(load.Wait(30000)); Thread.Sleep(300);
            Assert.Equal(0, Rows(c[1]));
            // Changing the country reloads the profile and its criteria.
            w.Ui(() => w.Field<ComboBox>("country").SelectedItem = "Luxembourg");
            w.Until(() => w.Text("profile") == "Luxembourg · Particuliers" && w.Criteria().Length == 2 && Rows(w.Criteria()[0]) > 0, "Luxembourg criteria");
            Assert.Contains(w.Criteria()[0].Rows, r => r.Row.Contains("Abweiler"));
        }
    }

    [Fact]
    public void StartSendsTheCriteriaAndTheFileNameAndTheFullSourceTakesEverything()
    {
        ClientApi api;
        using (var w = Window.Licensed(out api))
        {
            var c = w.Criteria();
            w.Until(() => Rows(c[0]) > 0, "options");
            // Start stays disabled until every criterion has at least one value.
            Assert.False(w.Ui(() => w.Field<Button>("start").Enabled));
            w.Ui(() => { List(c[0]).SetItemChecked(0, true); List(c[0]).SetItemChecked(1, true); });
            w.Until(() => Rows(c[1]) > 0, "later step");
            Assert.False(w.Ui(() => w.Field<Button>("start").Enabled));
            // Filling the last criterion enables start.
            w.Ui(() => Window.Part<Button>(c[1], "all").PerformClick());
            Assert.True(w.Ui(() => w.Field<Button>("start").Enabled));
            w.Ui(() => w.Field<TextBox>("name").Text = "Deux communes");
            w.Click("start");
            w.Until(() => w.Text("jobs") == "Deux communes · Terminé" && w.Field<DataGridView>("grid").RowCount == 2, "job of the two communes");
            Assert.True(w.Ui(() => w.Field<Button>("fullSource").Enabled));
            w.Ui(() => w.Field<TextBox>("name").Text = "Tout");
            w.Click("fullSource");
            // The full source collects all 560 rows, shown from 1 to 100.
            w.Until(() => w.Text("jobs") == "Tout · Terminé" && w.Text("count") == "Total: 560 - Affichage: 1-100", "full source job");
            // The field is changed directly, and SetButtons applies it to the button.
            w.Set("canFullSource", false); w.Run("SetButtons");
            Assert.False(w.Ui(() => w.Field<Button>("fullSource").Enabled));
        }
    }

    [Fact]
    public void JobsArePausedResumedStoppedAndFollowedByThePoll()
    {
        ClientApi api;
        using (var w = Window.Licensed(out api))
        {
            w.Ui(() => w.Field<TextBox>("name").Text = "Suivi");
            w.Click("fullSource");
            w.Until(() => w.Text("jobs").StartsWith("Suivi · "), "new job selected");
            w.Click("pause");
            w.Until(() => w.Text("jobs") == "Suivi · En pause", "paused");
            w.Click("resume");
            w.Until(() => w.Text("jobs") == "Suivi · En cours", "resumed");
            w.Click("stop");
            w.Until(() => w.Text("jobs") == "Suivi · Arrêté", "stopped");
            // The poll refreshes the entitlements once they are 30 s old, and reloads a changed catalogue.
            w.Ui(() => w.Field<Label>("entitlementLabel").Text = ""); w.Set("policyCheck", DateTime.MinValue);
            // Setting policyCheck to MinValue above makes the last check look long past.
            w.Until(() => w.Text("entitlementLabel").StartsWith("Offre Pro"), "entitlements refreshed");
            // An empty catalogue differs from the service's five profiles, so the poll reloads it.
            w.Set("catalog", new List<Dictionary<string, object>>());
            w.Until(() => w.Field<List<Dictionary<string, object>>>("catalog").Count == 5 && w.Text("status").StartsWith("Connecté"), "catalogue reloaded");
            w.Click("fullSource");
            // A second job joins the list, and the poll follows it to completion.
            w.Until(() => w.Text("jobs") == "Suivi · Terminé" && w.Ui(() => w.Field<ComboBox>("jobs").Items.Count) == 2, "poll follows the job");
        }
    }

    [Fact]
    public void TheGridPagesTheSelectedJobsRows()
    {
        ClientApi api;
        using (var w = Window.Licensed(out api))
        {
            w.CompletedJob();
            var grid = w.Field<DataGridView>("grid");
            Assert.Equal("Total: 560 - Affichage: 1-100", w.Text("count")); Assert.Equal("560", w.Text("collected"));
            // Prev stays disabled on the first page.
            Assert.False(w.Ui(() => w.Field<Button>("prev").Enabled));
            string first = w.Ui(() => (string)grid.Rows[0].Cells["email"].Value);
            w.Click("next");
            w.Until(() => w.Text("count") == "Total: 560 - Affichage: 101-200", "second page");
            Assert.NotEqual(first, w.Ui(() => (string)grid.Rows[0].Cells["email"].Value));
            w.Click("prev");
            w.Until(() => w.Text("count") == "Total: 560 - Affichage: 1-100" && w.Ui(() => (string)grid.Rows[0].Cells["email"].Value) == first, "first page");
            // Filters and sort are written directly. Clear must empty both and bring back all 560
            // rows.
            w.Ui(() => { w.Field<Dictionary<string, object>>("sheetFilters")["region"] = new Dictionary<string, object> { { "values", new[] { "Bretagne" } } }; w.Field<Dictionary<string, object>>("sort")["column"] = "nom"; });
            w.Click("clear");
            w.Until(() => w.Field<Dictionary<string, object>>("sheetFilters").Count == 0 && w.Field<Dictionary<string, object>>("sort").Count == 0 && w.Text("status").EndsWith("Filtrées: 560 - Affichées: 1-100"), "filters cleared");
        }
    }

    [Fact]
    public void TheColumnMenuFiltersAndSortsTheRows()
    {
        ClientApi api;
        using (var w = Window.Licensed(out api))
        {
            w.CompletedJob();
            var grid = w.Field<DataGridView>("grid");
            int region = w.Ui(() => grid.Columns["region"].Index), nom = w.Ui(() => grid.Columns["nom"].Index);
            Func<string, ContextMenuStrip> open = column =>
            {
                // Row index -1 with the left button is a header click, the same path a user's
                // click takes.
                w.Ui(() => typeof(MainForm).GetMethod("GridHeaderClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(w.Form, new object[] { grid, new DataGridViewCellMouseEventArgs(grid.Columns[column].Index, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) }));
                ContextMenuStrip menu = null; w.Until(() => (menu = w.Menu()) != null && menu.Items[0].Text == "Filtrer : " + column, "menu of " + column); return menu;
            };
            Action<ContextMenuStrip, Func<ToolStripItem, bool>> pick = (menu, which) => w.Ui(() => menu.Items.Cast<ToolStripItem>().First(which).PerformClick());
            var regions = open("region");
            var counts = w.Ui(() => regions.Items.Cast<ToolStripItem>().Select(i => i.Text).Where(t => t.Contains(" · ")).ToList());
            // Each value item reads "value · count". The count may carry separators (comma, space,
            // no-break space), and the counts over all values add up to 560.
            Assert.Equal(560, counts.Sum(t => int.Parse(t.Substring(t.LastIndexOf(" · ") + 3).Replace(",", "").Replace(" ", "").Replace("\u00a0", ""))));
            string bretagne = counts.First(t => t.StartsWith("Bretagne · "));
            pick(regions, i => i.Text == bretagne); w.Ui(() => regions.Close());
            // Bretagne holds 54 rows. The danger label shows while a filter is active.
            w.Until(() => w.Text("status").Contains("Filtrées: 54 "), "value filter");
            Assert.True(w.Ui(() => w.Field<Label>("danger").Visible));
            Assert.All(w.Ui(() => grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[region].Value).ToList()), v => Assert.Equal("Bretagne", v));
            var names = open("nom");
            w.Ui(() => names.Items.OfType<ToolStripTextBox>().First().Text = "MART");
            pick(names, i => i.Text == "Appliquer : texte contient"); w.Ui(() => names.Close());
            // The text filter adds to the region filter, hence two entries in sheetFilters.
            w.Until(() => w.Ui(() => grid.RowCount > 0 && grid.Rows.Cast<DataGridViewRow>().All(r => ((string)r.Cells[nom].Value).StartsWith("Mart")) && w.Field<Dictionary<string, object>>("sheetFilters").Count == 2), "text filter");
            names = open("nom");
            pick(names, i => i.Text == "Effacer ce filtre"); w.Ui(() => names.Close());
            // Clearing the nom filter returns to Bretagne's 54 rows.
            w.Until(() => w.Text("status").Contains("Filtrées: 54 "), "text filter cleared");
            names = open("nom");
            pick(names, i => i.Text == "Trier Z → A"); w.Ui(() => names.Close());
            // The sort holds a column and a direction.
            w.Until(() => w.Field<Dictionary<string, object>>("sort").Count == 2, "sorted");
            // Requiring the first and last names to differ makes sure the order is really being
            // tested.
            w.Until(() => { var v = grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[nom].Value).ToList(); return v.Count > 1 && v.SequenceEqual(v.OrderByDescending(x => x, StringComparer.CurrentCultureIgnoreCase)) && v.First() != v.Last(); }, "Z to A");
            names = open("nom");
            pick(names, i => i.Text == "Trier A → Z"); w.Ui(() => names.Close());
            w.Until(() => { var v = grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[nom].Value).ToList(); return v.Count > 1 && v.SequenceEqual(v.OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase)) && v.First() != v.Last(); }, "A to Z");
            regions = open("region");
            pick(regions, i => i.Text == "Effacer ce filtre"); w.Ui(() => regions.Close());
            // Clearing the last filter brings back 560 rows and hides the danger label.
            w.Until(() => w.Text("status").Contains("Filtrées: 560 ") && !w.Field<Label>("danger").Visible, "all filters cleared");
        }
    }

    [Fact]
    public void ExportsSaveTheFilteredRowsWhereTheDialogSays()
    {
        ClientApi api;
        using (var w = Window.Licensed(out api))
        {
            Assert.False(w.Ui(() => w.Field<Button>("csv").Enabled)); Assert.False(w.Ui(() => w.Field<Button>("xlsx").Enabled));
            w.CompletedJob();
            w.Ui(() => w.Field<Dictionary<string, object>>("sheetFilters")["region"] = new Dictionary<string, object> { { "values", new[] { "Bretagne" } } });
            // The filter is set by hand, then LoadGrid reloads the grid with it.
            w.Run("LoadGrid", true);
            // The job is over: the poll stops, so its refresh of the shared status line can't hide the export's message.
            w.Ui(() => w.Field<System.Windows.Forms.Timer>("poll").Stop()); w.Until(() => !w.Field<bool>("pollBusy"), "poll idle");
            string csv = Path.Combine(Shared.State, "window.csv"), xlsx = Path.Combine(Shared.State, "window.xlsx");
            // BeginInvoke returns at once. A blocking Ui call would wait for the modal dialog,
            // which SaveAs could then never answer.
            w.Ui(() => w.Form.BeginInvoke(new Action(() => w.Field<Button>("csv").PerformClick())));
            w.SaveAs(csv);
            w.Until(() => w.Text("status") == "Fichier enregistré : " + csv, "csv saved");
            // The file holds 54 Bretagne rows plus the header.
            Assert.Equal(55, File.ReadAllLines(csv).Length);
            w.Ui(() => w.Form.BeginInvoke(new Action(() => w.Field<Button>("xlsx").PerformClick())));
            w.SaveAs(xlsx);
            w.Until(() => w.Text("status") == "Fichier enregistré : " + xlsx, "xlsx saved");
            using (var book = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(xlsx, false))
                Assert.Equal(55, book.WorkbookPart.WorksheetParts.First().Worksheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Row>().Count());
            // With only csv allowed, SetButtons must disable xlsx.
            w.Set("exportFormats", new HashSet<string> { "csv" }); w.Run("SetButtons");
            Assert.True(w.Ui(() => w.Field<Button>("csv").Enabled)); Assert.False(w.Ui(() => w.Field<Button>("xlsx").Enabled));
        }
    }

    [Fact]
    public void TheThemeIsSavedAndTheSidebarSwitchesPages()
    {
        using (var api = Shared.Client())
        using (var w = Window.Opened(api))
        {
            w.Click("navExtract");
            // The extraction page, index 0, opens even without a licence.
            Assert.Equal(0, w.Ui(() => w.Field<PageHost>("pages").SelectedIndex)); Assert.Equal("Extraction de contacts", w.Text("pageTitle"));
            Assert.True(w.Ui(() => w.Field<Button>("start").Visible)); Assert.False(w.Ui(() => w.Field<Button>("activate").Visible));
            w.Click("navAccount");
            Assert.Equal("Licence & paiement", w.Text("pageTitle")); Assert.True(w.Ui(() => w.Field<Button>("activate").Visible));
            try
            {
                w.Click("themeToggle");
                // The label names the mode to switch back to. Each toggle is saved at once, as a
                // newly built client shows.
                Assert.Equal("◐  Mode clair", w.Text("themeToggle"));
                using (var reopened = Shared.Client()) Assert.True(reopened.DarkMode);
                w.Click("themeToggle");
                using (var reopened = Shared.Client()) Assert.False(reopened.DarkMode);
            }
            finally { api.DarkMode = false; api.Save(); }
        }
    }
}
