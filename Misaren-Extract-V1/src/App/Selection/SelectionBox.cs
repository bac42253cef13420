/*
 * A filterable checklist inside a group box that tracks chosen ValueList entries by their Label.
 * AllItems holds every candidate, and RefreshList rebuilds the visible list from those whose text
 * contains the filter text, ignoring case. Entries already in SelectedItems are re-checked on each
 * rebuild, so a selection survives filtering. Checking, select all and clear update SelectedItems
 * and then invoke SelectionChanged, while the apply button awaits ApplyHandler. SaveState exports
 * the source values and the selected items as a dictionary.
 */
using System;
using System.Linq;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace App.Selection
{
    internal sealed class SelectionBox : RoundedGroupBox
    {
        /// <summary>
        /// Keyed by Label, so two items with the same label share one slot and the last one stored
        /// wins.
        /// </summary>
        internal readonly System.Collections.Generic.Dictionary<string, ValueList> SelectedItems = new System.Collections.Generic.Dictionary<string, ValueList>();
        internal string Key;
        internal object[] SourceValues = new object[0];
        internal System.Collections.Generic.List<ValueList> AllItems = new System.Collections.Generic.List<ValueList>();
        internal bool ApplyVisible;
        /// <summary>
        /// Set during RefreshList so that ItemCheck events raised by re-adding checked items do not
        /// change SelectedItems.
        /// </summary>
        internal bool Refreshing;
        internal Action SelectionChanged;
        internal Func<System.Threading.Tasks.Task> ApplyHandler;
        private readonly CheckedListBox itemList = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, BorderStyle = BorderStyle.None, IntegralHeight = false };
        private readonly TextBox filterBox = new TextBox { Dock = DockStyle.Top };
        private readonly Button selectAllButton = new IconButton { Text = Resources.StringTable.GetSelectAllText(), AutoSize = true }, clearButton = new IconButton { Text = Resources.StringTable.GetClearText(), AutoSize = true }, applyButton = new IconButton { Text = Resources.StringTable.GetApplyText(), AutoSize = true };
        internal SelectionBox(string key, string title)
        {
            Key = key; Text = title; Width = 300; Height = 205; Padding = new Padding(12, 31, 12, 7); Font = Theme.CreateFont(9f); BackColor = System.Drawing.Color.White;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 44, WrapContents = false }; buttons.Controls.AddRange(new Control[] { selectAllButton, clearButton, applyButton });
            var filterPanel = new RoundedInputPanel(filterBox) { Dock = DockStyle.Top, Height = 32, Padding = new Padding(9, 6, 9, 5) }; Controls.Add(itemList); Controls.Add(filterPanel); Controls.Add(buttons); itemList.ItemHeight = 23; filterBox.Margin = new Padding(0, 0, 0, 8);
            filterBox.TextChanged += (s, ev) => RefreshList();
            // Adds only the items currently shown, meaning those that pass the filter, not all of
            // AllItems.
            selectAllButton.Click += (s, ev) => { foreach (ValueList item in itemList.Items) SelectedItems[item.Label] = item; RefreshList(); if (SelectionChanged != null) SelectionChanged(); };
            clearButton.Click += (s, ev) => { SelectedItems.Clear(); RefreshList(); if (SelectionChanged != null) SelectionChanged(); };
            // The button stays disabled while the handler runs so repeated clicks cannot start
            // overlapping runs, and finally re-enables it even if the handler throws.
            applyButton.Click += async (s, ev) => { if (ApplyHandler != null) { applyButton.Enabled = false; try { await ApplyHandler(); } finally { applyButton.Enabled = true; } } };
            // ItemCheck fires before the new check state is applied, so SelectionChanged is queued
            // with BeginInvoke and runs after the list shows the change.
            itemList.ItemCheck += (s, ev) => { if (Refreshing) return; var item = (ValueList)itemList.Items[ev.Index]; if (ev.NewValue == CheckState.Checked) SelectedItems[item.Label] = item; else SelectedItems.Remove(item.Label); BeginInvoke(new Action(() => { if (SelectionChanged != null) SelectionChanged(); })); };
        }
        internal void RefreshList() { Refreshing = true; itemList.BeginUpdate(); itemList.Items.Clear(); foreach (var item in AllItems.Where(candidate => candidate.ToString().IndexOf(filterBox.Text, StringComparison.CurrentCultureIgnoreCase) >= 0)) itemList.Items.Add(item, SelectedItems.ContainsKey(item.Label)); itemList.EndUpdate(); Refreshing = false; applyButton.Visible = ApplyVisible; UpdateTitle(); }
        /// <summary>
        /// Keeps the text before the first '·' and appends the selected count between two table
        /// strings.
        /// </summary>
        internal void UpdateTitle() { Text = Text.Split('·')[0].Trim() + Resources.StringTable.GetString176() + SelectedItems.Count + Resources.StringTable.GetTitleSuffix(); }
        /// <summary>
        /// Source values are reduced to one field each through AsDictionary, and the selected items
        /// are exported as their Items arrays in dictionary order.
        /// </summary>
        internal object SaveState() { var state = new System.Collections.Generic.Dictionary<string, object>(); state[Resources.StringTable.GetSourceKey()] = SourceValues.Select(value => SignedApiClient.AsDictionary(value)[Resources.StringTable.GetString150()]).ToArray(); state[Resources.StringTable.GetString135()] = SelectedItems.Values.Select(item => item.Items).ToArray(); return state; }
    }
}
