namespace ThemeExample {
using System;
using System.Drawing;
using System.Windows.Forms;
using TouchMidi;

static class Program {
 [STAThread]
 static void Main() {
  Application.EnableVisualStyles();
  // Controls and the context menu go on Surface, not the form, because the form keeps its caption
  // strip as a separate child.
  ThemeForm form=new ThemeForm{Text="Theme example",Size=new Size(560,470),LargeBrandTitle=true,MinimizeBox=true,MaximizeBox=true};
  ThemeCombo combo=new ThemeCombo{Location=new Point(20,80)}; combo.Items.AddRange(new object[]{"Channel 1","Channel 2","Channel 3"}); combo.SelectedIndex=0;
  // Maximum is set before Value because Value is clamped to Minimum..Maximum when it is set.
  ThemeNumber number=new ThemeNumber{Location=new Point(240,81),Maximum=127,Value=64};
  ThemeCheck check=new ThemeCheck{Text="Send velocity",Location=new Point(20,140),Size=new Size(200,30)};
  ThemeButton copy=new ThemeButton{Text="Copy",Primary=true,IconKind="copy",Location=new Point(20,190),Size=new Size(160,42)};
  ThemeButton reset=new ThemeButton{Text="Reset",IconKind="reset",Location=new Point(200,190),Size=new Size(160,42)};
  FieldPanel field=new FieldPanel{Location=new Point(20,250),Size=new Size(500,110)};
  ContextMenuStrip menu=new ContextMenuStrip{Renderer=new ThemeMenuRenderer()}; menu.Items.Add("Copy"); menu.Items.Add("Reset");
  form.Surface.ContextMenuStrip=menu;
  // The brand label fills the top 70 px, so the first row of controls starts at y=80.
  form.Surface.Controls.AddRange(new Control[]{new BrandLabel{Location=new Point(0,0),Size=new Size(540,70)},combo,number,check,copy,reset,field});
  Application.Run(form);
 }
}
}
