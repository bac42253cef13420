/*
 * Runs the form's server-backed actions: a per-column header menu that fetches a field's distinct
 * values and applies filters or sorts, file export of the current view, plan listing, order
 * creation and payment checks, job start, and reading licence limits. Each action calls `api` and
 * reads the reply maps through the `ClientApi` helpers. The column menu and export both need a
 * non-empty `dataset` and `view`. The `order` id set by CreateOrder is what CheckOrder later
 * sends, and starting a job clears `sheetFilters` and `sort` along with the dataset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

internal sealed partial class MainForm : Form
{
  /// <summary>
  /// Builds a new menu for the clicked column from the server's list of distinct values for that
  /// field under the current view.
  /// </summary>
  async Task ColumnMenu(int index)
  {
    if (dataset == "" || view == "") return;
    var field = grid.Columns[index].Name;
    // The query nests view and field under "query"; the reply carries a "values" list of
    // value/count maps and a "has_more" flag.
    var m = ClientApi.Map(await api.Rpc("values", new Dictionary<string, object> { { "dataset", dataset }, { "query", new Dictionary<string, object> { { "view", view }, { "field", field } } } }));
    var menu = new ContextMenuStrip();
    menu.Items.Add("Filtrer : " + field).Enabled = false;
    // Passing null to Filter removes this field's filter; the returned task is discarded, so the
    // click handler does not wait for it.
    menu.Items.Add("Effacer ce filtre", null, (s, e) => _ = Filter(field, null));
    menu.Items.Add("Trier A → Z", null, (s, e) => _ = Sort(field, "asc"));
    menu.Items.Add("Trier Z → A", null, (s, e) => _ = Sort(field, "desc"));
    var text = new ToolStripTextBox { AutoSize = false, Width = 240 };
    menu.Items.Add(text);
    // The text box is read when this item is clicked, not when the menu is built.
    menu.Items.Add("Appliquer : texte contient", null, (s, e) => _ = Filter(field, new Dictionary<string, object> { { "text", text.Text } }));
    menu.Items.Add(new ToolStripSeparator());
    foreach (var item in ClientApi.Array(m["values"]).Select(ClientApi.Map))
    {
      var value = ClientApi.Str(item, "value");
      // An empty value is shown as "(Vides)", but the filter stores the empty string itself;
      // counts use N0, so they have no decimals.
      menu.Items.Add((value == "" ? "(Vides)" : value) + " · " + ClientApi.Num(item, "count").ToString("N0"), null, async (s, e) =>
      {
        // Choosing a value replaces any earlier filter on this field with a one-value list before
        // the grid is reloaded.
        sheetFilters[field] = new Dictionary<string, object> { { "values", new[] { value } } };
        await Guard(() => LoadGrid(true));
      });
    }
    if (Convert.ToBoolean(m["has_more"])) menu.Items.Add("Plus de 200 valeurs : utilisez le filtre de texte ci-dessus.").Enabled = false;
    // When the menu closes, the warning's visibility is recomputed from the current selection
    // filters, since a filter may have changed while the menu was open. The menu is then disposed,
    // once the click that closed it has run, as each header click makes a new one.
    menu.Closed += (s, e) =>
    {
      danger.Visible = SelectionFilterActive();
      BeginInvoke(new Action(menu.Dispose));
    };
    // Row index -1 gives the header cell's rectangle, so the menu opens just below the clicked
    // header.
    var r = grid.GetCellDisplayRectangle(index, -1, true);
    menu.Show(grid, new System.Drawing.Point(r.Left, r.Bottom));
  }

  /// <summary>
  /// The save filter reads like "XLSX|*.xlsx"; the success colour and message are set only if the
  /// download completes, while SetButtons in finally re-enables the buttons either way.
  /// </summary>
  async Task Export(string format)
  {
    if (dataset == "" || view == "") return;
    using (var d = new SaveFileDialog { Filter = format.ToUpper() + "|*." + format, FileName = "Contacts-filtrés." + format, OverwritePrompt = true })
    {
      if (d.ShowDialog(this) != DialogResult.OK) return;
      status.Text = "Téléchargement du fichier filtré…"; csv.Enabled = xlsx.Enabled = false;
      try { await api.Export(dataset, view, format, d.FileName); status.ForeColor = System.Drawing.Color.SeaGreen; status.Text = "Fichier enregistré : " + d.FileName; }
      finally { SetButtons(); }
    }
  }

  async Task LoadPlans()
  {
    var p = await api.Plans();
    plans.Items.Clear();
    // Each entry keeps its plan map as Data so CreateOrder can read the plan's id.
    foreach (var pl in ClientApi.Array(p["plans"]).Select(ClientApi.Map))
      plans.Items.Add(new Choice { Label = ClientApi.Str(pl, "name") + " · " + ClientApi.Str(pl, "price") + " " + ClientApi.Str(pl, "currency") + " · " + ClientApi.Str(pl, "days") + " jours", Data = pl });
    if (plans.Items.Count > 0) plans.SelectedIndex = 0;
    paymentInfo.Text = ClientApi.Str(p, "message");
    buy.Enabled = plans.Items.Count > 0;
    // Checking stays enabled only when an order id is already held.
    check.Enabled = order != "";
  }

  async Task CreateOrder()
  {
    if (!(plans.SelectedItem is Choice c)) return;
    var p = api.Identity();
    p["plan"] = c.Data["id"];
    // The identity fields plus the plan id are posted, and the returned id becomes the order
    // checked later.
    var m = ClientApi.Map(await api.Request("/client-api/v1/order", p, false));
    order = ClientApi.Str(m, "id");
    // The deadline is read as Unix seconds, e.g. 86400 gives 2 January 1970 UTC, shown in local
    // time.
    paymentInfo.Text = "Commande : " + order
      + "\r\n\r\nMontant exact à recevoir : " + ClientApi.Str(m, "amount") + " " + ClientApi.Str(m, "currency")
      + "\r\nRéseau exact : " + ClientApi.Str(m, "chain")
      + "\r\nAdresse OKX : " + ClientApi.Str(m, "address")
      + "\r\n\r\nValable jusqu’au " + new DateTime(1970, 1, 1).AddSeconds(Convert.ToDouble(m["deadline"])).ToLocalTime()
      + "\r\n\r\nLes frais réseau doivent être ajoutés par l’expéditeur. Le montant contient une référence unique inférieure à 0,01 unité. La licence sera activée après confirmation OKX. Un paiement hors délai nécessite une intervention du fournisseur.";
    check.Enabled = true;
  }

  async Task CheckOrder()
  {
    if (order == "") return;
    var p = api.Identity();
    p["id"] = order;
    var m = ClientApi.Map(await api.Request("/client-api/v1/order-status", p, false));
    // Only the "paid" state activates the returned licence, reloads the session and returns to the
    // first page; any other state is just shown in the status bar.
    if (ClientApi.Str(m, "state") == "paid")
    {
      await api.Activate(ClientApi.Str(m, "license"));
      await LoadSession();
      paymentInfo.Text = "Paiement confirmé. Votre licence est activée sur cette installation.";
      pages.SelectedIndex = 0;
    }
    else
    {
      status.Text = "Paiement : " + ClientApi.Str(m, "state") + " · Vérification réalisée par votre fournisseur sur OKX.";
    }
  }

  async void GridHeaderClick(object sender, DataGridViewCellMouseEventArgs e)
  {
    // A negative column index is not a data column, so there is no field to build a menu for.
    if (e.ColumnIndex < 0) return;
    await Guard(() => ColumnMenu(e.ColumnIndex));
  }

  Task Start()
  {
    return Start(false);
  }

  async Task Start(bool full)
  {
    // The start button sends the criteria; the full source sends full_source and no selections.
    var p = Params(); if (full) { p["full_source"] = true; p["selections"] = new Dictionary<string, object>(); }
    // Clearing the dataset, filters and sort keeps the previous dataset's settings from being
    // applied to the new job.
    var m = ClientApi.Map(await api.Rpc("start", p)); selectedJob = ClientApi.Str(m, "id"); dataset = ""; sheetFilters.Clear(); sort.Clear(); await RefreshJobs();
  }

  async Task LoadEntitlements()
  {
    var m = ClientApi.Map(await api.Rpc("entitlements"));
    exportFormats = new HashSet<string>(ClientApi.Array(m["exports"]).Select(Convert.ToString));
    canFullSource = Convert.ToBoolean(m["full_source"]);
    // A rate of zero or less adds no limit text; with per_second 5 and per_hour 0 the label shows
    // only "5 fiches/seconde", and with both zero it shows "Débit illimité".
    long perSecond = ClientApi.Num(m, "per_second"), perHour = ClientApi.Num(m, "per_hour");
    var limits = new List<string>();
    if (perSecond > 0) limits.Add(perSecond.ToString("N0") + " fiches/seconde");
    if (perHour > 0) limits.Add(perHour.ToString("N0") + " fiches/heure");
    entitlementLabel.Text = (ClientApi.Str(m, "label") == "" ? "Votre licence" : ClientApi.Str(m, "label")) + " · " + (limits.Count == 0 ? "Débit illimité" : string.Join(" · ", limits)) + "\r\nLes plafonds sont partagés entre vos extractions.";
  }
}
