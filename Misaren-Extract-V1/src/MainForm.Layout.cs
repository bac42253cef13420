/*
 * Builds the main window's layout: a sidebar of fixed width and a content area with two pages, one
 * for collection work and one for licence and payment. BuildWorkspace places controls that are
 * already held in fields and wires navigation, theme switching and row-number painting. It then
 * calls ApplyTheme and SetButtons. Colours come from properties that read the shared dark flag, so
 * ApplyTheme has to run again after each change to that flag. Many controls get a string Tag
 * naming their role, such as muted, canvas, sidebar, nav or primary, and ApplyTheme hands the
 * whole form to ThemeControl after setting the base colour.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Web.Script.Serialization;

sealed partial class MainForm:Form{
 /// <summary>
 /// These palette colours are worked out from dark on every read, so a colour stored earlier goes
 /// stale after a toggle until ApplyTheme reads them again.
 /// </summary>
 Color Canvas{get{return dark?Color.FromArgb(13,21,37):Color.FromArgb(243,245,249);}}
 Color Surface{get{return dark?Color.FromArgb(23,34,56):Color.White;}}
 Color Ink{get{return dark?Color.FromArgb(237,243,252):Color.FromArgb(27,43,67);}}
 Color Muted{get{return dark?Color.FromArgb(186,200,221):Color.FromArgb(115,128,150);}}
 /// <summary>
 /// Gives a small bold label tagged muted with an 8-pixel bottom margin, used for card titles and
 /// field labels; each call makes a new label and font.
 /// </summary>
 static Label Caption(string text){return new Label(){Text=text,AutoSize=true,Font=new Font("Segoe UI",8,FontStyle.Bold),Tag="muted",Margin=new Padding(0,0,0,8)};}
 void BuildWorkspace(){
  // Dark mode is on when the environment variable is exactly "dark" (a case-sensitive comparison)
  // or the saved setting is on, so the variable can force dark but never force light.
  dark=Environment.GetEnvironmentVariable("MISAREN_PREVIEW_THEME")=="dark"||api.DarkMode;Text="Misaren Extract · Espace client";MinimumSize=new Size(1180,800);Size=new Size(1440,960);
  StartPosition=FormStartPosition.CenterScreen;Font=new Font("Segoe UI",9);AutoScaleMode=AutoScaleMode.Dpi;
  // Two columns: the sidebar is fixed at 218 pixels and the content takes all remaining width.
  TableLayoutPanel root=new TableLayoutPanel(){Dock=DockStyle.Fill,ColumnCount=2,RowCount=1,Margin=Padding.Empty,Padding=Padding.Empty};
  root.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute,218));root.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,100));Controls.Add(root);
  root.Controls.Add(sidebar,0,0);PictureBox logo=new PictureBox{Dock=DockStyle.Top,Height=45,SizeMode=PictureBoxSizeMode.Zoom,Margin=new Padding(0,0,0,10),Tag="sidebar"};
  // A missing resource leaves the logo empty. The image is copied into a new Bitmap because an
  // image from Image.FromStream needs its stream to stay open; the copy lets both the stream and
  // the original be disposed.
  using(Stream s=Assembly.GetExecutingAssembly().GetManifestResourceStream("MisarenLogo"))
   if(s!=null)using(Image original=Image.FromStream(s))logo.Image=new Bitmap(original);
  FlowLayoutPanel brand=new FlowLayoutPanel(){Dock=DockStyle.Top,Height=250,FlowDirection=FlowDirection.TopDown,WrapContents=false,Padding=new Padding(0,22,0,0),Tag="sidebar"};
  brand.Controls.Add(new Label(){Text="Misaren Extract",AutoSize=true,ForeColor=Color.White,Font=new Font("Segoe UI",16,FontStyle.Bold),Tag="side-title",Margin=new Padding(7,0,0,4)});
  brand.Controls.Add(new Label(){Text="E S P A C E   C L I E N T",AutoSize=true,ForeColor=Color.FromArgb(123,146,184),Tag="side-muted",Font=new Font("Segoe UI",8),Margin=new Padding(8,0,0,28)});
  brand.Controls.Add(new Label(){Text="V O T R E   A C T I V I T É",AutoSize=true,Tag="side-muted",Font=new Font("Segoe UI",7),Margin=new Padding(8,0,0,12)});
  // Both navigation buttons get the same fixed size and the nav tag, and they sit below the brand
  // labels.
  foreach(Button b in new[]{navExtract,navAccount}){b.AutoSize=false;b.Size=new Size(184,44);b.Margin=new Padding(0,3,0,3);b.Tag="nav";brand.Controls.Add(b);}
  FlowLayoutPanel footer=new FlowLayoutPanel(){Dock=DockStyle.Bottom,Height=225,FlowDirection=FlowDirection.TopDown,WrapContents=false,Tag="sidebar",Padding=new Padding(4)};
  licenseState.AutoSize=false;licenseState.Width=178;licenseState.Height=68;licenseState.Text="Licence requise";licenseState.Tag="side-title";licenseState.Font=new Font("Segoe UI",9);
  footer.Controls.Add(themeToggle);themeToggle.Size=new Size(178,36);themeToggle.AutoSize=false;themeToggle.Tag="nav";footer.Controls.Add(new Label(){Text="●  Connexion sécurisée",AutoSize=true,ForeColor=Color.FromArgb(52,211,179),Tag="side-green",Margin=new Padding(5,18,0,12)});
  footer.Controls.Add(licenseState);footer.Controls.Add(new Label(){Text="Misaren Extract  ·  1.1",AutoSize=true,Tag="side-muted",Font=new Font("Segoe UI",8),Margin=new Padding(5,16,0,0)});
  // Docked controls are laid out from the last one added to the first. The logo docks at the top
  // first, the footer takes the bottom, and the brand then fills in below the logo.
  sidebar.Controls.Add(brand);sidebar.Controls.Add(footer);sidebar.Controls.Add(logo);
  Panel content=new Panel(){Dock=DockStyle.Fill,Padding=new Padding(24,18,24,10),Tag="canvas"};root.Controls.Add(content,1,0);
  Panel header=new Panel(){Dock=DockStyle.Top,Height=90,Tag="canvas"};
  header.Controls.Add(new Label(){Text="V O R T E C H   /   D O N N É E S   C O L L E C T É E S",Location=new Point(0,0),AutoSize=true,Font=new Font("Segoe UI",8,FontStyle.Bold),Tag="muted"});
  pageTitle.Location=new Point(0,22);header.Controls.Add(pageTitle);header.Controls.Add(new Label(){Text="Choisissez vos critères, lancez vos collectes et explorez vos fichiers.",Location=new Point(2,65),AutoSize=true,Tag="muted"});
  // The navigation clicks below select index 0 and 1, so they expect the workspace page to come
  // before the account page.
  Panel workspace=new Panel(){Padding=Padding.Empty,Tag="canvas"},account=new Panel(){Padding=new Padding(4),Tag="canvas"};pages.AddPages(workspace,account);
  status.Height=28;status.Padding=new Padding(4,0,0,0);status.Font=new Font("Segoe UI",8);status.Tag="muted";
  // The header is added last, so it docks first and takes the top strip before the pages and
  // status are placed.
  content.Controls.Add(pages);content.Controls.Add(status);content.Controls.Add(header);
  TableLayoutPanel dashboard=new TableLayoutPanel(){Dock=DockStyle.Fill,ColumnCount=1,RowCount=5,Padding=Padding.Empty,Margin=Padding.Empty};
  // Row heights are 95 for metrics, 98 for fields, 235 for criteria and 52 for actions; the fifth
  // row, holding the files, takes whatever height remains.
  foreach(float height in new[]{95,98,235,52})dashboard.RowStyles.Add(new RowStyle(SizeType.Absolute,height));dashboard.RowStyles.Add(new RowStyle(SizeType.Percent,100));
  workspace.Controls.Add(dashboard);
  TableLayoutPanel metrics=new TableLayoutPanel(){Dock=DockStyle.Fill,ColumnCount=3,Margin=Padding.Empty};
  foreach(float width in new[]{30,34,36})metrics.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,width));
  collected.Text="0";collected.Font=new Font("Segoe UI",23,FontStyle.Bold);speed.Text="0 fiches/s";speed.Font=new Font("Segoe UI",21,FontStyle.Bold);hourRate.Font=new Font("Segoe UI",18,FontStyle.Bold);
  Label[] values={collected,speed,hourRate};string[] titles={"FICHES COLLECTÉES","VITESSE ACTUELLE","DÉBIT HORAIRE"};
  // Only the first two cards get a 12-pixel right margin (i<2), so gaps appear between cards but
  // not after the last one. Each value label sits at (14,30), below its caption at (16,11).
  for(int i=0;i<3;i++){CardSurface m=new CardSurface(){Dock=DockStyle.Fill,Padding=new Padding(15,10,12,8),Margin=new Padding(0,0,i<2?12:0,12)};Label v=values[i];v.Location=new Point(14,30);Label t=Caption(titles[i]);t.Location=new Point(16,11);m.Controls.Add(v);m.Controls.Add(t);metrics.Controls.Add(m,i,0);}
  dashboard.Controls.Add(metrics,0,0);
  CardSurface setup=new CardSurface(){Dock=DockStyle.Fill,Padding=new Padding(15,11,15,12)};
  TableLayoutPanel fields=new TableLayoutPanel(){Dock=DockStyle.Fill,ColumnCount=4,RowCount=2,Margin=Padding.Empty};
  // Four columns at 20/20/34/26 percent; the 22-pixel first row holds the captions and the inputs
  // fill the second row.
  foreach(float width in new[]{20,20,34,26})fields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,width));fields.RowStyles.Add(new RowStyle(SizeType.Absolute,22));fields.RowStyles.Add(new RowStyle(SizeType.Percent,100));
  Control[] inputs={country,audience,profile,name};string[] labels={"Pays","Type de contacts","Source collectée","Nom du fichier"};
  // inputs[i] is paired with labels[i] by index, so both arrays must keep the same length and
  // order.
  for(int i=0;i<4;i++){fields.Controls.Add(Caption(labels[i]),i,0);inputs[i].Dock=DockStyle.Fill;inputs[i].Margin=new Padding(0,0,12,0);fields.Controls.Add(inputs[i],i,1);}
  setup.Controls.Add(fields);dashboard.Controls.Add(setup,0,1);
  CardSurface searchCard=new CardSurface(){Dock=DockStyle.Fill,Padding=new Padding(10,30,10,6)};Label searchTitle=Caption("CRITÈRES DE RECHERCHE    ·    Cochez vos choix, puis démarrez");searchTitle.Location=new Point(16,12);
  // The criteria panel re-sizes its filter boxes whenever it is resized.
  searchCard.Controls.Add(criteria);searchCard.Controls.Add(searchTitle);criteria.Resize+=(s,e)=>ResizeCriteria();dashboard.Controls.Add(searchCard,0,2);
  FlowLayoutPanel actions=Flow();actions.Tag="canvas";start.Tag="primary";stop.Tag="danger";fullSource.Tag="secondary";actions.Controls.AddRange(new Control[]{start,fullSource,pause,resume,stop});dashboard.Controls.Add(actions,0,3);
  CardSurface files=new CardSurface(){Dock=DockStyle.Fill,Padding=new Padding(0),Margin=Padding.Empty};dashboard.Controls.Add(files,0,4);
  TableLayoutPanel fileRows=new TableLayoutPanel(){Dock=DockStyle.Fill,ColumnCount=1,RowCount=4,Margin=Padding.Empty};
  // File rows: a 44-pixel title, a 42-pixel job row, the grid filling the rest, and a 42-pixel
  // pager.
  foreach(float height in new[]{44,42})fileRows.RowStyles.Add(new RowStyle(SizeType.Absolute,height));fileRows.RowStyles.Add(new RowStyle(SizeType.Percent,100));fileRows.RowStyles.Add(new RowStyle(SizeType.Absolute,42));
  files.Controls.Add(fileRows);Panel filesTitle=new Panel(){Dock=DockStyle.Fill,Padding=new Padding(12,7,12,4)};
  filesTitle.Controls.Add(new Label(){Text="Vos fichiers de contacts",AutoSize=true,Font=new Font("Segoe UI",12,FontStyle.Bold),Location=new Point(14,13)});
  // Docking right keeps the CSV and XLSX buttons on the right of the title bar, whatever its
  // width.
  FlowLayoutPanel rowExports=new FlowLayoutPanel(){Dock=DockStyle.Right,AutoSize=true,WrapContents=false};rowExports.Controls.AddRange(new Control[]{csv,xlsx});filesTitle.Controls.Add(rowExports);fileRows.Controls.Add(filesTitle,0,0);
  FlowLayoutPanel jobRow=Flow();jobRow.Padding=new Padding(9,0,8,0);jobs.Width=290;jobRow.Controls.AddRange(new Control[]{jobs,clear,danger});fileRows.Controls.Add(jobRow,0,1);
  fileRows.Controls.Add(grid,0,2);FlowLayoutPanel pager=Flow();pager.Controls.AddRange(new Control[]{prev,next,count});count.Margin=new Padding(16,12,0,0);fileRows.Controls.Add(pager,0,3);
  // Header visual styles are turned off so that the header colours set in ApplyTheme take effect,
  // and the header height is fixed.
  grid.EnableHeadersVisualStyles=false;grid.RowTemplate.Height=29;grid.ColumnHeadersHeight=34;grid.ColumnHeadersHeightSizeMode=DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
  grid.DefaultCellStyle.Padding=new Padding(7,0,7,0);grid.GridColor=Color.FromArgb(237,241,246);grid.ColumnHeaderMouseClick+=GridHeaderClick;
  // Each row is numbered as offset plus its index plus one: with an offset of 50, the first
  // visible row shows 51. The brush is made from the current Muted colour on every paint, so a
  // theme change shows up on the next repaint.
  grid.RowPostPaint+=(s,e)=>{using(SolidBrush b=new SolidBrush(Muted))e.Graphics.DrawString((offset+e.RowIndex+1).ToString(),Font,b,e.RowBounds.Left+8,e.RowBounds.Top+7);};BuildAccount(account);
  navExtract.Click+=(s,e)=>pages.SelectedIndex=0;navAccount.Click+=(s,e)=>pages.SelectedIndex=1;pages.SelectedIndexChanged+=(s,e)=>UpdateNavigation();
  // The theme choice is saved at once, so it survives a restart. The full source starts a job
  // over the whole source, with no selections.
  themeToggle.Click+=delegate{dark=!dark;api.DarkMode=dark;api.Save();ApplyTheme();};fullSource.Click+=async(s,e)=>await Guard(()=>Start(true));
  // The theme is applied after every control, the account page included, has been added, so
  // nothing is left with default colours.
  ApplyTheme();SetButtons();
 }
 /// <summary>
 /// Lays out the licence page on one card: a two-column form at 60/40 percent. Six fixed row
 /// heights hold the title, the key entry, the entitlement text, the installation line, the plans
 /// and a caption, and the payment details fill the height that is left.
 /// </summary>
 void BuildAccount(Panel account){
  CardSurface card=new CardSurface(){Dock=DockStyle.Fill,Padding=new Padding(24)};account.Controls.Add(card);
  TableLayoutPanel form=new TableLayoutPanel(){Dock=DockStyle.Fill,ColumnCount=2,RowCount=8};form.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,60));form.ColumnStyles.Add(new ColumnStyle(SizeType.Percent,40));
  foreach(float height in new[]{40,44,58,40,44,30})form.RowStyles.Add(new RowStyle(SizeType.Absolute,height));form.RowStyles.Add(new RowStyle(SizeType.Percent,100));card.Controls.Add(form);
  Label title=new Label(){Text="Votre licence et vos accès",AutoSize=true,Font=new Font("Segoe UI",17,FontStyle.Bold)};form.Controls.Add(title,0,0);form.SetColumnSpan(title,2);
  // The licence key box accepts at most 64 characters.
  license.Dock=DockStyle.Top;license.MaxLength=64;activate.Tag="primary";form.Controls.Add(license,0,1);form.Controls.Add(activate,1,1);
  entitlementLabel.MaximumSize=new Size(720,55);form.Controls.Add(entitlementLabel,0,2);form.SetColumnSpan(entitlementLabel,2);
  form.Controls.Add(new Label(){Text="Installation : "+api.Device,AutoSize=true,Tag="muted"},0,3);form.Controls.Add(reloadPlans,1,3);plans.Dock=DockStyle.Top;form.Controls.Add(plans,0,4);
  // The caption is not kept in a variable, so it is fetched back by its cell (0,5) to span both
  // columns.
  FlowLayoutPanel orders=Flow();orders.Controls.AddRange(new Control[]{buy,check});form.Controls.Add(orders,1,4);form.Controls.Add(Caption("OFFRES ET RÈGLEMENT CRYPTO"),0,5);form.SetColumnSpan(form.GetControlFromPosition(0,5),2);
  paymentInfo.Dock=DockStyle.Fill;paymentInfo.BorderStyle=BorderStyle.FixedSingle;form.Controls.Add(paymentInfo,0,6);form.SetColumnSpan(paymentInfo,2);
 }
 /// <summary>
 /// Sizes every filter box to fit the criteria panel, with up to three boxes across before
 /// scrolling is needed.
 /// </summary>
 void ResizeCriteria(){
  // Returning when there are no filters avoids dividing by Math.Min(3,0), which is zero. The flag
  // stops re-entry when setting sizes raises another Resize.
  if(filters.Count==0||resizingCriteria)return;resizingCriteria=true;
  try{
   // Example: a client width of 964 with three or more filters gives (964-34)/3-10 = 300; a narrow
   // panel still gets at least 250. Scrolling turns on only with more than three filters.
   criteria.AutoScroll=filters.Count>3;int width=Math.Max(250,(criteria.ClientSize.Width-34)/Math.Min(3,filters.Count)-10);criteria.SuspendLayout();
   // Height fills the panel minus 12 pixels, but never drops below 150.
   foreach(Criterion f in filters){f.Width=width;f.Height=Math.Max(150,criteria.ClientSize.Height-12);}
   criteria.ResumeLayout();
  }finally{resizingCriteria=false;}
 }
 /// <summary>
 /// Restyles the form for the current dark flag, then refreshes navigation and repaints every
 /// child, so painted row numbers pick up the new Muted colour.
 /// </summary>
 void ApplyTheme(){
  // The sidebar colour is set after ThemeControl, so it keeps the same dark blue in both themes.
  // The toggle label names the mode a click will switch to.
  BackColor=Canvas;ThemeControl(this);sidebar.BackColor=Color.FromArgb(12,21,41);themeToggle.Text=dark?"◐  Mode clair":"◐  Mode sombre";
  // Grid colours are set directly from the palette, with separate selection, alternating-row and
  // header shades for each theme.
  grid.BackgroundColor=Surface;grid.DefaultCellStyle.BackColor=Surface;grid.DefaultCellStyle.ForeColor=Ink;grid.DefaultCellStyle.SelectionBackColor=dark?Color.FromArgb(35,60,91):Color.FromArgb(225,237,255);grid.DefaultCellStyle.SelectionForeColor=Ink;
  grid.AlternatingRowsDefaultCellStyle.BackColor=dark?Color.FromArgb(27,41,64):Color.FromArgb(252,253,255);grid.ColumnHeadersDefaultCellStyle.BackColor=dark?Color.FromArgb(18,29,48):Color.FromArgb(247,249,252);
  grid.ColumnHeadersDefaultCellStyle.ForeColor=Muted;grid.ColumnHeadersDefaultCellStyle.Font=new Font("Segoe UI",8,FontStyle.Bold);grid.GridColor=dark?Color.FromArgb(43,59,85):Color.FromArgb(237,241,246);
  grid.RowHeadersDefaultCellStyle.BackColor=Surface;grid.RowHeadersDefaultCellStyle.ForeColor=Muted;UpdateNavigation();Invalidate(true);
 }
}
