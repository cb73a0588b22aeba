/*
 * Owner-drawn WinForms controls that paint themselves in the Theme colors instead of the system
 * look: a button, a drop-down selector, a numeric field, a check box, a menu renderer, a field
 * panel and a logo label. ThemeCombo keeps its own item collection, whose overrides keep the
 * selected index on the same item as the list changes. It shows those items in a ListBox hosted in
 * a ToolStripDropDown that is rebuilt on every open. ThemeNumber holds its value as a clamped
 * decimal and keeps it in step with an embedded TextBox, parsing typed text back on leave, Enter,
 * arrow keys, wheel or a click on its arrows.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace TouchMidi {
  public class ThemeButton : Button {
    /// <summary>
    /// hover and pressed only choose fill colors; every mouse override sets them and then calls
    /// Invalidate so the new state is repainted.
    /// </summary>
    bool hover, pressed; public bool Primary { get; set; } public string IconKind { get; set; }
    /// <summary>
    /// With UserPaint and AllPaintingInWmPaint, OnPaint draws the whole button; ResizeRedraw
    /// repaints it fully after a resize.
    /// </summary>
    public ThemeButton() { SetStyle(ControlStyles.UserPaint|ControlStyles.ResizeRedraw|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer, true); FlatStyle = FlatStyle.Flat; FlatAppearance.BorderSize = 0; BackColor = Theme.Background; ForeColor = Theme.Text; Font = new Font("Segoe UI", 10F); Cursor = Cursors.Hand; }
    protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
    /// <summary>
    /// Leaving also clears pressed, so dragging out with the button held stops showing the pressed
    /// colors.
    /// </summary>
    protected override void OnMouseLeave(EventArgs e) { hover = pressed = false; Invalidate(); base.OnMouseLeave(e); }
    protected override void OnMouseDown(MouseEventArgs e) { pressed = true; Invalidate(); base.OnMouseDown(e); }
    protected override void OnMouseUp(MouseEventArgs e) { pressed = false; Invalidate(); base.OnMouseUp(e); }
    protected override void OnPaint(PaintEventArgs e) {
      Graphics g=e.Graphics; g.Clear(BackColor);
      // a and b are the two fill colors handed to Theme.Box; Primary picks the light set,
      // otherwise the dark set.
      Color a=Primary?Color.FromArgb(176,255,195):Color.FromArgb(15,43,33), b=Primary?Color.FromArgb(77,230,126):Color.FromArgb(6,24,19);
      // Pressed wins over hover and gives a single flat fill (b equals a); hover changes only the
      // first color.
      if(pressed){a=Color.FromArgb(37,102,65);b=a;}else if(hover){a=Primary?Color.FromArgb(199,255,213):Color.FromArgb(22,63,45);}
      // This check runs last, so a disabled button keeps these colors even while hovered or
      // pressed.
      if(!Enabled){a=Color.FromArgb(25,43,34);b=Color.FromArgb(10,27,21);}
      Theme.Box(g,new Rectangle(1,1,Width-2,Height-2),a,b,Primary?Color.FromArgb(176,255,202):Theme.Border,6);
      Rectangle text=new Rectangle(8,2,Width-16,Height-4);
      if(!string.IsNullOrEmpty(IconKind)) {
        // The icon sits at least 14 px in, or 10% of the width if larger: at Width 300, x is 30.
        // cy is the vertical center.
        float x=Math.Max(14,Width*0.1F); float cy=Height/2F;
        // "copy" draws two offset outlines; any other non-empty IconKind draws an open arc with a
        // small arrowhead.
        using(Pen p=new Pen(Theme.Mint,1.8F)) { if(IconKind=="copy") { g.DrawRectangle(p,x+4,cy-7,10,14); g.DrawLines(p,new[]{new PointF(x+1,cy+5),new PointF(x-1,cy+5),new PointF(x-1,cy-10),new PointF(x+9,cy-10)}); } else { g.DrawArc(p,x-6,cy-9,18,18,35,280); g.DrawLines(p,new[]{new PointF(x+9,cy-9),new PointF(x+11,cy-3),new PointF(x+5,cy-4)}); } }
        // Moves the text 22 px right so it does not overlap the icon.
        text.X+=22; text.Width-=22;
      }
      // Text is muted when disabled and dark on a Primary fill, but pressed Primary uses
      // Theme.Text because the pressed fill is dark. NoPrefix keeps an ampersand literal.
      TextRenderer.DrawText(g,Text,Font,text,!Enabled?Theme.Muted:Primary&&!pressed?Color.FromArgb(2,31,14):Theme.Text,TextFormatFlags.VerticalCenter|TextFormatFlags.HorizontalCenter|TextFormatFlags.EndEllipsis|TextFormatFlags.NoPrefix);
      if(Focused && ShowFocusCues) { Rectangle focus=ClientRectangle; focus.Inflate(-5,-5); ControlPaint.DrawFocusRectangle(g,focus,Theme.Mint,BackColor); }
    }
  }

  public class ThemeCombo : UserControl {
    readonly ThemeItems items;
    public ThemeItems Items { get { return items; } }
    public ComboBoxStyle DropDownStyle { get; set; }
    /// <summary>
    /// -1 means no selection; the ThemeItems overrides also write this field.
    /// </summary>
    int selected=-1;
    /// <summary>
    /// Values outside -1 to Count-1 throw; setting the current index does nothing; any real change
    /// repaints and raises SelectedIndexChanged.
    /// </summary>
    public int SelectedIndex { get { return selected; } set { if(value<-1 || value>=items.Count)throw new ArgumentOutOfRangeException("SelectedIndex"); if(selected==value)return; selected=value; Invalidate(); if(SelectedIndexChanged!=null)SelectedIndexChanged(this,EventArgs.Empty); } }
    /// <summary>
    /// An item not in Items gives IndexOf -1, which clears the selection. A null SelectedItem makes
    /// OnPaint fall back to Text.
    /// </summary>
    public object SelectedItem { get { return selected<0||selected>=items.Count?null:items[selected]; } set { SelectedIndex=items.IndexOf(value); } }
    public event EventHandler SelectedIndexChanged;
    /// <summary>
    /// Both are replaced on each open in Toggle; SelectList reads the current list.
    /// </summary>
    ToolStripDropDown popup; ListBox list;
    public ThemeCombo() { items=new ThemeItems(this); DoubleBuffered=true; BackColor=Theme.Field; ForeColor=Theme.Text; Font=new Font("Segoe UI",11F); Size=new Size(200,40); Cursor=Cursors.Hand; TabStop=true; AccessibleRole=AccessibleRole.ComboBox; }
    /// <summary>
    /// Text stops 44 px before the right edge to leave room for the chevron drawn from 25 px in.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e) { base.OnPaint(e); Theme.Box(e.Graphics,ClientRectangle,Theme.Field,Theme.Field,Focused?Theme.Mint:Theme.Border,5); TextRenderer.DrawText(e.Graphics,SelectedItem==null?Text:SelectedItem.ToString(),Font,new Rectangle(12,0,Math.Max(1,Width-44),Height),Theme.Text,TextFormatFlags.VerticalCenter|TextFormatFlags.EndEllipsis|TextFormatFlags.NoPrefix); int x=Width-25; using(Pen p=new Pen(Theme.Text,1.5F)) e.Graphics.DrawLines(p,new[]{new Point(x,Height/2-3),new Point(x+6,Height/2+3),new Point(x+12,Height/2-3)}); }
    void Toggle() {
      // A second toggle while the popup is open closes it; an empty item list never opens.
      if(popup!=null && popup.Visible) { popup.Close(); return; } if(items.Count==0)return;
      if(popup!=null){popup.Dispose();popup=null;}
      // The ListBox gets a snapshot of Items. Height is 34 px per row capped at 238: three items
      // give 102, ten give 238. Width is never under 80.
      list=new ListBox{BorderStyle=BorderStyle.None,BackColor=Theme.Field,ForeColor=Theme.Text,Font=Font,DrawMode=DrawMode.OwnerDrawFixed,ItemHeight=34,IntegralHeight=false}; list.Items.AddRange(items.ToArray()); list.Size=new Size(Math.Max(80,Width-4),Math.Min(238,items.Count*34)); list.SelectedIndex=selected;
      // e.Index is checked because an empty ListBox can still raise DrawItem with index -1.
      list.DrawItem+=delegate(object sender,DrawItemEventArgs e){ using(SolidBrush b=new SolidBrush((e.State&DrawItemState.Selected)==DrawItemState.Selected?Color.FromArgb(27,74,51):Theme.Field))e.Graphics.FillRectangle(b,e.Bounds); if(e.Index>=0){Rectangle r=e.Bounds;r.X+=10;r.Width-=14;TextRenderer.DrawText(e.Graphics,list.Items[e.Index].ToString(),Font,r,Theme.Text,TextFormatFlags.VerticalCenter|TextFormatFlags.EndEllipsis|TextFormatFlags.NoPrefix);}};
      list.MouseClick+=delegate{SelectList();};
      // Enter takes the highlighted row; Escape closes without touching SelectedIndex.
      list.KeyDown+=delegate(object sender,KeyEventArgs e){ if(e.KeyCode==Keys.Return){SelectList();e.Handled=true;}else if(e.KeyCode==Keys.Escape){popup.Close();e.Handled=true;} };
      // Closed repaints the combo so its border updates; the popup opens 2 px below, and the list
      // takes focus so arrow keys move inside it.
      popup=new ToolStripDropDown{Padding=new Padding(1),Margin=Padding.Empty,BackColor=Theme.Border,Renderer=new ThemeMenuRenderer(),AutoClose=true}; popup.Items.Add(new ToolStripControlHost(list){Padding=Padding.Empty,Margin=Padding.Empty,AutoSize=false,Size=list.Size}); popup.Closed+=delegate{Invalidate();}; popup.Show(this,new Point(0,Height+2)); list.Focus();
    }
    /// <summary>
    /// With no row highlighted the popup just closes; focus returns to the combo.
    /// </summary>
    void SelectList() { if(list.SelectedIndex>=0)SelectedIndex=list.SelectedIndex; popup.Close(); Focus(); }
    protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); if(e.Button==MouseButtons.Left){Focus();Toggle();} }
    /// <summary>
    /// Marking Up and Down as input keys makes them reach OnKeyDown instead of moving focus.
    /// </summary>
    protected override bool IsInputKey(Keys key) { switch(key){case Keys.Up: case Keys.Down: return true;} return base.IsInputKey(key); }
    /// <summary>
    /// Arrow steps clamp to 0..Count-1: from -1, both Up (max(0,-2)) and Down give 0. F4, Space and
    /// Alt+Down toggle the popup.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e) { base.OnKeyDown(e); if(e.KeyCode==Keys.F4 || e.KeyCode==Keys.Space || (e.Alt&&e.KeyCode==Keys.Down)){Toggle();e.Handled=true;} else if(e.KeyCode==Keys.Down || e.KeyCode==Keys.Up){if(items.Count>0)SelectedIndex=Math.Max(0,Math.Min(items.Count-1,selected+(e.KeyCode==Keys.Down?1:-1)));e.Handled=true;} }
    protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Invalidate(); } protected override void OnLostFocus(EventArgs e) { base.OnLostFocus(e); Invalidate(); }
    protected override void Dispose(bool disposing) { if(disposing&&popup!=null)popup.Dispose(); base.Dispose(disposing); }
    public sealed class ThemeItems : Collection<object> {
      readonly ThemeCombo owner;
      internal ThemeItems(ThemeCombo c) { owner=c; }
      public void AddRange(object[] values) { foreach(object v in values) Add(v); }
      /// <summary>
      /// selected is written directly, skipping the SelectedIndex setter; the event fires only if
      /// something was selected before.
      /// </summary>
      protected override void ClearItems() { base.ClearItems(); bool change=owner.selected!=-1; owner.selected=-1; owner.Invalidate(); if(change&&owner.SelectedIndexChanged!=null)owner.SelectedIndexChanged(owner,EventArgs.Empty); }
      /// <summary>
      /// An item put at or before the selection moves the selection with its item.
      /// </summary>
      protected override void InsertItem(int index,object item) { base.InsertItem(index,item); owner.Invalidate(); if(index<=owner.selected)owner.SelectedIndex=owner.selected+1; }
      /// <summary>
      /// Replacing an item keeps its index, so only a repaint is needed.
      /// </summary>
      protected override void SetItem(int index,object item) { base.SetItem(index,item); owner.Invalidate(); }
      /// <summary>
      /// Removing the selected item leaves no selection; removing one before it keeps the same item
      /// selected at its new index.
      /// </summary>
      protected override void RemoveItem(int index) { base.RemoveItem(index); owner.Invalidate(); int was=owner.selected; owner.SelectedIndex=index==was?-1:index<was?was-1:was; }
    }
  }

  public class ThemeNumber : UserControl {
    readonly TextBox editor=new TextBox();
    /// <summary>
    /// Defaults give a 0 to 100 range with step 1. updating is true only while RefreshText writes
    /// editor.Text, and Commit returns at once then.
    /// </summary>
    decimal minimum, maximum=100, increment=1, current; int places; bool updating; public event EventHandler ValueChanged;
    /// <summary>
    /// Raising Minimum above Maximum drags Maximum along; reassigning Value re-clamps: Minimum 150
    /// with Maximum 100 makes both 150 and the value 150.
    /// </summary>
    public decimal Minimum { get { return minimum; } set { minimum=value; if(maximum<minimum)maximum=minimum; Value=current; } }
    public decimal Maximum { get { return maximum; } set { maximum=value; if(minimum>maximum)minimum=maximum; Value=current; } }
    public decimal Increment { get { return increment; } set { increment=value; } }
    /// <summary>
    /// Clamped to 0..8 places.
    /// </summary>
    public int DecimalPlaces { get { return places; } set { places=Math.Max(0,Math.Min(8,value)); RefreshText(); } }
    /// <summary>
    /// Reading commits pending typed text first, so a read can raise ValueChanged. Writing clamps
    /// (120 with Maximum 100 gives 100), always rewrites the text, and raises the event only on a
    /// real change.
    /// </summary>
    public decimal Value { get { Commit(); return current; } set { decimal v=Math.Max(minimum,Math.Min(maximum,value)); bool changed=current!=v; current=v; RefreshText(); if(changed&&ValueChanged!=null)ValueChanged(this,EventArgs.Empty); } }
    /// <summary>
    /// The control takes no tab stop, so focus lands in the editor. SuppressKeyPress keeps arrows
    /// from moving the caret; a handled wheel does not reach OnMouseWheel as well.
    /// </summary>
    public ThemeNumber() { DoubleBuffered=true; BackColor=Theme.Field; ForeColor=Theme.Text; Font=new Font("Segoe UI",10F); Size=new Size(180,38); TabStop=false; editor.BorderStyle=BorderStyle.None; editor.BackColor=Theme.Field; editor.ForeColor=Theme.Text; editor.Font=Font; editor.Text="0"; Controls.Add(editor); editor.Leave+=delegate{Commit();}; editor.KeyDown+=delegate(object sender,KeyEventArgs e){ if(e.KeyCode==Keys.Up||e.KeyCode==Keys.Down){Step(e.KeyCode==Keys.Up?1:-1);e.Handled=e.SuppressKeyPress=true;} if(e.KeyCode==Keys.Return)Commit(); }; editor.MouseWheel+=delegate(object sender,MouseEventArgs e){Step(Math.Sign(e.Delta));HandledMouseEventArgs h=e as HandledMouseEventArgs;if(h!=null)h.Handled=true;}; editor.GotFocus+=delegate{Invalidate();}; editor.LostFocus+=delegate{Invalidate();}; }
    /// <summary>
    /// Invariant culture is tried first. Float style does not allow thousands separators, so "1,5"
    /// fails there and then parses in a comma-decimal current culture as 1.5. The result is rounded
    /// to places; unparsable text is replaced by the current value.
    /// </summary>
    void Commit() { if(updating)return; decimal parsed; if(decimal.TryParse(editor.Text,NumberStyles.Float,CultureInfo.InvariantCulture,out parsed)||decimal.TryParse(editor.Text,NumberStyles.Float,CultureInfo.CurrentCulture,out parsed)) Value=Math.Round(parsed,places); else RefreshText(); }
    /// <summary>
    /// Text is always written invariantly with fixed places: 2.5 with two places shows "2.50".
    /// </summary>
    void RefreshText() { updating=true; editor.Text=current.ToString("F"+places,CultureInfo.InvariantCulture); updating=false; Invalidate(); }
    /// <summary>
    /// Committing first makes the step apply to what was typed; the text is reselected for
    /// overtyping.
    /// </summary>
    void Step(int direction) { Commit(); Value=current+direction*increment; editor.Focus(); editor.SelectAll(); }
    /// <summary>
    /// The editor is centered vertically, 11 px in, leaving 46 px on the right for the arrow
    /// column.
    /// </summary>
    protected override void OnResize(EventArgs e) { base.OnResize(e); editor.SetBounds(11,Math.Max(3,(Height-editor.PreferredHeight)/2),Math.Max(10,Width-46),editor.PreferredHeight); }
    protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); if(editor!=null)editor.Font=Font; }
    /// <summary>
    /// Clicks in the right 29 px step up in the top half and down in the bottom half; elsewhere
    /// they focus the editor.
    /// </summary>
    protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); if(e.Button==MouseButtons.Left && e.X>=Width-29) { Step(e.Y<Height/2?1:-1); } else editor.Focus(); }
    /// <summary>
    /// Math.Sign makes each wheel event one increment whatever the delta size.
    /// </summary>
    protected override void OnMouseWheel(MouseEventArgs e) { base.OnMouseWheel(e); Step(Math.Sign(e.Delta)); }
    /// <summary>
    /// The border follows the editor's focus since the control itself takes no tab stop; the arrows
    /// are centered in the top and bottom halves.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e) { base.OnPaint(e); Graphics g=e.Graphics; Theme.Box(g,ClientRectangle,Theme.Field,Theme.Field,editor.Focused?Theme.Mint:Theme.Border,5); int x=Width-24,y=Height/2; using(Pen p=new Pen(Theme.Border)){g.DrawLine(p,x-5,4,x-5,Height-5);g.DrawLine(p,x-4,y,Width-4,y);} using(Pen p=new Pen(Theme.Text,1.4F)){g.DrawLines(p,new[]{new Point(x+1,y/2+2),new Point(x+5,y/2-2),new Point(x+9,y/2+2)});g.DrawLines(p,new[]{new Point(x+1,y+(Height-y)/2-2),new Point(x+5,y+(Height-y)/2+2),new Point(x+9,y+(Height-y)/2-2)});} }
  }

  public class ThemeCheck : CheckBox {
    public ThemeCheck() { SetStyle(ControlStyles.UserPaint|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer,true); ForeColor=Theme.Text; BackColor=Theme.Background; AutoSize=false; }
    protected override void OnPaint(PaintEventArgs e) {
      // The 18 px check box is vertically centered; its border turns Mint when focused.
      Graphics g=e.Graphics; g.Clear(BackColor); int y=(Height-17)/2; Theme.Box(g,new Rectangle(2,y,18,18),Color.FromArgb(12,39,31),Theme.Field,Focused?Theme.Mint:Color.FromArgb(149,185,181),3);
      if(Checked) using(Pen p=new Pen(Theme.Mint,2)) g.DrawLines(p,new[]{new Point(6,y+9),new Point(10,y+13),new Point(17,y+5)});
      // Text starts at 30 px, clear of the box.
      TextRenderer.DrawText(g,Text,Font,new Rectangle(30,0,Math.Max(1,Width-32),Height),Theme.Text,TextFormatFlags.VerticalCenter|TextFormatFlags.EndEllipsis|TextFormatFlags.NoPrefix);
    }
  }

  public class ThemeMenuRenderer : ToolStripProfessionalRenderer {
    sealed class ThemeMenuColors : ProfessionalColorTable {
      public override Color ToolStripDropDownBackground { get { return Theme.Panel; } }
      public override Color ImageMarginGradientBegin { get { return Theme.Panel; } }
      public override Color ImageMarginGradientMiddle { get { return Theme.Panel; } }
      public override Color ImageMarginGradientEnd { get { return Theme.Panel; } }
      public override Color MenuBorder { get { return Theme.Border; } }
      /// <summary>
      /// Highlight fill for the item under the pointer.
      /// </summary>
      public override Color MenuItemSelected { get { return Color.FromArgb(23,63,45); } }
      public override Color MenuItemBorder { get { return Theme.Border; } }
    }
    /// <summary>
    /// RoundedEdges off keeps square menu corners.
    /// </summary>
    public ThemeMenuRenderer() : base(new ThemeMenuColors()) { RoundedEdges=false; }
    /// <summary>
    /// Text color is forced to Theme.Text whatever the item's own ForeColor.
    /// </summary>
    protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e) { e.TextColor=Theme.Text; base.OnRenderItemText(e); }
  }

  /// <summary>
  /// Clearing to Theme.Background first, then Theme.Box paints the field-colored box with a border
  /// over it.
  /// </summary>
  public class FieldPanel : Panel { public FieldPanel() { DoubleBuffered=true; BackColor=Theme.Field; } protected override void OnPaintBackground(PaintEventArgs e) { e.Graphics.Clear(Theme.Background); Theme.Box(e.Graphics,ClientRectangle,Theme.Field,Theme.Field,Theme.Border,5); } }
  public class BrandLabel : Control {
    public BrandLabel() { DoubleBuffered=true; BackColor=Theme.Background; AccessibleName="Torvolia Touch Pad"; }
    /// <summary>
    /// Theme.Wave draws in a 43 by 26 box centered vertically; the 32-point name starts at 98 px.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e) { base.OnPaint(e); Theme.Wave(e.Graphics,new Rectangle(16,Height/2-12,43,26)); using(Font f=new Font("Segoe UI",32F,FontStyle.Regular))TextRenderer.DrawText(e.Graphics,"Torvolia Touch Pad",f,new Rectangle(98,0,Math.Max(1,Width-98),Height),Theme.Mint,TextFormatFlags.VerticalCenter|TextFormatFlags.NoPrefix); }
  }
}
