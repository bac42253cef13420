/*
 * Runs a contact-extraction window: cascading country, audience and profile lists feed a row of
 * filter criteria, server jobs are started and controlled from it, and each job's collected rows
 * are paged through a grid. A change to one criterion clears every later criterion and queues the
 * next step, which loads after a 450 ms debounce. Params packs the chosen profile, the name and
 * the non-empty selections into a job request. Selecting a job starts a 2.5 s poll that rebuilds
 * the job list and reloads the grid. Each grid load sets the dataset and view that the export
 * buttons depend on. The fields offset, dataset, view and sheetBusy are shared by these paths.
 */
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
 /// <summary>
 /// The poll timer refreshes jobs every 2500 ms. The debounce timer waits 450 ms after a criterion
 /// change, so a quick run of picks ends in a single step load.
 /// </summary>
 readonly System.Windows.Forms.Timer poll=new System.Windows.Forms.Timer{Interval=2500},debounce=new System.Windows.Forms.Timer{Interval=450};
 List<Dictionary<string,object>> catalog=new List<Dictionary<string,object>>(),jobData=new List<Dictionary<string,object>>();
 List<Criterion> filters=new List<Criterion>();Dictionary<string,object> sheetFilters=new Dictionary<string,object>(),sort=new Dictionary<string,object>();
 /// <summary>
 /// offset is the index of the first grid row and moves in steps of 100. generation goes up on
 /// every selection change. pendingStep is the criterion index that the debounce will load.
 /// </summary>
 string selectedJob="",dataset="",view="",order="";int offset,generation,pendingStep,sheetGeneration;bool loading,pollBusy,sheetBusy,shuttingDown;long sheetRows=-1;DateTime policyCheck=DateTime.MinValue;
 readonly Button reloadPlans=Button("Actualiser les offres"),fullSource=Button("Source complète"),themeToggle=Button("◐  Mode sombre"),navExtract=Button("▦   Extraction & fichiers"),navAccount=Button("▣   Licence & paiement");
 readonly Label hourRate=new Label{AutoSize=true,Text="0 fiches/heure"},entitlementLabel=new Label{AutoSize=true,Text="Débit selon votre licence"};
 readonly Panel sidebar=new Panel{Dock=DockStyle.Fill,Padding=new Padding(17,24,17,18),Tag="sidebar"};
 readonly Label pageTitle=new Label{Text="Extraction de contacts",AutoSize=true,Font=new Font("Segoe UI",23F,FontStyle.Bold)};
 HashSet<string> exportFormats=new HashSet<string>{"csv","xlsx"};
 bool canFullSource=true,dark,resizingCriteria;
 /// <summary>
 /// BuildWorkspace runs before any handler is attached. License activation and poll ticks go
 /// through an ApiHandlers object that holds this form and the same api.
 /// </summary>
 internal MainForm(ClientApi api){this.api=api;BuildWorkspace();var handlers=new ApiHandlers{form=this,api=api};
  country.SelectedIndexChanged+=(s,e)=>CountryChanged();
  audience.SelectedIndexChanged+=(s,e)=>ProfileChanged();
  profile.SelectedIndexChanged+=(s,e)=>SchemaChanged();
  jobs.SelectedIndexChanged+=(s,e)=>JobChanged();
  activate.Click+=handlers.ActivateClick;
  start.Click+=(s,e)=>StartClicked();pause.Click+=(s,e)=>PauseClicked();resume.Click+=(s,e)=>ResumeClicked();stop.Click+=(s,e)=>StopClicked();
  clear.Click+=(s,e)=>Reset();prev.Click+=(s,e)=>PreviousLot();next.Click+=(s,e)=>NextLot();
  csv.Click+=(s,e)=>CsvClicked();
  xlsx.Click+=async(s,e)=>await Guard(DownloadXlsx);
  reloadPlans.Click+=PlansClick;buy.Click+=OrderClick;
  check.Click+=PaymentClick;
  // The timer stops itself first, so each burst of changes gives one tick. A negative pendingStep
  // skips the load.
  debounce.Tick+=async(s,e)=>{debounce.Stop();if(pendingStep>=0)await Guard(new StepLoader{step=pendingStep,form=this}.Load);};
  poll.Tick+=handlers.TickJob;
  // Closing stops both timers and sets shuttingDown, which keeps ShowError from writing to the
  // status bar during teardown.
  FormClosing+=(s,e)=>{shuttingDown=true;poll.Stop();debounce.Stop();};Shown+=OnReady;}
 /// <summary>
 /// Items are owner-drawn, cut with an ellipsis when too wide. Index -1 draws the box's own Text
 /// instead of an item.
 /// </summary>
 static ComboBox Combo(){var combo=new ComboBox{DropDownStyle=ComboBoxStyle.DropDownList,Margin=new Padding(4),IntegralHeight=false,DropDownHeight=300,DrawMode=DrawMode.OwnerDrawFixed,ItemHeight=20};
  combo.DrawItem+=(s,e)=>{e.DrawBackground();string text=e.Index>=0?combo.GetItemText(combo.Items[e.Index]):combo.Text;
   TextRenderer.DrawText(e.Graphics,text,combo.Font,e.Bounds,(e.State&DrawItemState.Selected)!=0?SystemColors.HighlightText:combo.ForeColor,TextFormatFlags.VerticalCenter|TextFormatFlags.EndEllipsis);e.DrawFocusRectangle();};return combo;}
 static Button Button(string text){return new Button{Text=text,AutoSize=true,Height=34,Padding=new Padding(8,3,8,3),Margin=new Padding(4),
  FlatStyle=FlatStyle.Flat,BackColor=Color.White,ForeColor=Color.FromArgb(37,53,75)};}
 static FlowLayoutPanel Flow(){return new FlowLayoutPanel{Dock=DockStyle.Fill,WrapContents=false,AutoScroll=true};}
 void ShowError(string message){if(!shuttingDown){status.ForeColor=Color.Firebrick;status.Text=message;}}
 async Task Connected(){await LoadSession();}
 /// <summary>
 /// Throws when no source is picked. Selections are keyed by each criterion's Step, and
 /// ToDictionary throws if two selected criteria share a Step.
 /// </summary>
 Dictionary<string,object>Params(){var profile=this.profile.SelectedItem as Choice;if(profile==null)throw new Exception("Choisissez une source.");
  return new Dictionary<string,object>{{"profile",profile.Data["id"]},{"config","quick_by_list_optimized"},{"name",name.Text},
   {"selections",filters.Where(f=>f.Selected.Count>0).ToDictionary(f=>f.Step,f=>f.Selection())}};
 }
 /// <summary>
 /// With four criteria and a change at index 1, criteria 2 and 3 lose their selections and rows,
 /// then step 2 is queued. A change at the last index, or one that leaves the criterion empty,
 /// queues nothing.
 /// </summary>
 void SelectionChanged(int index){generation++;for(int f=index+1;f<filters.Count;f++){filters[f].Selected.Clear();filters[f].Rows.Clear();filters[f].Render();}
  debounce.Stop();if(filters[index].Selected.Count>0&&index+1<filters.Count){pendingStep=index+1;debounce.Start();}SetButtons();
 }
 /// <summary>
 /// Start needs a token, at least one criterion, and a selection in every criterion. Each export
 /// needs both a dataset and a view from a loaded grid, and its format must be in exportFormats.
 /// </summary>
 void SetButtons(){start.Enabled=!string.IsNullOrEmpty(api.Token)&&filters.Count>0&&filters.All(f=>f.Selected.Count>0);
  bool ready=!string.IsNullOrEmpty(dataset)&&!string.IsNullOrEmpty(view);csv.Enabled=ready&&exportFormats.Contains("csv");xlsx.Enabled=ready&&exportFormats.Contains("xlsx");
  clear.Enabled=ready;fullSource.Enabled=!string.IsNullOrEmpty(api.Token)&&profile.SelectedItem!=null&&canFullSource;
 }
 /// <summary>
 /// "select" with no job chosen returns at once, without refreshing or polling. Any other action
 /// with no job chosen throws.
 /// </summary>
 async Task JobAction(string action){var selected=jobs.SelectedItem as Choice;if(selected==null&&action!="select")throw new Exception("Sélectionnez une tâche.");
  // Other actions are sent as the op of the same name (pause, resume, cancel) for the selected job.
  if(action=="select"){if(selected==null)return;selectedJob=(string)selected.Data["id"];}else await api.Rpc(action,new Dictionary<string,object>{{"job_id",selectedJob}});
  await RefreshJobs();poll.Start();status.Text="Suivi actif.";
 }
 /// <summary>
 /// The job list is rebuilt from scratch on each call. The entry that matches Selected becomes the
 /// current item, so the choice survives the refresh.
 /// </summary>
 async Task RefreshJobs(){jobData=ClientApi.Array(await api.Rpc("jobs")).Select(ClientApi.Map).ToList();jobs.Items.Clear();
   foreach(var job in jobData){jobs.Items.Add(new Choice{Label=ClientApi.Str(job,"name")+" · "+State(ClientApi.Str(job,"status")),Data=job});if(Selected(job))jobs.SelectedIndex=jobs.Items.Count-1;}
   // The selected job's grid follows every refresh; a cleared dataset (new job or catalogue) starts a fresh grid.
   if(jobData.Any(Selected))await LoadGrid(dataset=="");
 }
 /// <summary>
 /// Maps server job states to French labels. Unknown states are shown unchanged.
 /// </summary>
 static string State(string s){switch(s){case "running":return "En cours";case "completed":return "Terminé";case "paused":return "En pause";case "cancelled":return "Arrêté";case "failed":return "Erreur";case "starting":return "Démarrage";default:return s;}}
 /// <summary>
 /// The sheetBusy flag drops overlapping calls from the poll timer and the buttons instead of queuing
 /// them. The finally block always clears it. First throws if the selected job is not in jobData.
 /// </summary>
 async Task LoadGrid(bool reset){if(sheetBusy)return;sheetBusy=true;try{if(reset){offset=0;grid.Columns.Clear();grid.Rows.Clear();}var job=jobData.First(j=>(string)j["id"]==selectedJob);
  // The server names the view (filters and sort) that the value counts and exports read.
  dataset=ClientApi.Str(job,"dataset_id");
  // The status bar is reset to its normal dark colour, because ShowError may have left it red.
  status.ForeColor=Color.FromArgb(32,43,58);status.Text="Vérification automatique de l’avancement...";
  // The query sends the current sheetFilters, sort and offset with a page size of 100. The reply's
  // view replaces the stored one.
  var preview=ClientApi.Map(await api.Rpc("grid",new Dictionary<string,object>{{"dataset",dataset},{"query",new Dictionary<string,object>{{"filters",sheetFilters},{"sort",sort},{"offset",offset},{"limit",100}}}}));view=ClientApi.Str(preview,"view");
  // Columns come from the reply only when the grid has none, which means after a reset or on the
  // first load. Later pages keep the existing columns.
  var rows=ClientApi.Array(preview["rows"]);if(grid.Columns.Count==0)foreach(var col in ClientApi.Array(preview["columns"]).Select(ClientApi.Map))grid.Columns.Add(new DataGridViewTextBoxColumn{Name=ClientApi.Str(col,"key"),HeaderText=ClientApi.Str(col,"label"),SortMode=DataGridViewColumnSortMode.NotSortable});
  // A page holds 100 rows, each in column order.
  var limit=100;grid.Rows.Clear();foreach(var row in rows)grid.Rows.Add(ClientApi.Array(row));
  // shown is the last displayed row number, capped by matched and total. With offset 100, limit
  // 100, matched 150 and total 300, it is 150. It is 0 when total is 0.
  long total=ClientApi.Num(preview,"total");long matched=ClientApi.Num(preview,"matched");var shown=total==0?0:Math.Min(offset+limit,Math.Min(matched,total));
  // The speed is the collected rows gained since the previous refresh of the same job, per second.
  long gathered=ClientApi.Num(job,"rows");double rate=reset?0:(gathered-lastRows)/Math.Max(0.5,(DateTime.UtcNow-lastRowsAt).TotalSeconds);lastRows=gathered;lastRowsAt=DateTime.UtcNow;hourRate.Text=(rate*3600).ToString("N0")+" fiches/heure";
  // Next is enabled while offset+limit is below the matched rows; Prev and Next move 100.
  collected.Text=gathered.ToString("N0");speed.Text=rate.ToString("N0")+" fiches/s";int shownEnd=total==0?0:offset+1;count.Text="Total: "+total+" - Affichage: "+shownEnd+"-"+shown;prev.Enabled=offset>0;next.Enabled=offset+limit<matched;
  // The status line repeats the job state and counts, replacing the progress message set above.
  status.Text="Etat: "+State(ClientApi.Str(job,"status"))+" - Total: "+total+" - Filtrées: "+matched+" - Affichées: "+shownEnd+"-"+shown;
  // SetButtons runs last because dataset and view have just been set, and the export and clear
  // buttons depend on them.
  danger.Visible=SelectionFilterActive();SetButtons();
  }finally{sheetBusy=false;}
 }
}
