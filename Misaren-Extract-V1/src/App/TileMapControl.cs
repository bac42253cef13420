/*
 * Draws a pannable, zoomable tile map in Web Mercator pixel space. OnPaint lays 256-pixel tiles
 * around the center point, then draws region polygons, an accuracy circle around the marker, place
 * dots with labels and a status footer. A tile missing from the memory cache is queued during
 * painting, then read from a disk cache or downloaded by LoadTileAsync, with at most four loads at
 * once. The loaded tile is cached and the control is invalidated so it gets drawn. Input handlers
 * move the center, zoom and marker, and view changes restart a 250 ms timer that fires
 * DebounceCallback. StoragePaths derives fixed data, state and shortcut paths, and DisplayOptions
 * holds display toggles.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Resources;

namespace App {

    /// <summary>Contrôle cartographique à tuiles avec couches de régions et de lieux.</summary>
    internal sealed class TileMapControl : Control {

        internal bool UseRetinaTiles;
        internal bool DarkMode;
        internal string CacheFolder;
        internal System.Action<double,double> LocationSelected;
        internal System.Action DebounceCallback;
        /// <summary>
        /// Decoded tiles keyed by provider, zoom and tile indices. The control owns these bitmaps
        /// and disposes them on eviction and in Dispose.
        /// </summary>
        private readonly Dictionary<string,Bitmap> tileCache=new Dictionary<string,Bitmap>();
        /// <summary>
        /// Keys in insertion order, used for first-in-first-out eviction once tileCache holds more
        /// than 96 tiles.
        /// </summary>
        private readonly Queue<string> cacheOrder=new Queue<string>();
        /// <summary>
        /// Keys whose load is in flight. They block duplicate requests and cap queued loads at 16.
        /// </summary>
        private readonly HashSet<string> pendingTiles=new HashSet<string>();
        /// <summary>
        /// UTC time before which a key whose load failed is not queued again. It is set 45 seconds
        /// ahead on each failure.
        /// </summary>
        private readonly Dictionary<string,DateTime> retryAfter=new Dictionary<string,DateTime>();
        /// <summary>
        /// Allows four loads at once, covering the disk read, the download and the decode.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim downloadSlots=new System.Threading.SemaphoreSlim(4);
        /// <summary>
        /// Cancelled in Dispose. This ends waits for a slot, aborts running requests and stops
        /// response reads.
        /// </summary>
        private readonly System.Threading.CancellationTokenSource cancellation=new System.Threading.CancellationTokenSource();
        private readonly Timer debounceTimer=new Timer{Interval=250};
        /// <summary>
        /// Footer status. The idle value is restored after a successful load and replaced with an
        /// error message after a failed one.
        /// </summary>
        private string statusText = StringTable.GetString12();
        /// <summary>
        /// Center and marker both start at the same point. The accuracy radius is in kilometres.
        /// </summary>
        internal double CenterLatitude=48.8566, CenterLongitude=2.3522, MarkerLatitude=48.8566, MarkerLongitude=2.3522, AccuracyRadiusKm=3;
        /// <summary>
        /// Kept between 2 and 18 by SetView and ChangeZoom.
        /// </summary>
        internal int ZoomLevel=11;
        internal bool LoadMissingTiles=true;
        /// <summary>
        /// dragMoved separates a click (marker placement) from a drag (panning).
        /// </summary>
        private bool dragging, disposed, dragMoved;
        private Point dragStart;
        /// <summary>
        /// World pixel coordinates of the center when the drag began, so each move is applied from
        /// a fixed origin.
        /// </summary>
        private double dragStartX,dragStartY;
        /// <summary>
        /// Created once and shared by every request. It accepts a server certificate only when the
        /// policy errors are None.
        /// </summary>
        private static System.Net.Security.RemoteCertificateValidationCallback certificateValidator;
        /// <summary>
        /// Coordinates give dot positions. Aliases supply labels, and their normalised forms are
        /// matched against HighlightedTags.
        /// </summary>
        internal System.Collections.Generic.IList<Place> Places=new System.Collections.Generic.List<Place>();
        internal System.Collections.Generic.List<Region> Regions=new System.Collections.Generic.List<Region>();
        internal System.Collections.Generic.HashSet<string> HighlightedTags=new System.Collections.Generic.HashSet<string>();
        /// <summary>
        /// Each Tick stops the timer before calling DebounceCallback, so one burst of view changes
        /// gives one callback.
        /// </summary>
        internal TileMapControl(){ DoubleBuffered=true; SetStyle(ControlStyles.ResizeRedraw|ControlStyles.Selectable,true); BackColor=Color.FromArgb(231,237,240); Cursor=Cursors.Cross; TabStop=true; AccessibleName=StringTable.GetString542(); debounceTimer.Tick+=delegate{debounceTimer.Stop(); if(DebounceCallback!=null) DebounceCallback();}; }
        /// <summary>
        /// World width is 256·2^zoom pixels. For example, at zoom 11 (524288 px) longitude 2.3522
        /// maps to about 265570.
        /// </summary>
        internal static double LongitudeToPixelX(double longitude,int zoom){return (longitude+180.0)/360.0*(256L<<zoom);}
        /// <summary>
        /// Latitude is clamped to the Mercator limit so the log stays finite. Latitude 0 gives sin
        /// 0, log 1 = 0, and so half the world height.
        /// </summary>
        internal static double LatitudeToPixelY(double latitude,int zoom){latitude=Math.Max(-85.05112878,Math.Min(85.05112878,latitude));double sinLatitude=Math.Sin(latitude*Math.PI/180.0);return (0.5-Math.Log((1+sinLatitude)/(1-sinLatitude))/(4*Math.PI))*(256L<<zoom);}
        internal static double PixelXToLongitude(double x,int zoom){return x/(256L<<zoom)*360.0-180.0;}
        /// <summary>
        /// Inverse of LatitudeToPixelY via atan(sinh). y = 0 gives the northern limit and y = world
        /// size gives the southern limit.
        /// </summary>
        internal static double PixelYToLatitude(double y,int zoom){double n=Math.PI-2*Math.PI*y/(256L<<zoom);return 180.0/Math.PI*Math.Atan(Math.Sinh(n));}
        /// <summary>
        /// The horizontal offset is wrapped to the nearest world copy. At zoom 2 (1024 px), center
        /// 170° (x≈995.6) and point −170° (x≈28.4) give dx≈−967, which plus 1024 is ≈57 px right of
        /// center.
        /// </summary>
        private PointF ToScreen(double latitude,double longitude){double worldSize=256L<<ZoomLevel,dx=LongitudeToPixelX(longitude,ZoomLevel)-LongitudeToPixelX(CenterLongitude,ZoomLevel);if(dx>worldSize/2)dx-=worldSize;if(dx<-worldSize/2)dx+=worldSize;return new PointF((float)(Width/2.0+dx),(float)(Height/2.0+LatitudeToPixelY(latitude,ZoomLevel)-LatitudeToPixelY(CenterLatitude,ZoomLevel)));}
        /// <summary>
        /// Returns south latitude, north latitude, west longitude and east longitude, in that
        /// order. Longitudes are clamped to ±180 and not wrapped.
        /// </summary>
        internal double[] GetViewBounds(){double centerX=LongitudeToPixelX(CenterLongitude,ZoomLevel),centerY=LatitudeToPixelY(CenterLatitude,ZoomLevel);return new[]{PixelYToLatitude(centerY+Height/2,ZoomLevel),PixelYToLatitude(centerY-Height/2,ZoomLevel),Math.Max(-180,PixelXToLongitude(centerX-Width/2,ZoomLevel)),Math.Min(180,PixelXToLongitude(centerX+Width/2,ZoomLevel))};}
        /// <summary>
        /// Moves the center and the marker together and clamps the zoom.
        /// </summary>
        internal void SetView(double latitude,double longitude,int zoom){CenterLatitude=MarkerLatitude=latitude;CenterLongitude=MarkerLongitude=longitude;ZoomLevel=Math.Max(2,Math.Min(18,zoom));RequestRedraw();}
        internal void ChangeZoom(int delta){ZoomLevel=Math.Max(2,Math.Min(18,ZoomLevel+delta));RequestRedraw();}
        /// <summary>
        /// Restarting the timer pushes DebounceCallback back until 250 ms pass without another
        /// call.
        /// </summary>
        private void RequestRedraw(){Invalidate();debounceTimer.Stop();debounceTimer.Start();}
        protected override void OnMouseWheel(MouseEventArgs e){base.OnMouseWheel(e);ChangeZoom(e.Delta>0?1:-1);}
        protected override void OnKeyDown(KeyEventArgs e){base.OnKeyDown(e);if(e.KeyCode==Keys.Add||e.KeyCode==Keys.Oemplus)ChangeZoom(1);if(e.KeyCode==Keys.Subtract||e.KeyCode==Keys.OemMinus)ChangeZoom(-1);}
        protected override void OnMouseDown(MouseEventArgs e){base.OnMouseDown(e);if(e.Button!=MouseButtons.Left)return;Focus();dragging=true;dragMoved=false;dragStart=e.Location;dragStartX=LongitudeToPixelX(CenterLongitude,ZoomLevel);dragStartY=LatitudeToPixelY(CenterLatitude,ZoomLevel); Capture=true;}
        /// <summary>
        /// More than 4 pixels of combined movement counts as a drag. X wraps modulo the world
        /// width, so panning past ±180° continues around. Y is clamped to the world height, since
        /// latitude does not wrap.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e){base.OnMouseMove(e);if(!dragging)return;int dx=e.X-dragStart.X,dy=e.Y-dragStart.Y;if(Math.Abs(dx)+Math.Abs(dy)>4)dragMoved=true;double worldSize=256L<<ZoomLevel,x=(dragStartX-dx)%worldSize;if(x<0) x+=worldSize;CenterLongitude=PixelXToLongitude(x,ZoomLevel);CenterLatitude=PixelYToLatitude(Math.Max(0,Math.Min(worldSize,dragStartY-dy)),ZoomLevel);Invalidate();}
        /// <summary>
        /// Only a click without movement places the marker. The pixel offset from the control's
        /// middle is added to the center's world pixel and converted back. Dragging only
        /// invalidates, so the debounce starts here.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e){base.OnMouseUp(e);if(!dragging)return;dragging=false;Capture=false;if(!dragMoved){MarkerLatitude=PixelYToLatitude(LatitudeToPixelY(CenterLatitude,ZoomLevel)+e.Y-Height/2,ZoomLevel);MarkerLongitude=PixelXToLongitude(LongitudeToPixelX(CenterLongitude,ZoomLevel)+e.X-Width/2,ZoomLevel);if(LocationSelected!=null)LocationSelected(MarkerLatitude,MarkerLongitude);}RequestRedraw();}
        protected override void OnResize(EventArgs e){base.OnResize(e);if(!disposed)RequestRedraw();}
        protected override void OnPaint(PaintEventArgs e){
         base.OnPaint(e);var g=e.Graphics;
         // left and top are the world pixel coordinates of the control's top-left corner.
         double left=LongitudeToPixelX(CenterLongitude,ZoomLevel)-Width/2.0,top=LatitudeToPixelY(CenterLatitude,ZoomLevel)-Height/2.0;int tileCount=1<<ZoomLevel;
         // Visits every tile row and column touching the visible rectangle, using floor so
         // negative coordinates map to negative indices.
         for(int tileY=(int)Math.Floor(top/256);tileY<=(int)Math.Floor((top+Height)/256);tileY++)for(int column=(int)Math.Floor(left/256);column<=(int)Math.Floor((left+Width)/256);column++){
          // Rows outside the world are skipped, while columns wrap. With 4 tiles per row, column
          // −1 gives (−1 % 4 + 4) % 4 = 3.
          if(tileY<0||tileY>=tileCount)continue;int tileX=(column%tileCount+tileCount)%tileCount;string key=(UseRetinaTiles? StringTable.GetString544() : StringTable.GetString543())+StringTable.GetString545()+ZoomLevel+StringTable.GetString545()+tileX+StringTable.GetString545()+tileY;
          var tileBounds=new Rectangle((int)(column*256-left),(int)(tileY*256-top),256,256);Bitmap tile;
          // A missing tile shows an outlined placeholder. It is queued only when not dragging,
          // visible and allowed, so panning does not flood the queue.
          if(tileCache.TryGetValue(key,out tile))g.DrawImage(tile,tileBounds);else{using(var pen=new Pen(Color.FromArgb(210,220,225)))g.DrawRectangle(pen,tileBounds);if(!dragging&&Visible&&LoadMissingTiles)QueueTile(key,ZoomLevel,tileX,tileY,UseRetinaTiles);}
         }
         g.SmoothingMode=SmoothingMode.AntiAlias;var view=GetViewBounds();
         // A region is drawn only when its bounding box lies entirely within the view bounds.
         using(var fill=new SolidBrush(Color.FromArgb(25,Theme.AccentBlue)))
         using(var outline=new Pen(Color.FromArgb(120,Theme.AccentBlue),1f))
         foreach(var region in Regions){if(region.MinLatitude<view[0]||region.MaxLatitude>view[1]||region.MinLongitude<view[2]||region.MaxLongitude>view[3])continue;using(var path=new GraphicsPath(FillMode.Alternate)){foreach(var ring in region.Polygons)if(ring.Length>=3&&ring.Length<=20000)path.AddPolygon(ring.Select(CoordinateToScreen).ToArray());g.FillPath(fill,path);g.DrawPath(outline,path);}}
         var marker=ToScreen(MarkerLatitude,MarkerLongitude);
         // Ground metres per pixel is the circumference at the marker's latitude divided by the
         // world width. At zoom 11 and latitude 48.86 this is about 50 m, so 3 km gives a radius
         // of about 60 px.
         double metersPerPixel=Math.Cos(MarkerLatitude*Math.PI/180.0)*2*Math.PI*6371008.8/(256L<<ZoomLevel);
         // The divisor is floored at 0.001 m and the radius capped at 1,000,000 px, which keeps
         // the ellipse bounded near the poles.
         float radius=(float)Math.Min(1000000,AccuracyRadiusKm*1000/Math.Max(.001,metersPerPixel));
         if(radius>0)using(var circleFill=new SolidBrush(Color.FromArgb(38,Theme.AccentTeal)))using(var circlePen=new Pen(Theme.AccentTeal,2f)){g.FillEllipse(circleFill,marker.X-radius,marker.Y-radius,radius*2,radius*2);g.DrawEllipse(circlePen,marker.X-radius,marker.Y-radius,radius*2,radius*2);}
         using(var markerBrush=new SolidBrush(Theme.AccentBlue))g.FillEllipse(markerBrush,marker.X-5,marker.Y-5,10,10);
         int drawn=0,labels=0;
         // Only on-screen places count. Drawing stops after 1500 of them.
         foreach(var place in Places){var point=ToScreen(place.Latitude,place.Longitude);if(point.X<0||point.Y<0||point.X>Width||point.Y>Height)continue;if(++drawn>1500)break;
          bool highlighted=place.Aliases.Any(IsHighlighted);
          using(var dot=new SolidBrush(highlighted?Theme.AccentTeal:Theme.AccentBlue))g.FillEllipse(dot,point.X-3,point.Y-3,6,6);
          // From zoom 10 up, the first 70 drawn places get a label of up to three aliases on a
          // background sized by MeasureText.
          if(ZoomLevel>=10&&labels++<70){string label=string.Join(StringTable.GetString546(),place.Aliases.Take(3));Size labelSize=TextRenderer.MeasureText(label,Font);using(var labelBackground=new SolidBrush(DarkMode?Theme.Navy:Color.White))g.FillRectangle(labelBackground,point.X+4,point.Y-7,labelSize.Width,labelSize.Height);TextRenderer.DrawText(g,label,Font,new Point((int)point.X+4,(int)point.Y-7),DarkMode?Color.White:Theme.PanelNavy);}
         }
         // Footer text combines a provider label and the status, with the idle status replaced by
         // its own message. The box stays at least 1 px wide and its top never goes above 0.
         string footer=(UseRetinaTiles? StringTable.GetString548() : StringTable.GetString547())+StringTable.GetString284()+(statusText==StringTable.GetString12()?StringTable.GetString549():statusText);var footerBounds=new Rectangle(4,Math.Max(0,Height-40),Math.Max(1,Width-8),36);
         using(var footerBackground=new SolidBrush(Color.FromArgb(240,DarkMode?Theme.Navy:Color.White)))g.FillRectangle(footerBackground,footerBounds);
         TextRenderer.DrawText(g,footer,Font,footerBounds,DarkMode?Color.White:Theme.PanelNavy,TextFormatFlags.WordBreak);
        }
        /// <summary>
        /// A key is skipped when the control is disposed, 16 loads are pending, it is already
        /// pending, or its retry time has not passed.
        /// </summary>
        private void QueueTile(string key,int zoom,int tileX,int tileY,bool retina){if(disposed||pendingTiles.Count>=16||pendingTiles.Contains(key))return;DateTime until;if(retryAfter.TryGetValue(key,out until)&&DateTime.UtcNow<until)return;pendingTiles.Add(key);LoadTileAsync(key,zoom,tileX,tileY,retina);}
        /// <summary>
        /// Started from painting on the UI thread, so continuations after each await resume there.
        /// The shared collections are touched on that thread only.
        /// </summary>
        private async void LoadTileAsync(string key,int zoom,int tileX,int tileY,bool retina){Bitmap bitmap=null;try{
         await downloadSlots.WaitAsync(cancellation.Token);
         try{
          // Catches a cancellation that arrived just as the slot was granted.
          cancellation.Token.ThrowIfCancellationRequested();
          // Without CacheFolder, the cache lives under the temp directory.
          string baseDir=CacheFolder ?? Path.Combine(Path.GetTempPath(),StringTable.GetString1019());
          string provider = retina? StringTable.GetString544() : StringTable.GetString543();
          var tileFolder=Path.Combine(baseDir,provider);
          Directory.CreateDirectory(tileFolder);
          string tilePath=Path.Combine(tileFolder,key+StringTable.GetString1020());byte[] tileBytes=null;bool downloaded=false;
          // A disk copy is reused only if written within the last 7 days.
          if(File.Exists(tilePath)&&File.GetLastWriteTimeUtc(tilePath)>DateTime.UtcNow.AddDays(-7))tileBytes=File.ReadAllBytes(tilePath);
          // Files older than 8 days are deleted, ignoring I/O failures, and the rest are summed. A
          // sum above 128 MiB throws, which goes through the general catch and sets a 45-second
          // retry.
          if(tileBytes==null){long cachedBytes=0;foreach(var file in new DirectoryInfo(tileFolder).EnumerateFiles(StringTable.GetString1021())){if(file.LastWriteTimeUtc<DateTime.UtcNow.AddDays(-8)){try{file.Delete();}catch(IOException){}continue;}cachedBytes+=file.Length;}
           if(cachedBytes>134217728L)throw new IOException(StringTable.GetString1022());
           // The two providers use different URL layouts, one ordering the indices as y then x and
           // the other as x then y.
           string tileUrl = retina? StringTable.GetString1025()+zoom+StringTable.GetString914()+tileY+StringTable.GetString914()+tileX : StringTable.GetString1023()+zoom+StringTable.GetString914()+tileX+StringTable.GetString914()+tileY+StringTable.GetString1024();
           // Redirects are not followed, and connect and read timeouts are 12 seconds each.
           var request=(HttpWebRequest)WebRequest.Create(tileUrl);request.UserAgent=StringTable.GetString1026();request.Timeout=12000;request.ReadWriteTimeout=12000;request.AllowAutoRedirect=false;request.ServerCertificateValidationCallback=certificateValidator ?? (certificateValidator=delegate(object sender,System.Security.Cryptography.X509Certificates.X509Certificate certificate,System.Security.Cryptography.X509Certificates.X509Chain chain,System.Net.Security.SslPolicyErrors errors){return errors==System.Net.Security.SslPolicyErrors.None;});
           // Cancelling aborts the request, which also ends a pending GetResponseAsync.
           var registration = cancellation.Token.Register(request.Abort);
           // The body is read in 16 KiB chunks. It throws as soon as the total would pass 2 MiB.
           try{using(var response=(HttpWebResponse)await request.GetResponseAsync())using(var responseStream=response.GetResponseStream())using(var responseBuffer=new MemoryStream()){var readBuffer=new byte[16384];int bytesRead;while((bytesRead=await responseStream.ReadAsync(readBuffer,0,readBuffer.Length,cancellation.Token))>0){if(responseBuffer.Length+bytesRead>2097152) throw new InvalidDataException(StringTable.GetString1027());responseBuffer.Write(readBuffer,0,bytesRead);}tileBytes=responseBuffer.ToArray();}}
           finally{registration.Dispose();}
           // Marks bytes as fresh from the network, so they are written to disk after validation.
           downloaded=true;
          }
          // Only 256×256 images are accepted. Copying into a new Bitmap lets the stream be
          // disposed, since an Image from FromStream needs its stream kept open. A downloaded tile
          // is written to disk only once it has passed this check, so a bad body is not cached.
          using(var stream=new MemoryStream(tileBytes))using(var image=Image.FromStream(stream)){if(image.Width!=256||image.Height!=256)throw new InvalidDataException(StringTable.GetString1028());bitmap=new Bitmap(image);}
          // Only network bytes are written, so a disk read does not refresh its timestamp.
          if(downloaded)File.WriteAllBytes(tilePath,tileBytes);
          }finally{downloadSlots.Release();}
          // The slot is released before this check. A tile that finishes after disposal is
          // discarded.
          if(disposed){bitmap.Dispose();return;}
          // Ownership moves to the cache, so bitmap is nulled to avoid disposal in finally. Old
          // tiles are evicted first-in-first-out down to 96, and a dequeued key no longer cached
          // is skipped.
          tileCache[key]=bitmap;bitmap=null;cacheOrder.Enqueue(key);while(tileCache.Count>96){var oldestKey=cacheOrder.Dequeue();Bitmap oldest;if(tileCache.TryGetValue(oldestKey,out oldest)){tileCache.Remove(oldestKey);oldest.Dispose();}}statusText=StringTable.GetString12();
         }
         catch(OperationCanceledException){}catch(Exception){if(!disposed){retryAfter[key]=DateTime.UtcNow.AddSeconds(45);statusText=StringTable.GetString1029();}}
         finally{if(bitmap!=null)bitmap.Dispose();if(!disposed){pendingTiles.Remove(key);Invalidate();}}
        }
        /// <summary>
        /// Sets disposed first so in-flight loads drop their results and skip pendingTiles and
        /// Invalidate. Cancelling ends waiting and downloading loads.
        /// </summary>
        protected override void Dispose(bool disposing){if(disposing&&!disposed){disposed=true;cancellation.Cancel();debounceTimer.Stop();debounceTimer.Dispose();foreach(var tile in tileCache.Values)tile.Dispose();tileCache.Clear();}base.Dispose(disposing);}
        private PointF CoordinateToScreen(double[] coordinate)=>ToScreen(coordinate[1],coordinate[0]);
        /// <summary>
        /// Tags are compared after the same normalisation, so an alias matches if its normalised
        /// form is in HighlightedTags.
        /// </summary>
        private bool IsHighlighted(string alias)=>HighlightedTags.Contains(ColumnMatcher.NormalizeName(alias));
    }

    /// <summary>Chemins persistants stables de l'application installée.</summary>
    internal sealed class StoragePaths {
        /// <summary>
        /// All paths are fixed at construction.
        /// </summary>
        internal readonly string DataDirectory,DataFile,StateFile,DesktopShortcut,StartMenuShortcut,ProductName,ProductVersion;
        /// <summary>
        /// The default paths use the local application data, desktop and Programs folders, with
        /// path segments from the string table.
        /// </summary>
        internal StoragePaths():this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),StringTable.GetString550(),StringTable.GetString146(),StringTable.GetString551()),Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs),StringTable.GetString146()),StringTable.GetString552(),StringTable.GetString553()){}
        internal StoragePaths(string dataDirectory,string desktopFolder,string programsFolder,string productName,string productVersion){
         // The data directory is made absolute, and the same shortcut file name is used in both
         // the desktop and Start menu folders.
         DataDirectory=Path.GetFullPath(dataDirectory);DataFile=Path.Combine(DataDirectory,StringTable.GetString554());StateFile=Path.Combine(DataDirectory,StringTable.GetString555());DesktopShortcut=Path.Combine(desktopFolder,StringTable.GetString556());StartMenuShortcut=Path.Combine(programsFolder,StringTable.GetString556());ProductName=productName;ProductVersion=productVersion;
        }
    }

    /// <summary>Préférences d'affichage locales.</summary>
    internal sealed class DisplayOptions {internal bool ShowLabels=true,ShowMarkers=true,ShowRegions=true,ShowScale=true;}
}
