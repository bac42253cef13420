/*
 * Drives the session screen. On load it reads entitlements, shows the licence expiry and fetches
 * the catalog. It then fills the country, audience and profile lists, each filtered by the choices
 * above it, and each step refills the next. Choosing a profile fetches its schema, builds one
 * Criterion per FILTER step and loads options for the first. A generation counter shared by
 * LoadSchema and LoadStep drops late RPC replies once a newer schema load has begun.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
internal sealed partial class MainForm : Form {

 private async void Load(object sender, EventArgs e)
 {
  await Guard(LoadSession);
 }
 private async void PlansClick(object sender, EventArgs e)
 {
  await Guard(LoadPlans);
 }
 private async void OrderClick(object sender, EventArgs e)
 {
  await Guard(CreateOrder);
 }
 private async void PaymentClick(object sender, EventArgs e)
 {
  await Guard(CheckOrder);
 }
 /// <summary>
 /// Handlers are async void, so any exception is caught here and shown as a message.
 /// </summary>
 private async Task Guard(Func<Task> fn)
 {
  try
  {
   await fn();
  }
  catch(Exception ex) {ShowError(ex.Message);}
 }
 private async Task LoadSession()
 {
  // Expires counts seconds from the Unix epoch: 86400 gives 02/01/1970 00:00 UTC, which
  // ToLocalTime shifts to the local time zone.
  policyCheck=DateTime.UtcNow; await LoadEntitlements(); licenseState.Text="Licence valide jusqu’au "+new DateTime(1970,1,1).AddSeconds(api.Expires).ToLocalTime().ToString("dd/MM/yyyy HH:mm");
  catalog=ClientApi.Array(await api.Rpc("catalog")).Select(ClientApi.Map).ToList(); loading=true; country.Items.Clear();
  foreach(string c in catalog.Select(p=>ClientApi.Str(p,"country")).Distinct().OrderBy(x=>x)) country.Items.Add(c);
  // Prefers France when present, otherwise the first country in sorted order.
  if(country.Items.Count>0) country.SelectedIndex=country.Items.Contains("France")?country.Items.IndexOf("France"):0;
  loading=false; await SetAudience(); await RefreshJobs(); poll.Start(); status.ForeColor=Color.FromArgb(54,119,85); status.Text="Connecté · Les recherches utilisent uniquement la base collectée du serveur.";
 }
 private async Task SetAudience()
 {
  loading=true; audience.Items.Clear(); foreach(string a in catalog.Where(p=>ClientApi.Str(p,"country")==country.Text).Select(p=>ClientApi.Str(p,"audience")).Distinct()) audience.Items.Add(a); if(audience.Items.Count>0) audience.SelectedIndex=0; loading=false; await SetProfiles();
 }
 private async Task SetProfiles()
 {
  loading=true; profile.Items.Clear(); foreach(var p in catalog.Where(q=>ClientApi.Str(q,"country")==country.Text&&ClientApi.Str(q,"audience")==audience.Text)) profile.Items.Add(new Choice{Data=p,Label=ClientApi.Str(p,"label")}); if(profile.Items.Count>0) profile.SelectedIndex=0; loading=false; await LoadSchema();
 }
 private async Task LoadSchema()
 {
  // The counter is bumped before any await, so a reply captured under an older g is ignored on
  // return.
  generation++; debounce.Stop(); criteria.Controls.Clear(); filters.Clear(); if(!(profile.SelectedItem is Choice c)) return; int g=generation;
  Dictionary<string,object> schema=ClientApi.Map(await api.Rpc("schema",new Dictionary<string,object>{{"profile",c.Data["id"]}})); if(g!=generation) return;
  // Each closure captures its own index, the filter's position at creation.
  foreach(var s in ClientApi.Array(schema["steps"]).Select(ClientApi.Map).Where(s=>ClientApi.Str(s,"kind")=="FILTER")) { Criterion f=new Criterion(ClientApi.Str(s,"id"), ClientApi.Str(s,"label")); int index=filters.Count; f.Changed=()=>SelectionChanged(index); f.LoadMore=()=>Guard(()=>LoadStep(index,true)); filters.Add(f); criteria.Controls.Add(f); ThemeControl(f); }
  ResizeCriteria(); if(filters.Count>0) await LoadStep(0,false); SetButtons();
 }
 private async Task LoadStep(int index,bool more)
 {
  // Paging continues from rows already held: with 500 rows loaded, "more" asks for offset 500 and
  // limit 500.
  if(index>=filters.Count) return; int g=generation; Criterion f=filters[index]; var p=Params(); p["step"]=f.Step; p["choices_only"]=true; p["offset"]=more?f.Rows.Count:0; p["limit"]=500;
  // Also drops the reply if the filter at this index was replaced meanwhile.
  Dictionary<string,object> options=ClientApi.Map(await api.Rpc("options",p)); if(g!=generation||index>=filters.Count||!ReferenceEquals(filters[index],f)) return;
  f.Columns=ClientApi.Array(options["columns"]); if(!more) f.Rows.Clear(); foreach(object r in ClientApi.Array(options["rows"])) { object[] row=ClientApi.Array(r); f.Rows.Add(new RowChoice{Row=row,Key=ClientApi.Json.Serialize(row)});} f.More=Convert.ToBoolean(options["has_more"]); f.Render(); SetButtons();
 }
}
