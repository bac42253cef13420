using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

sealed partial class MainForm : Form {
 readonly ClientApi api; readonly PageHost pages = new PageHost{Dock=DockStyle.Fill};
 readonly ComboBox country=Combo(),audience=Combo(),profile=Combo(),jobs=Combo(),plans=Combo();
 readonly TextBox name=new TextBox(),license=new TextBox{UseSystemPasswordChar=true},paymentInfo=new TextBox{Multiline=true,ReadOnly=true,ScrollBars=ScrollBars.Vertical};
 readonly Label status=new Label{Dock=DockStyle.Bottom,Height=30,TextAlign=ContentAlignment.MiddleLeft},licenseState=new Label{AutoSize=true,ForeColor=Color.White},collected=new Label{AutoSize=true},speed=new Label{AutoSize=true},count=new Label{AutoSize=true};
 readonly Button start=Button("Démarrer l’extraction"),pause=Button("Pause"),resume=Button("Reprendre"),stop=Button("Arrêter"),csv=Button("Exporter CSV"),xlsx=Button("Exporter Excel"),prev=Button("← Page"),next=Button("Page →"),clear=Button("Effacer les filtres"),activate=Button("Activer la licence"),buy=Button("Créer une commande"),check=Button("Vérifier le paiement");
 readonly FlowLayoutPanel criteria=new FlowLayoutPanel{Dock=DockStyle.Fill,AutoScroll=true,WrapContents=false,Padding=new Padding(4)};
 readonly DataGridView grid=new DataGridView{Dock=DockStyle.Fill,ReadOnly=true,AllowUserToAddRows=false,AllowUserToDeleteRows=false,AutoSizeColumnsMode=DataGridViewAutoSizeColumnsMode.DisplayedCells,BackgroundColor=Color.White,BorderStyle=BorderStyle.None,RowHeadersWidth=60,SelectionMode=DataGridViewSelectionMode.CellSelect,MultiSelect=true};
 readonly System.Windows.Forms.Timer poll=new System.Windows.Forms.Timer{Interval=2500},debounce=new System.Windows.Forms.Timer{Interval=450};
 List<Dictionary<string,object>> catalog=new List<Dictionary<string,object>>(),jobData=new List<Dictionary<string,object>>();
 List<Criterion> filters=new List<Criterion>();Dictionary<string,object> sheetFilters=new Dictionary<string,object>(),sort=new Dictionary<string,object>();
 string selectedJob="",dataset="",view="",order="";int offset,generation,pendingStep,sheetGeneration;bool loading,pollBusy,sheetBusy,shuttingDown;long sheetRows=-1;DateTime policyCheck=DateTime.MinValue;
 readonly Button reloadPlans=Button("Actualiser les offres"),fullSource=Button("Source complète"),themeToggle=Button("◐  Mode sombre"),navExtract=Button("▦   Extraction & fichiers"),navAccount=Button("▣   Licence & paiement");
 readonly Label hourRate=new Label{AutoSize=true,Text="0 fiches/heure"},entitlementLabel=new Label{AutoSize=true,Text="Débit selon votre licence"};
 readonly Panel sidebar=new Panel{Dock=DockStyle.Fill,Padding=new Padding(17,24,17,18),Tag="sidebar"};
 readonly Label pageTitle=new Label{Text="Extraction de contacts",AutoSize=true,Font=new Font("Segoe UI",23F,FontStyle.Bold)};
 HashSet<string> exportFormats=new HashSet<string>{"csv","xlsx"};
 bool canFullSource=true,dark,resizingCriteria;
 internal MainForm(ClientApi api){this.api=api;BuildWorkspace();
  country.SelectedIndexChanged+=async(s,e)=>await Guard(Connected);
  audience.SelectedIndexChanged+=async(s,e)=>await Guard(SetAudience);
  profile.SelectedIndexChanged+=async(s,e)=>await Guard(SetProfiles);
  jobs.SelectedIndexChanged+=async(s,e)=>await Guard(()=>JobAction("select"));
  activate.Click+=async(s,e)=>await Guard(async()=>{await api.Call("client.license.entitlement");if(api.ActiveLicense){status.ForeColor=Color.SeaGreen;status.Text="Licence active. Connexion à contacts.example...";licenseState.Text=api.LicenseStatus();await Connected();}else{status.Text=entitlementLabel.Text;pages.Switch("account");license.Focus();}});
  start.Click+=async(s,e)=>await Guard(Start);pause.Click+=async(s,e)=>await Guard(()=>JobAction("pause"));resume.Click+=async(s,e)=>await Guard(()=>JobAction("resume"));stop.Click+=async(s,e)=>await Guard(()=>JobAction("stop"));
  clear.Click+=async(s,e)=>await Guard(()=>LoadGrid(true));prev.Click+=async(s,e)=>{if(offset>0){offset-=1000;await Guard(()=>LoadGrid(false));}};next.Click+=async(s,e)=>{offset+=1000;await Guard(()=>LoadGrid(false));};
  csv.Click+=async(s,e)=>await Guard(async()=>{api.Open(await api.Call("client.file.download",new Dictionary<string,object>{{"file_id",jobData.First(job=>(string)job["id"]==selectedJob)["output_file_id"]}}));});
  xlsx.Click+=async(s,e)=>await Guard(async()=>api.Open(await api.Call("client.job.export_xlsx",new Dictionary<string,object>{{"job_id",selectedJob},{"dataset",dataset},{"view",view},{"filters",sheetFilters},{"order",order},{"sort_direction","asc"}})));
  reloadPlans.Click+=async(s,e)=>await Guard(Connected);buy.Click+=async(s,e)=>await Guard(async()=>{var response=await api.Call("client.billing.checkout.create",new Dictionary<string,object>{{"plan_id",((Choice)plans.SelectedItem).Data["id"]}});
   api.Open((string)response["checkout_url"]);paymentInfo.Text="Commande créée.\r\nMontant: "+response["amount_eur"]+" EUR\r\nCommande: "+response["ref_command"]+"\r\nPaiement sécurisé: "+response["checkout_url"];});
  // The whole payment box text is sent as the order reference.
  check.Click+=async(s,e)=>await Guard(async()=>{var result=await api.Call("client.billing.order.check",new Dictionary<string,object>{{"ref_command",paymentInfo.Text.Trim()}});await Connected();paymentInfo.Text=result.ContainsKey("license_key")?"Paiement reçu. Licence créée: "+result["license_key"]:"Paiement pas encore confirmé.";});
  debounce.Tick+=async(s,e)=>{debounce.Stop();if(pendingStep>=0)await LoadStep(pendingStep,false);};
  // pollBusy skips a tick while the previous one is still awaiting. Polling also pauses while the
  // status shows the automatic-check-failed message. An api.Error clears selectedJob, which stops
  // later ticks at the empty-job check.
  poll.Tick+=async(s,e)=>{if(pollBusy||string.IsNullOrEmpty(selectedJob)||status.Text=="Vérification automatique impossible. Nouvelle tentative dans quelques secondes...")return;pollBusy=true;try{await RefreshJobs();var nextError=api.Error;if(!string.IsNullOrEmpty(nextError)){selectedJob="";SetButtons();ShowError(nextError);}else{status.ForeColor=Color.FromArgb(32,43,58);status.Text="Vérification automatique de l’avancement...";await LoadGrid(false);}}catch(Exception problem){ShowError(problem.Message);}finally{pollBusy=false;}};
  // Setting shuttingDown before stopping the timers makes ShowError ignore errors from calls that
  // finish while the form closes.
  FormClosing+=(s,e)=>{shuttingDown=true;poll.Stop();debounce.Stop();};Shown+=OnReady;}
 static ComboBox Combo(){var combo=new ModernCombo{DropDownStyle=ComboBoxStyle.DropDownList,Margin=new Padding(4),IntegralHeight=false,DropDownHeight=300,DrawMode=DrawMode.OwnerDrawFixed,ItemHeight=20};
  combo.DrawItem+=(s,e)=>{e.DrawBackground();string text=e.Index>=0?combo.GetItemText(combo.Items[e.Index]):combo.Text;
   TextRenderer.DrawText(e.Graphics,text,combo.Font,e.Bounds,(e.State&DrawItemState.Selected)!=0?SystemColors.HighlightText:combo.ForeColor,TextFormatFlags.VerticalCenter|TextFormatFlags.EndEllipsis);e.DrawFocusRectangle();};return combo;}
 static Button Button(string text){return new ModernButton{Text=text,AutoSize=true,Height=34,Padding=new Padding(8,3,8,3),Margin=new Padding(4),
  FlatStyle=FlatStyle.Flat,BackColor=Color.White,ForeColor=Color.FromArgb(37,53,75)};}
 static FlowLayoutPanel Flow(){return new FlowLayoutPanel{Dock=DockStyle.Fill,WrapContents=false,AutoScroll=true};}
 void ShowError(string message){if(!shuttingDown){status.ForeColor=Color.Firebrick;status.Text=message;}}
 /// <summary>
 /// Every UI handler goes through Guard, so exceptions become a status message instead of escaping
 /// the event handler.
 /// </summary>
 async Task Guard(Func<Task> fn){try{await fn();}catch(Exception problem){ShowError(problem.Message);}}
 async Task Connected(){
  var account=await api.Call("client.libraries.list");var key=(country.SelectedItem as Choice)?.Data["key"] as string;
  // The country list is rebuilt only on first load or when the selected item is a plain string
  // rather than a Choice.
  if(catalog.Count==0||country.SelectedItem is string){
   catalog=((object[])account["countries"]).Cast<Dictionary<string,object>>().ToList();country.Items.Clear();
   foreach(var item in catalog.Where(x=>(bool)x["active"]))country.Items.Add(new Choice{Text=(string)item["label"],Data=item});}
  // The previously selected country key is restored after a rebuild. With no earlier selection the
  // first country is picked.
  if(key==null&&catalog.Count>0)country.SelectedIndex=0;else if(country.Items.Count>0)foreach(Choice item in country.Items)if((string)item.Data["key"]==key){country.SelectedItem=item;break;}
  await SetAudience();
  var plan=(object[])account["plans"];
  plans.Items.Clear();foreach(Dictionary<string,object> item in plan)plans.Items.Add(new Choice{Text=(string)item["title"]+" - "+item["speed"]+" fiches/heure - "+item["price_eur"]+" EUR/mois",Data=item});
  // If hourly_quota is missing or not numeric, TryParse leaves hourly at 0, not 8.
  var current=(Dictionary<string,object>)account["current_plan"];var hourly=8;int.TryParse(Convert.ToString(current["hourly_quota"]),out hourly);
  hourRate.Text=hourly+" fiches/heure";licenseState.Text=api.LicenseStatus();license.Visible=canFullSource;entitlementLabel.Text=canFullSource?"Débit selon votre licence":"Choisissez puis activez une offre. Puis connectez contacts.example.";
  exportFormats=new HashSet<string>(api.ExportFormats);status.ForeColor=Color.FromArgb(32,43,58);status.Text=canFullSource?"Prêt.":"Licence inactive. Activez une offre avant la connexion.";
  await RefreshJobs();SetButtons();
 }
 /// <summary>
 /// Audience index 1 reads the executive access level. Any other index, including -1 with no
 /// selection, reads salaried.
 /// </summary>
 async Task SetAudience(){offset=0;var sourceAccess=(Dictionary<string,object>)api.Access["source_selector"];var level=audience.SelectedIndex==1
  ?(Dictionary<string,object>)sourceAccess["executive"]:(Dictionary<string,object>)sourceAccess["salaried"];
  api.FullSourceAllowed=(bool)level["full_source"];
  profile.Items.Clear();
  // Result blocks the UI thread until the metadata call completes.
  foreach(Dictionary<string,object> schema in ((object[])api.Call("client.source.metadata").Result["schema"]))foreach(var source in (object[])schema["available_profiles"])
  {var p=(Dictionary<string,object>)source;profile.Items.Add(new Choice{Text=(string)p["label"],Data=p});}
  if(profile.Items.Count>0)profile.SelectedIndex=0;await SetProfiles();
 }
 /// <summary>
 /// Changing profile discards filter steps, the country catalog and sheet state. LoadSchema then
 /// refills catalog with location schema.
 /// </summary>
 async Task SetProfiles(){offset=0;filters.Clear();criteria.Controls.Clear();catalog=new List<Dictionary<string,object>>();sheetFilters=new Dictionary<string,object>();
  sort=new Dictionary<string,object>();sheetGeneration++;sheetRows=-1;SetSheetButtons();await LoadSchema();
 }
 Dictionary<string,object>Params(){var profile=this.profile.SelectedItem as Choice;if(profile==null)throw new Exception("Choisissez une source.");
  return new Dictionary<string,object>{{"profile",profile.Data["id"]},{"config","quick_by_list_optimized"},
   {"selections",filters.Where(f=>f.Selected.Count>0).ToDictionary(f=>f.Step,f=>f.Selection())}};
 }
 async Task LoadSchema(){var response=await api.Call("client.source.schema",new Dictionary<string,object>{{"category","location"}});catalog=((object[])response["schema"]).Cast<Dictionary<string,object>>().ToList();
 }
 /// <summary>
 /// Bumping generation makes any LoadStep still awaiting the server discard its result. Every later
 /// step is cleared because its options depend on the selections before it.
 /// </summary>
 void SelectionChanged(int index){generation++;for(int f=index+1;f<filters.Count;f++){filters[f].Selected.Clear();filters[f].Rows.Clear();filters[f].Render();}
  // The next step is only queued when this one has a selection and a later step exists. Rapid
  // clicks restart the 450 ms debounce, so only the last change triggers a request.
  debounce.Stop();if(filters[index].Selected.Count>0&&index+1<filters.Count){pendingStep=index+1;debounce.Start();}SetButtons();
 }
 /// <summary>
 /// The token captured here is compared after the await. A newer SelectionChanged or LoadStep
 /// supersedes this call, which then drops its rows.
 /// </summary>
 async Task LoadStep(int index,bool more){int token=++generation;var f=filters[index];
  // The search text and the Load button are accessed through Invoke on their own controls.
  string search="";f.SearchBox.Invoke(new Action(()=>search=f.Search.Text));f.Load.Invoke(new Action(()=>f.Load.Enabled=false));
  // Only the selections of earlier steps are sent. When more is true, offset equals the rows
  // already held, so a second page of 12 starts at 12.
  var result=await api.Call("client.source.options",new Dictionary<string,object>{{"step",f.Step},{"selections",filters.Take(index).Where(x=>x.Selected.Count>0).ToDictionary(x=>x.Step,x=>x.Selection())},{"search",search},{"limit",12},{"offset",more?f.Rows.Count:0}});
  var rows=((object[])result["rows"]).Cast<Dictionary<string,object>>().ToList();if(token!=generation)return;
  // CanMore stays true only while the server returns a full page. For example, 12 rows with a
  // limit of 12 allow another fetch, but 7 rows do not. Rows are appended when more is set and
  // replaced otherwise.
  f.Total=(long)result["total"];f.CanMore=rows.Count>=(int)result["limit"];if(!more)f.Rows.Clear();foreach(var row in rows)f.Rows.Add(row);f.Render();SetButtons();
 }
 /// <summary>
 /// Start needs a token and at least one filter step, with every step having a selection.
 /// </summary>
 void SetButtons(){start.Enabled=!string.IsNullOrEmpty(api.Token)&&filters.Count>0&&filters.All(f=>f.Selected.Count>0);
  bool ready=!string.IsNullOrEmpty(dataset)&&!string.IsNullOrEmpty(view);csv.Enabled=ready&&exportFormats.Contains("csv");xlsx.Enabled=ready&&exportFormats.Contains("xlsx");
  clear.Enabled=ready;fullSource.Enabled=!string.IsNullOrEmpty(api.Token)&&profile.SelectedItem!=null&&canFullSource;
 }
 async Task Start(){
   var result=await api.Call("client.job.start",Params());selectedJob=(string)result["job_id"];status.Text="Extraction démarrée.";await RefreshJobs();
 }
 /// <summary>
 /// Only "select" tolerates an empty job list. It returns without loading anything.
 /// </summary>
 async Task JobAction(string action){var selected=jobs.SelectedItem as Choice;if(selected==null&&action!="select")throw new Exception("Sélectionnez une tâche.");
  // "stop" maps to job.stop, and other actions map to "job." plus the action name, so both paths
  // give the same method name.
  if(action=="select"){if(selected==null)return;selectedJob=(string)selected.Data["id"];}else await api.Call("client."+(action=="stop"?"job.stop":"job."+action),new Dictionary<string,object>{{"job_id",selectedJob}});
  await LoadGrid(true);poll.Start();status.Text="Suivi actif.";
 }
 async Task RefreshJobs(){var result=await api.Call("client.job.list");jobData=((object[])result["jobs"]).Cast<Dictionary<string,object>>().ToList();jobs.Items.Clear();
   foreach(var job in jobData)jobs.Items.Add(new Choice{Text=Name(job),Data=job});
 }
 static string State(string s){switch(s){case "running":return "En cours";case "completed":return "Terminé";case "paused":return "En pause";case "cancelled":return "Arrêté";case "failed":return "Erreur";case "starting":return "Démarrage";default:return s;}}
 /// <summary>
 /// The loading flag drops overlapping calls from the poll timer and the buttons instead of queuing
 /// them. The finally block always clears it. First throws if the selected job is not in jobData.
 /// </summary>
 async Task LoadGrid(bool reset){if(loading)return;loading=true;try{if(reset){offset=0;grid.Columns.Clear();grid.Rows.Clear();}var job=jobData.First(j=>(string)j["id"]==selectedJob);
  var meta=(Dictionary<string,object>)((Dictionary<string,object>)(await api.Call("client.job.dataset",new Dictionary<string,object>{{"job_id",selectedJob}}))["dataset"])["metadata"];
  // The first available view is always used.
  dataset=(string)job["output_dataset_code"];view=(string)((Dictionary<string, object>)((object[])((Dictionary<string, object>)meta["views"])["available_views"])[0])["id"];
  status.ForeColor=Color.FromArgb(32,43,58);status.Text="Vérification automatique de l’avancement...";
  var preview=await api.Call("client.job.preview",new Dictionary<string,object>{{"job_id",selectedJob},{"dataset",dataset},{"view",view},{"filters",sheetFilters},{"order",order},{"sort_direction","asc"},{"limit",1000},{"offset",offset}});
  var rows=(object[])preview["rows"];if(grid.Columns.Count==0)foreach(Dictionary<string,object> col in (object[])((Dictionary<string,object>)preview["projection"])["selected_columns"])grid.Columns.Add(new DataGridViewTextBoxColumn{Name=(string)col["internal_name"],HeaderText=(string)col["label"],SortMode=DataGridViewColumnSortMode.NotSortable});
  // Only api.PreviewLimit of the requested 1000 rows are shown. Each row's values are read by
  // column internal name, so a missing key throws and the error goes to the status line.
  var limit=api.PreviewLimit;var visible=rows.Take(limit).ToArray();grid.Rows.Clear();foreach(Dictionary<string,object> row in visible){var values=new object[grid.Columns.Count];for(int i=0;i<grid.Columns.Count;i++)values[i]=((Dictionary<string,object>)row["values"])[grid.Columns[i].Name];grid.Rows.Add(values);}
  // shown is the last displayed row number, capped by matched and total. With offset 1000, limit
  // 500, matched 1200 and total 5000, it is 1200. It is 0 when total is 0.
  long total=(long)preview["total_rows"];long matched=(long)preview["matched_rows"];var shown=total==0?0:Math.Min(offset+limit,Math.Min(matched,total));
  // hourly starts at 8, but int.TryParse sets it to 0 when parsing fails. The page step size is
  // then shown instead.
  var step=((Dictionary<string,object>)preview["pagination"])["step_size"];var hourly=8;int.TryParse(Convert.ToString(((Dictionary<string, object>)((Dictionary<string, object>)api.Access["quotas"])["pro"])["hourly_quota"]),out hourly);hourRate.Text=(hourly>0?hourly:(int)step)+" fiches/heure";
  // Next is enabled while offset+limit is below total. Prev and Next in the constructor move
  // offset by 1000 regardless of limit.
  collected.Text="Récupérées: "+matched;speed.Text="Rythme: "+step;int shownEnd=total==0?0:offset+1;count.Text="Total: "+total+" - Affichage: "+shownEnd+"-"+shown;prev.Enabled=offset>0;next.Enabled=offset+limit<total;
  status.Text="Etat: "+State((string)preview["job_status"])+" - Total: "+total+" - Filtrées: "+matched+" - Affichées: "+shownEnd+"-"+shown;
  // Polling stops once the job reaches a terminal state. It starts again only through JobAction.
  string jobState=(string)preview["job_status"];if(jobState == "completed" || jobState == "cancelled" || jobState == "failed")poll.Stop();
  var panel=await api.Call("client.job.column.panel",new Dictionary<string,object>{{"job_id",selectedJob},{"dataset",dataset},{"view",view},{"filters",sheetFilters},{"sort_column",sort.ContainsKey("column")?sort["column"]:null},{"sort_direction",sort.ContainsKey("direction")?sort["direction"]:"asc"}});
  // Filters for columns not in the grid are dropped so the filter state matches the visible
  // columns.
  var valueFilters=(Dictionary<string,object>)panel["value_filters"];var known=new HashSet<string>(grid.Columns.Cast<DataGridViewColumn>().Select(x=>x.Name));var nextFilters=valueFilters.Where(x=>known.Contains(x.Key)).ToDictionary(x=>x.Key,x=>x.Value);
  // Only a change in visible filters resets sheet state. Incrementing sheetGeneration and setting
  // sheetRows to -1 mark previous sheet results as stale.
  if(!VisibleFilters(sheetFilters).SequenceEqual(VisibleFilters(nextFilters))){sheetFilters=nextFilters;sheetGeneration++;sheetRows=-1;SetSheetButtons();}
  exportFormats=new HashSet<string>(((object[])api.Access["exports"]).Select(x=>(string)x));csv.Text="Exporter CSV - Offre "+api.Access["free_limit"];xlsx.Text="Exporter Excel - "+string.Join(", ",((object[])api.Access["exports"]).Select(x=>((string)x).ToUpperInvariant()).Where((x,i)=>i>0));
  }finally{loading=false;}
 }
}
