using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TouchMidi;
using Xunit;

// Windows Forms is not thread-safe, and the setup tests watch the process list: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization=true)]

namespace TouchMidi.Tests {
public class ThemeTests {
 // Raises a control's protected handler, as the window system would.
 static object Raise(Control c,string name,params object[] args) { return typeof(Control).GetMethod(name,BindingFlags.Instance|BindingFlags.NonPublic).Invoke(c,args); }
 /// <summary>
 /// Reads a private field by its name, so renaming that field breaks the test.
 /// </summary>
 static T Field<T>(object o,string name) { return (T)o.GetType().GetField(name,BindingFlags.Instance|BindingFlags.NonPublic).GetValue(o); }
 static Bitmap Draw(Control c) { Bitmap b=new Bitmap(c.Width,c.Height); c.DrawToBitmap(b,new Rectangle(0,0,c.Width,c.Height)); return b; }
 /// <summary>
 /// This allows for antialiasing: (176,255,195) against (180,250,200) differs by 4+5+5=14, which
 /// counts as near.
 /// </summary>
 static bool Near(Color a,Color b) { return Math.Abs(a.R-b.R)+Math.Abs(a.G-b.G)+Math.Abs(a.B-b.B)<40; }
 /// <summary>
 /// The rectangle must lie inside the bitmap, because GetPixel throws outside it.
 /// </summary>
 static int Count(Bitmap b,Rectangle r,Color c) { int n=0; for(int x=r.Left;x<r.Right;x++) for(int y=r.Top;y<r.Bottom;y++) if(Near(b.GetPixel(x,y),c)) n++; return n; }
 static KeyEventArgs Key(Keys k) { return new KeyEventArgs(k); }

 [Fact]
 public void FormHasCaptionButtonsTitleAndResizeEdges() {
  using(ThemeForm f=new ThemeForm{Text="Pads",MinimizeBox=false,Size=new Size(420,300),StartPosition=FormStartPosition.Manual,Location=new Point(40,40)}) {
   // The caption strip is the only child of the form other than Surface.
   Control caption=f.Controls.Cast<Control>().First(c=>c!=f.Surface);
   // Caption buttons are found by AccessibleName, so those names are part of the contract.
   Func<string,Button> button=n=>caption.Controls.Cast<Control>().OfType<Button>().First(b=>b.AccessibleName==n);
   // Mono reads the state of a shown window back from the window manager, which Xvfb lacks, so the
   // state changes run before the form is shown.
   Raise(button("Maximize or restore"),"OnClick",EventArgs.Empty); Assert.Equal(FormWindowState.Maximized,f.WindowState);
   Raise(caption,"OnMouseDoubleClick",new MouseEventArgs(MouseButtons.Left,2,100,10,0)); Assert.Equal(FormWindowState.Normal,f.WindowState);
   // With MinimizeBox false, the Minimize button is hidden and a click does nothing.
   Raise(button("Minimize"),"OnClick",EventArgs.Empty); Assert.Equal(FormWindowState.Normal,f.WindowState);
   f.Show(); Application.DoEvents();
   Assert.False(button("Minimize").Visible); Assert.True(button("Maximize or restore").Visible);
   f.HeaderHeight=44; Assert.Equal(44,caption.Height); Assert.Equal(DockStyle.Fill,f.Surface.Dock);
   // The Mono stand-in for user32 keeps a caption drag from ending the program.
   Raise(caption,"OnMouseDown",new MouseEventArgs(MouseButtons.Left,1,100,10,0));
   // The plain title starts near x=58 in Theme.Text, and the large title starts near x=78 in
   // Theme.Mint.
   using(Bitmap plain=Draw(caption)) Assert.True(Count(plain,new Rectangle(58,0,150,caption.Height),Theme.Text)>20);
   f.LargeBrandTitle=true; using(Bitmap large=Draw(caption)) Assert.True(Count(large,new Rectangle(78,0,150,caption.Height),Theme.Mint)>20);
   // 0x84 is WM_NCHITTEST. lParam packs screen y in the high word and x in the low word, so
   // (300,200) becomes 200<<16|300. Message is a struct, so the result is read back from the args
   // array that Invoke updates.
   Func<int,int,int> hit=(x,y)=>{ Point s=f.PointToScreen(new Point(x,y)); Message m=Message.Create(f.Handle,0x84,IntPtr.Zero,(IntPtr)((s.Y<<16)|(s.X&0xffff))); object[] a={m}; Raise(f,"WndProc",a); return ((Message)a[0]).Result.ToInt32(); };
   // 13 is top-left, 11 is right and 16 is bottom-left. Codes 10 to 17 are the resize edges, and
   // the middle of the form gets none of them.
   Assert.Equal(13,hit(1,1)); Assert.Equal(11,hit(f.Width-2,150)); Assert.Equal(16,hit(2,f.Height-2)); Assert.NotInRange(hit(200,150),10,17);
   f.Resizable=false; Assert.NotEqual(13,hit(1,1));
   button("Close").PerformClick(); Assert.False(f.Visible);
  }
 }

 [Fact]
 public void ButtonPaintsItsLooksAndIcons() {
  using(Form host=new Form())
  using(ThemeButton b=new ThemeButton{Text="",Size=new Size(120,40)}) {
   host.Controls.Add(b);
   // This samples the top middle of the face, where the background for each state shows.
   Func<Color> top=()=>{ using(Bitmap p=Draw(b)) return p.GetPixel(60,3); };
   Assert.True(Near(top(),Color.FromArgb(15,43,33)));
   b.Primary=true; Assert.True(Near(top(),Color.FromArgb(176,255,195)));
   Raise(b,"OnMouseEnter",EventArgs.Empty); Assert.True(Near(top(),Color.FromArgb(199,255,213)));
   Raise(b,"OnMouseDown",new MouseEventArgs(MouseButtons.Left,1,5,5,0)); Assert.True(Near(top(),Color.FromArgb(37,102,65)));
   // The disabled look wins over pressed, and leaving restores the primary face.
   b.Enabled=false; Assert.True(Near(top(),Color.FromArgb(25,43,34)));
   b.Enabled=true; Raise(b,"OnMouseLeave",EventArgs.Empty); Assert.True(Near(top(),Color.FromArgb(176,255,195)));
   // The icon starts at 14 px: the arrow's arc reaches left of it, the copy icon's page stands right of it.
   b.Primary=false; b.IconKind="copy";
   using(Bitmap p=Draw(b)) { Assert.Equal(0,Count(p,new Rectangle(6,10,5,20),Theme.Mint)); Assert.True(Count(p,new Rectangle(17,12,3,16),Theme.Mint)>5); }
   b.IconKind="reset"; using(Bitmap p=Draw(b)) Assert.True(Count(p,new Rectangle(6,10,5,20),Theme.Mint)>5);
  }
 }

 [Fact]
 public void ComboSelectsByKeysAndItsPopupList() {
  using(Form host=new Form{Size=new Size(300,300)})
  using(ThemeCombo c=new ThemeCombo()) {
   host.Controls.Add(c); host.Show(); Application.DoEvents();
   int changes=0; c.SelectedIndexChanged+=delegate{changes++;};
   c.Items.AddRange(new object[]{"one","two","three"});
   // Up with nothing selected picks the first item. The third Down stays on "three" without
   // firing, which leaves 3 changes.
   Raise(c,"OnKeyDown",Key(Keys.Up)); Assert.Equal(0,c.SelectedIndex);
   Raise(c,"OnKeyDown",Key(Keys.Down)); Raise(c,"OnKeyDown",Key(Keys.Down)); Raise(c,"OnKeyDown",Key(Keys.Down));
   Assert.Equal("three",c.SelectedItem); Assert.Equal(3,changes);
   // The popup and its list are rebuilt on every open.
   Func<bool> open=()=>Field<ToolStripDropDown>(c,"popup").Visible;
   // The list is fetched only after opening, since each open builds a new one.
   Raise(c,"OnKeyDown",Key(Keys.F4)); ListBox list=Field<ListBox>(c,"list");
   Assert.True(open()); Assert.Equal(3,list.Items.Count); Assert.Equal(2,list.SelectedIndex);
   list.SelectedIndex=0; Raise(list,"OnKeyDown",Key(Keys.Return)); Assert.Equal(0,c.SelectedIndex); Assert.False(open());
   Raise(c,"OnKeyDown",Key(Keys.Space)); list=Field<ListBox>(c,"list"); Assert.True(open());
   // Escape closes the popup and keeps the selection.
   Raise(list,"OnKeyDown",Key(Keys.Escape)); Assert.False(open()); Assert.Equal(0,c.SelectedIndex);
   Raise(c,"OnKeyDown",Key(Keys.Alt|Keys.Down)); list=Field<ListBox>(c,"list"); Assert.True(open()); Assert.Equal(0,c.SelectedIndex);
   list.SelectedIndex=1; Raise(list,"OnMouseClick",new MouseEventArgs(MouseButtons.Left,1,5,40,0)); Assert.Equal("two",c.SelectedItem);
   Raise(c,"OnMouseDown",new MouseEventArgs(MouseButtons.Left,1,5,5,0)); Assert.True(open());
   Raise(c,"OnMouseDown",new MouseEventArgs(MouseButtons.Left,1,5,5,0)); Assert.False(open());
   // The changes are 3 from keys, plus Return to index 0, plus the click on "two". Escape and
   // Alt+Down add none.
   Assert.Equal(5,changes);
  }
 }

 [Fact]
 public void ComboRangeAndClearRules() {
  using(ThemeCombo c=new ThemeCombo()) {
   int changes=0; c.SelectedIndexChanged+=delegate{changes++;};
   c.Items.Clear(); Assert.Equal(0,changes);
   // On an empty list the keys neither select nor open, and no popup is even created.
   Raise(c,"OnKeyDown",Key(Keys.Down)); Raise(c,"OnKeyDown",Key(Keys.F4)); Assert.Equal(-1,c.SelectedIndex); Assert.Null(Field<ToolStripDropDown>(c,"popup"));
   c.Items.AddRange(new object[]{"a","b"});
   // Valid indexes run from -1 to Count-1.
   Assert.Throws<ArgumentOutOfRangeException>(()=>c.SelectedIndex=2); Assert.Throws<ArgumentOutOfRangeException>(()=>c.SelectedIndex=-2);
   // Setting the index it already has fires nothing.
   c.SelectedItem="b"; c.SelectedIndex=1; Assert.Equal(1,changes);
   c.SelectedItem="missing"; Assert.Equal(-1,c.SelectedIndex); Assert.Null(c.SelectedItem); Assert.Equal(2,changes);
   c.SelectedIndex=0; c.Items.Clear(); Assert.Equal(-1,c.SelectedIndex); Assert.Equal(4,changes);
   // Removing or inserting items keeps the selection on its item, or clears it with the item.
   c.Items.AddRange(new object[]{"a","b","c"}); c.SelectedIndex=2; c.Items.RemoveAt(0); Assert.Equal("c",c.SelectedItem);
   // Changes 5 to 8 come from setting index 2, the shift to index 1, the shift back to 2 and the
   // clear. An index shift fires even when the item stays the same.
   c.Items.Insert(0,"z"); Assert.Equal("c",c.SelectedItem); c.Items.Remove("c"); Assert.Equal(-1,c.SelectedIndex); Assert.Equal(8,changes);
  }
 }

 [Fact]
 public void NumberCommitsTypedTextAndSteps() {
  using(Form host=new Form())
  using(ThemeNumber n=new ThemeNumber{Maximum=10,Increment=0.5M,DecimalPlaces=2}) {
   host.Controls.Add(n); TextBox editor=Field<TextBox>(n,"editor");
   int changes=0; n.ValueChanged+=delegate{changes++;};
   // With DecimalPlaces=2, "3.456" commits as 3.46 and the text is rewritten.
   editor.Text="3.456"; Raise(editor,"OnKeyDown",Key(Keys.Return)); Assert.Equal(1,changes); Assert.Equal(3.46M,n.Value); Assert.Equal("3.46",editor.Text);
   // Text that does not parse reverts to the current value without a change.
   editor.Text="abc"; Raise(editor,"OnLeave",EventArgs.Empty); Assert.Equal("3.46",editor.Text);
   // 42 is clamped to Maximum 10 and shown as "10.00".
   editor.Text="42"; Raise(editor,"OnLeave",EventArgs.Empty); Assert.Equal(10M,n.Value); Assert.Equal("10.00",editor.Text);
   Raise(editor,"OnKeyDown",Key(Keys.Down)); Assert.Equal(9.5M,n.Value);
   // A wheel delta of -120 is one Increment down.
   Raise(n,"OnMouseWheel",new MouseEventArgs(MouseButtons.None,0,5,5,-120)); Assert.Equal(9M,n.Value);
   // Windows hands the editor's wheel on to the control unless the editor marks it handled.
   HandledMouseEventArgs wheel=new HandledMouseEventArgs(MouseButtons.None,0,5,5,120); Raise(editor,"OnMouseWheel",wheel); Assert.True(wheel.Handled); Assert.Equal(9.5M,n.Value);
   Raise(editor,"OnMouseWheel",new MouseEventArgs(MouseButtons.None,0,5,5,-120)); Assert.Equal(9M,n.Value);
   // Clicking the upper half of the right-hand strip steps up, and the lower half steps down.
   Raise(n,"OnMouseDown",new MouseEventArgs(MouseButtons.Left,1,n.Width-10,5,0)); Assert.Equal(9.5M,n.Value);
   Raise(n,"OnMouseDown",new MouseEventArgs(MouseButtons.Left,1,n.Width-10,n.Height-5,0)); Assert.Equal(9M,n.Value);
   // A step starts from the typed number.
   editor.Text="2"; Raise(editor,"OnKeyDown",Key(Keys.Up)); Assert.Equal(2.5M,n.Value);
   // The typed "2" commits as its own change before the step, so the count ends at 10, not 9.
   Assert.Equal(10,changes);
  }
 }

 [Fact]
 public void NumberKeepsMinimumAndMaximumInOrder() {
  using(ThemeNumber n=new ThemeNumber{Value=40}) {
   // Raising Minimum above Maximum drags Maximum and Value up with it.
   n.Minimum=150; Assert.Equal(150M,n.Maximum); Assert.Equal(150M,n.Value);
   n.Maximum=20; Assert.Equal(20M,n.Minimum); Assert.Equal(20M,n.Value);
   n.Minimum=0; n.Value=-5; Assert.Equal(0M,n.Value);
   // A set that clamps to the current value fires nothing.
   int changes=0; n.ValueChanged+=delegate{changes++;}; n.Value=0; n.Value=-1; Assert.Equal(0,changes);
   // DecimalPlaces is capped at 8.
   n.DecimalPlaces=12; Assert.Equal(8,n.DecimalPlaces);
  }
 }

 [Fact]
 public void CheckPanelBrandAndMenuPaintInTheTheme() {
  using(Form host=new Form())
  using(ThemeCheck check=new ThemeCheck{Text="",Size=new Size(120,30)})
  using(FieldPanel panel=new FieldPanel{Size=new Size(100,60)})
  using(BrandLabel brand=new BrandLabel{Size=new Size(300,60)}) {
   host.Controls.AddRange(new Control[]{check,panel,brand});
   // The box sits at about x 4 to 20 and y 8 to 22, and only a tick adds mint there.
   using(Bitmap b=Draw(check)) Assert.Equal(0,Count(b,new Rectangle(4,8,16,14),Theme.Mint));
   check.Checked=true; using(Bitmap b=Draw(check)) Assert.True(Count(b,new Rectangle(4,8,16,14),Theme.Mint)>5);
   using(Bitmap b=Draw(panel)) { Assert.True(Near(b.GetPixel(0,0),Theme.Background)); Assert.True(Near(b.GetPixel(50,30),Theme.Field)); Assert.True(Near(b.GetPixel(50,0),Theme.Border)); }
   using(Bitmap b=Draw(brand)) { Assert.True(Count(b,new Rectangle(16,17,43,26),Theme.Mint)>20); Assert.True(Count(b,new Rectangle(98,0,200,60),Theme.Mint)>50); }
  }
  using(ToolStripMenuItem item=new ToolStripMenuItem("Copy"))
  using(Bitmap b=new Bitmap(50,20)) using(Graphics g=Graphics.FromImage(b)) {
   var e=new ToolStripItemTextRenderEventArgs(g,item,"Copy",new Rectangle(0,0,50,20),Color.Black,item.Font,TextFormatFlags.Default);
   // The renderer replaces the color it is given with Theme.Text.
   new ThemeMenuRenderer().DrawItemText(e); Assert.Equal(Theme.Text,e.TextColor);
  }
 }
}
}
