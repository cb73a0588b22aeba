using System;
using System.Diagnostics;
using System.IO;

namespace TouchMidiSetup {
static class Program {
 static int Main(string[] args) {
  try {
   if(Array.IndexOf(args,"--uninstall")>=0) { Package.Remove(); Console.WriteLine("Torvolia Touch Pad was removed."); return 0; }
   // This is a fresh random folder each run, because Extract throws IOException for a folder that
   // already holds files.
   string payload=Path.Combine(Path.GetTempPath(),Path.GetRandomFileName());
   try {
    Package.Extract(payload);
    if(!Package.DriverInstalled()) {
     // The same bitness test as DriverInstalled, so the package installs the service it looks for.
     string driver=Path.Combine(payload,Package.Files[Environment.Is64BitOperatingSystem?"driver64":"driver32"]);
     using(Process msi=Process.Start(new ProcessStartInfo("msiexec","/i \""+driver+"\" /passive /norestart"){UseShellExecute=false})) msi.WaitForExit();
     // The msiexec exit code is never read, so the product check alone decides whether the driver
     // went in.
     if(!Package.DriverProductInstalled()) throw new InvalidOperationException("The virtualMIDI driver was not installed.");
    }
    int code=Package.CheckDriver(Path.Combine(payload,Package.Files["app"]));
    if(code!=0) throw new InvalidOperationException("The driver check failed with exit code "+code+".");
    // A desktop shortcut is made unless --no-desktop-shortcut is among the arguments.
    Package.InstallFiles(payload,Array.IndexOf(args,"--no-desktop-shortcut")<0);
    Console.WriteLine("Torvolia Touch Pad was installed in "+Package.Folder+".");
    return 0;
   } finally { if(Directory.Exists(payload)) Directory.Delete(payload,true); }
  } catch(Exception e) { Console.Error.WriteLine(e.Message); return 1; }
 }
}
}
