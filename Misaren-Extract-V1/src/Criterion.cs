/*
 * Builds a WinForms filter box in which the user ticks rows of a result set, then packages those
 * ticks for a request. Criterion keeps ticked rows in Selected, keyed by RowChoice.Key, so ticks
 * survive search filtering and every rebuild of the list. Render rebuilds the visible items from
 * Rows with Drawing raised, so ItemCheck leaves Selected alone. User edits then call Changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;

sealed class Choice
{
    internal Dictionary<string, object> Data;
    internal string Label;
    public override string ToString() { return Label; }
}

sealed class RowChoice
{
    internal object[] Row;
    internal string Key;
    /// <summary>
    /// Empty and null cells are dropped so no doubled separators appear, e.g. row {"A", null, 3}
    /// shows "A · 3".
    /// </summary>
    public override string ToString() { return string.Join(" · ", Row.Select(x => Convert.ToString(x)).Where(x => x != "")); }
}

sealed class Criterion : GroupBox
{
    private readonly CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, BorderStyle = BorderStyle.None, IntegralHeight = false };
    private readonly TextBox search = new TextBox { Dock = DockStyle.Top };
    private readonly Button all = new Button { Text = "Tout cocher", AutoSize = true }, none = new Button { Text = "Tout décocher", AutoSize = true }, more = new Button { Text = "Plus", AutoSize = true };
    internal string Step;
    internal readonly Dictionary<string, RowChoice> Selected = new Dictionary<string, RowChoice>();
    internal object[] Columns = new object[0]; internal List<RowChoice> Rows = new List<RowChoice>();
    internal bool More, Drawing; internal Action Changed; internal Func<Task> LoadMore;
    internal Criterion(string id, string title)
    {
        Step = id; this.Text = title; Width = 300; Height = 205; Padding = new Padding(10, 5, 10, 6); Font = new Font("Segoe UI", 9F); BackColor = Color.White;
        var p = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32, WrapContents = false }; p.Controls.AddRange(new Control[] { all, none, more });
        Controls.Add(list); Controls.Add(search); Controls.Add(p);
        list.ItemHeight = 23; search.Margin = new Padding(0, 0, 0, 8);
        search.TextChanged += (s, e) => Render();
        // Ticks only the items currently shown, so rows hidden by the search text stay unselected.
        all.Click += (s, e) => { foreach (RowChoice x in list.Items) Selected[x.Key] = x; Render(); if (Changed != null) Changed(); };
        none.Click += (s, e) => { Selected.Clear(); Render(); if (Changed != null) Changed(); };
        // The button stays disabled while loading and is re-enabled even if LoadMore throws.
        more.Click += async (s, e) => { if (LoadMore == null) return; more.Enabled = false; try { await LoadMore(); } finally { more.Enabled = true; } };
        // ItemCheck fires before the check state changes, so Changed is posted with BeginInvoke to
        // run once the list has updated.
        list.ItemCheck += (s, e) => { if (Drawing) return; var x = (RowChoice)list.Items[e.Index]; if (e.NewValue == CheckState.Checked) Selected[x.Key] = x; else Selected.Remove(x.Key); BeginInvoke(new Action(() => { if (Changed != null) Changed(); })); };
    }
    internal void Render()
    {
        Drawing = true; list.BeginUpdate(); list.Items.Clear();
        // An empty search box matches every row, since IndexOf with an empty string returns 0.
        foreach (RowChoice r in Rows.Where(r => r.ToString().IndexOf(search.Text, StringComparison.CurrentCultureIgnoreCase) >= 0))
            list.Items.Add(r, Selected.ContainsKey(r.Key));
        list.EndUpdate(); Drawing = false; more.Visible = More;
        // Keeps the title up to the first '·', so "Pays · 2 sélection(s)" becomes "Pays · 3
        // sélection(s)" rather than growing.
        this.Text = this.Text.Split('·')[0].Trim() + " · " + Selected.Count + " sélection(s)";
    }
    internal object Selection()
    {
        return new Dictionary<string, object> { { "columns", Columns.Select(c => ClientApi.Map(c)["key"]).ToArray() }, { "rows", Selected.Values.Select(r => r.Row).ToArray() } };
    }
}
