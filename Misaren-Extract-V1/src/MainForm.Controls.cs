using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

/// <summary>
/// Holds the pages that the sidebar switches; only the selected one is visible.
/// </summary>
sealed class PageHost:Panel{
 readonly List<Control> list=new List<Control>();int index;internal event EventHandler SelectedIndexChanged;
 internal void AddPages(params Control[] pages){foreach(Control c in pages){c.Dock=DockStyle.Fill;c.Visible=list.Count==index;list.Add(c);Controls.Add(c);}}
 internal int SelectedIndex{get{return index;}set{if(value==index)return;index=value;for(int i=0;i<list.Count;i++)list[i].Visible=i==value;if(SelectedIndexChanged!=null)SelectedIndexChanged(this,EventArgs.Empty);}}
}
/// <summary>
/// A panel drawn with a one-pixel border in the Border colour.
/// </summary>
sealed class CardSurface:Panel{
 internal Color Border=Color.FromArgb(226,231,238);
 protected override void OnPaint(PaintEventArgs e){base.OnPaint(e);using(Pen p=new Pen(Border))e.Graphics.DrawRectangle(p,0,0,Width-1,Height-1);}
}
sealed partial class MainForm:Form{
 readonly Label danger=new Label{AutoSize=true,Visible=false,Margin=new Padding(12,12,0,0),Text="⚠ Filtre de colonne actif : les exports ne contiennent que les lignes filtrées."};
 long lastRows;DateTime lastRowsAt;
 private sealed partial class Startup{public MainForm form;public ClientApi api;}
 void OnReady(object s,EventArgs e){new Startup{form=this,api=api}.Launch();}
 /// <summary>
 /// A null filter removes the column's filter; either way the grid reloads from its first page.
 /// </summary>
 Task Filter(string field,Dictionary<string,object> filter){if(filter==null)sheetFilters.Remove(field);else sheetFilters[field]=filter;return Guard(()=>LoadGrid(true));}
 Task Sort(string field,string direction){sort=new Dictionary<string,object>{{"column",field},{"direction",direction}};return Guard(()=>LoadGrid(true));}
 bool SelectionFilterActive(){return sheetFilters.Count>0;}
}
