/*
 * Builds a borderless window with its own caption strip, a fill panel for content and a rounded
 * outline. The constructor turns off the system border and docks a CaptionBar on top and the
 * public Surface panel below, so callers put content in Surface and size the strip through
 * HeaderHeight. OnResize clips the window to a rounded region and OnPaint draws the same shape as
 * a one-pixel border. WndProc replaces the hit result with a per-edge code near the edges.
 * CaptionBar holds three CaptionButton children and reads the owner's MinimizeBox, MaximizeBox,
 * Text and flags whenever it paints or is clicked.
 */
namespace TouchMidi {
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

public class ThemeForm:Form {
 [DllImport("user32.dll")] static extern bool ReleaseCapture();
 [DllImport("user32.dll")] static extern IntPtr SendMessage(IntPtr h,int message,IntPtr w,IntPtr l);
 /// <summary>
 /// When LargeBrandTitle is true, CaptionBar draws a wider wave and a fixed bold title string in
 /// place of the form's Text.
 /// </summary>
 readonly CaptionBar caption; public bool LargeBrandTitle;
 public int HeaderHeight { get{return caption.Height;} set{caption.Height=value;} }
 public readonly Panel Surface = new Panel();
 public bool Resizable=true,ShowTitleText=true;

 public ThemeForm() {
  SetStyle(ControlStyles.ResizeRedraw|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer,true);
  // Padding of one pixel keeps the docked children off the outermost pixels, where OnPaint draws
  // the border.
  FormBorderStyle = FormBorderStyle.None; BackColor=Theme.Background; ForeColor=Theme.Text; Font=new Font("Segoe UI",10F); Padding=new Padding(1);
  Surface.BackColor=Theme.Background; Surface.Dock=DockStyle.Fill; caption=new CaptionBar(this); caption.Dock=DockStyle.Top; caption.Height=38;
  // Surface is added before the caption because docking runs in reverse z-order, so the caption
  // takes the top first and Surface fills what is left.
  Controls.Add(Surface); Controls.Add(caption);
 }
 /// <summary>
 /// The null check is needed because Text can change before the constructor has assigned caption.
 /// </summary>
 protected override void OnTextChanged(EventArgs e){base.OnTextChanged(e);if(caption!=null)caption.Invalidate();}
 protected override void OnShown(EventArgs e) {
  // The maximized size is taken from the working area of the screen the form is on at show time.
  MaximizedBounds = Screen.FromControl(this).WorkingArea;
  // Buttons are refreshed here so MinimizeBox and MaximizeBox values set after construction are
  // honoured.
  caption.UpdateButtons();
  base.OnShown(e);
 }

 protected override void OnResize(EventArgs e) {
  base.OnResize(e);
  // The corner radius is 14 normally and 1 when maximized; a zero width or height is skipped, and
  // the old region is disposed only after the new one is set.
  if(Width>0&&Height>0) using(GraphicsPath path=Theme.Round(new Rectangle(0,0,Width,Height),WindowState==FormWindowState.Maximized?1:14)) { Region old=Region; Region=new Region(path); if(old!=null)old.Dispose(); }
  Invalidate();
 }
 protected override void OnPaint(PaintEventArgs e) {
  // Width-1 and Height-1 keep the stroke inside the clipping region set in OnResize.
  base.OnPaint(e); using(GraphicsPath path=Theme.Round(new Rectangle(0,0,Width-1,Height-1),WindowState==FormWindowState.Maximized?1:14))using(Pen pen=new Pen(Theme.Border)) e.Graphics.DrawPath(pen,path);
 }
 protected override void WndProc(ref Message m) {
  base.WndProc(ref m);
  if(m.Msg==0x84&&Resizable&&WindowState==FormWindowState.Normal) {
   // LParam packs X in the low 16 bits and Y in the high 16 bits; the short casts keep negative
   // screen coordinates, e.g. a high word of 0xFFF6 gives Y = -10.
   const int b=6; int l=(int)m.LParam.ToInt64(); Point p=PointToClient(new Point(unchecked((short)(l&0xffff)),unchecked((short)(l>>16))));
   bool left=p.X<b,right=p.X>=Width-b,top=p.Y<b,bottom=p.Y>=Height-b;
   // With b=6, a point at (2,3) is both top and left and gives 13, a point halfway down the right
   // edge gives 11, and an interior point gives 0, which leaves the base result alone.
   int hit=top?(left?13:(right?14:12)):bottom?(left?16:(right?17:15)):left?10:(right?11:0);
   if(hit!=0) m.Result=(IntPtr)hit;
  }
 }

 class CaptionBar:Panel {
  readonly ThemeForm owner;
  public void UpdateButtons() {
   // Buttons are matched by the AccessibleName set in the CaptionButton constructor, so those
   // strings must stay identical.
   foreach(Control c in Controls) if(c.AccessibleName=="Minimize") c.Visible=owner.MinimizeBox; else if(c.AccessibleName=="Maximize or restore") c.Visible=owner.MaximizeBox;
  }
  public CaptionBar(ThemeForm form) {
   owner=form;DoubleBuffered=true;BackColor=Theme.Background;Font=new Font("Segoe UI",11F);
   // All three buttons dock right and docking runs in reverse z-order, so close ends up rightmost
   // and min leftmost, 150 pixels in total.
   foreach(string kind in new[]{"min","max","close"}){CaptionButton b=new CaptionButton(kind);b.Dock=DockStyle.Right;b.Width=50;b.TabStop=false;b.Click+=delegate{
     // MinimizeBox and MaximizeBox are checked again on click, not only through button visibility.
     if(kind=="close") owner.Close(); else if(kind=="min"&&owner.MinimizeBox) owner.WindowState=FormWindowState.Minimized; else if(kind=="max"&&owner.MaximizeBox) owner.WindowState=owner.WindowState==FormWindowState.Maximized?FormWindowState.Normal:FormWindowState.Maximized;
    };Controls.Add(b);}
  }
  /// <summary>
  /// On a left press, mouse capture is released and message 0xA1 with argument 2 is sent to the
  /// owning form's handle.
  /// </summary>
  protected override void OnMouseDown(MouseEventArgs e){base.OnMouseDown(e);if(e.Button==MouseButtons.Left){ReleaseCapture();SendMessage(owner.Handle,0xA1,(IntPtr)2,IntPtr.Zero);}}
  protected override void OnMouseDoubleClick(MouseEventArgs e){base.OnMouseDoubleClick(e);if(owner.MaximizeBox)owner.WindowState=owner.WindowState==FormWindowState.Maximized?FormWindowState.Normal:FormWindowState.Maximized;}
  protected override void OnPaint(PaintEventArgs e) {
   base.OnPaint(e);using(Pen p=new Pen(Theme.Border))e.Graphics.DrawLine(p,0,Height-1,Width,Height-1);
   if(owner.ShowTitleText) {
    // The wave is 18 pixels tall, vertically centred and starts 20 pixels in.
    Theme.Wave(e.Graphics,new Rectangle(20,Height/2-9,owner.LargeBrandTitle?32:26,18));
    // The text widths are Width-250 here and Width-220 below, clamped at zero, which keeps the
    // text clear of the 150-pixel button group; NoPrefix draws an ampersand literally.
    if(owner.LargeBrandTitle)using(Font brand=new Font("Segoe UI",21F,FontStyle.Bold))TextRenderer.DrawText(e.Graphics,"Torvolia Touch Pad",brand,new Rectangle(78,0,Math.Max(0,Width-250),Height),Theme.Mint,TextFormatFlags.NoPrefix|TextFormatFlags.VerticalCenter);
    else TextRenderer.DrawText(e.Graphics,owner.Text,Font,new Rectangle(58,0,Math.Max(0,Width-220),Height),Theme.Text,TextFormatFlags.NoPrefix|TextFormatFlags.VerticalCenter);
   }
  }
 }
 class CaptionButton:Button {
  readonly string kind; bool hover;
  /// <summary>
  /// Any kind other than close or max is named Minimize.
  /// </summary>
  public CaptionButton(string k){kind=k;AccessibleName=k=="close"?"Close":(k=="max"?"Maximize or restore":"Minimize");FlatStyle=FlatStyle.Flat;FlatAppearance.BorderSize=0;SetStyle(ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer,true);}
  protected override void OnMouseEnter(EventArgs e){hover=true;Invalidate();base.OnMouseEnter(e);}
  protected override void OnMouseLeave(EventArgs e){hover=false;Invalidate();base.OnMouseLeave(e);}
  protected override void OnPaint(PaintEventArgs e) {
   // The hover background is reddish for close and greenish for the others; with no hover the
   // theme background is used.
   e.Graphics.Clear(hover?(kind=="close"?Color.FromArgb(120,40,43):Color.FromArgb(22,50,40)):Theme.Background);
   using(Pen p=new Pen(Theme.Border))e.Graphics.DrawLine(p,0,Height-1,Width,Height-1);
   // Glyphs are centred: a 14-pixel line for min, a 12-pixel square for max and a 12-pixel cross
   // for close.
   int cx=Width/2,cy=Height/2;using(Pen p=new Pen(Theme.Text,1.2f)){
    if(kind=="min")e.Graphics.DrawLine(p,cx-7,cy+2,cx+7,cy+2);
    else if(kind=="max")e.Graphics.DrawRectangle(p,cx-6,cy-6,12,12);
    else{e.Graphics.DrawLine(p,cx-6,cy-6,cx+6,cy+6);e.Graphics.DrawLine(p,cx-6,cy+6,cx+6,cy-6);}
   }
  }
 }
}
}
