using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
sealed partial class MainForm:Form{
 /// <summary>
 /// Recursively applies the current palette to a control and all its descendants, setting a base
 /// background first and then letting tag-based rules override it.
 /// </summary>
 void ThemeControl(Control c){string tag=Convert.ToString(c.Tag);c.ForeColor=Ink;if(c is Label){c.BackColor=Color.Transparent;}
 else if(c is Form || c is TabPage || tag=="canvas" || (c is TableLayoutPanel && !(c.Parent is CardSurface))){c.BackColor=Canvas;}else{c.BackColor=Surface;}
 if(c is Label && tag=="muted")c.ForeColor=Muted;var card=c as CardSurface;if(card!=null){card.Border=dark?Color.FromArgb(43,59,85):Color.FromArgb(226,231,238);card.Invalidate();}
 // The "primary" and "danger" tags replace the Surface background set above.
 var b=c as Button;if(b!=null){b.FlatAppearance.BorderColor=dark?Color.FromArgb(43,59,85):Color.FromArgb(220,227,236);if(tag=="primary"){c.BackColor=Color.FromArgb(37,99,235);c.ForeColor=Color.White;}if(tag=="danger"){c.BackColor=dark?Color.FromArgb(53,34,50):Color.FromArgb(255,247,248);c.ForeColor=dark?Color.FromArgb(255,166,179):Color.FromArgb(193,45,63);}}
 // Sidebar tags run after the button rules, so they win; a button's border is set to its own
 // background, which hides it.
 if(tag.StartsWith("side")||tag=="nav"){c.BackColor=Color.FromArgb(12,21,41);c.ForeColor=tag=="side-title"?Color.White:(tag=="side-green"?Color.FromArgb(52,211,179):Color.FromArgb(161,175,198));if(b!=null)b.FlatAppearance.BorderColor=c.BackColor;}
 foreach(Control child in c.Controls)ThemeControl(child);}
 /// <summary>
 /// navExtract is active for page 0 and navAccount for page 1; the active button gets a highlighted
 /// border, while an inactive one's border matches its background.
 /// </summary>
 void UpdateNavigation(){foreach(Button b in new[]{navExtract,navAccount}){bool active=b==navExtract?pages.SelectedIndex==0:pages.SelectedIndex==1;b.BackColor=active?Color.FromArgb(27,45,75):Color.FromArgb(12,21,41);b.ForeColor=active?Color.White:Color.FromArgb(161,175,198);b.FlatAppearance.BorderColor=active?Color.FromArgb(52,211,179):b.BackColor;b.Invalidate();}pageTitle.Text=pages.SelectedIndex==0?"Extraction de contacts":"Licence & paiement";}
 /// <summary>
 /// Sets shuttingDown and stops both timers so no further ticks fire while the form closes.
 /// </summary>
 void MainForm_FormClosing(object s,FormClosingEventArgs e){shuttingDown=true;poll.Stop();debounce.Stop();}
 Task PauseJob(){return JobAction("pause");}
 Task ResumeJob(){return JobAction("resume");}
 Task CancelJob(){return JobAction("cancel");}
 Task ResetGrid(){return LoadGrid(true);}
 Task RefreshGrid(){return LoadGrid(false);}
 Task DownloadCsv(){return Export("csv");}
 Task DownloadXlsx(){return Export("xlsx");}
 /// <summary>
 /// A null SelectedItem converts to an empty string, so it matches only a payload whose country is
 /// missing or empty.
 /// </summary>
 bool Same(Dictionary<string, object> p){return ClientApi.Str(p, "country")==Convert.ToString(country.SelectedItem);}
 static string Audience(Dictionary<string, object> p){return ClientApi.Str(p, "audience");}
 bool SameSelection(Dictionary<string, object> p){return ClientApi.Str(p,"country")==Convert.ToString(country.SelectedItem)&&ClientApi.Str(p,"audience")==Convert.ToString(audience.SelectedItem);}
 bool Selected(Dictionary<string,object> j){return ClientApi.Str(j,"id")==selectedJob;}
 sealed partial class ApiHandlers{
  public MainForm form;public ClientApi api;
  public async void ActivateClick(object s,EventArgs e){await form.Guard(Activate);}
  /// <summary>
  /// The pollBusy flag skips a tick while the previous async tick is still running; entitlements
  /// reload at most once per 30 seconds, and a catalog whose serialized JSON differs clears the
  /// grid state and reloads the session.
  /// </summary>
  public async void TickJob(object s,EventArgs e){if(form.pollBusy||string.IsNullOrEmpty(api.Token))return;form.pollBusy=true;try{if(DateTime.UtcNow-form.policyCheck>TimeSpan.FromSeconds(30)){form.policyCheck=DateTime.UtcNow;await form.LoadEntitlements();}var fresh=ClientApi.Array(await api.Rpc("catalog",null)).Select(ClientApi.Map).ToList();if(ClientApi.Json.Serialize(fresh) != ClientApi.Json.Serialize(form.catalog)){form.dataset="";form.view="";form.grid.DataSource=null;await form.LoadSession();}await form.RefreshJobs();}catch(Exception ex){form.ShowError(ex.Message);}finally{form.pollBusy=false;}}
  /// <summary>
  /// The license box is cleared only after activation succeeds, so the text stays if api.Activate
  /// throws.
  /// </summary>
  public async Task Activate(){await api.Activate(form.license.Text);form.license.Clear();await form.LoadSession();form.pages.SelectedIndex=0;}
 }
}
