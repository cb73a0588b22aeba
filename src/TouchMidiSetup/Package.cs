/*
 * Installs and removes the per-user application files using resources embedded in the running
 * setup executable. Extract writes each Files entry from a manifest resource into a folder and
 * checks its SHA-256 against PayloadHashes. InstallFiles then copies the app and text files into
 * Folder, copies the running executable as Uninstall.exe, creates shortcuts through WScript.Shell
 * and writes an uninstall entry under the current user's registry hive. Remove reverses these
 * steps, but only once RunningApp finds no matching process. DriverInstalled,
 * DriverProductInstalled and CheckDriver check the driver by service key and file version, by
 * Windows Installer product state, and by running an executable with --check-driver.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace TouchMidiSetup {
static class Package {
 /// <summary>
 /// Folder is a per-user location under local application data; Remove deletes it only when it is
 /// empty.
 /// </summary>
 public static readonly string Folder=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"Programs","TouchMIDI");
 public static readonly string Menu=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs),"Torvolia Touch Pad");
 public static readonly string Desktop=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),"Torvolia Touch Pad.lnk");
 public const string RegistryPath=@"Software\Microsoft\Windows\CurrentVersion\Uninstall\TouchMIDI";
 /// <summary>
 /// Keys form the resource names ("Payload." plus key) and the PayloadHashes lookups, and values
 /// are the output file names. InstallFiles copies only app, readme and notice from this set.
 /// </summary>
 public static readonly Dictionary<string,string> Files=new Dictionary<string,string>{
  {"app","Torvolia Touch Pad.exe"},{"driver64","virtualMIDI-x64.msi"},{"driver32","virtualMIDI-x86.msi"},{"readme","README.txt"},{"notice","THIRD-PARTY.txt"}};
 [DllImport("msi.dll",CharSet=CharSet.Unicode)] static extern int MsiQueryProductState(string product);
 public static void Extract(string directory) {
  Directory.CreateDirectory(directory);
  foreach (var item in Files) using(Stream s=Assembly.GetExecutingAssembly().GetManifestResourceStream("Payload."+item.Key))
   {
    if(s==null) throw new InvalidDataException("A required installer resource is missing: "+item.Key);
    string output=Path.Combine(directory,item.Value);
    // FileMode.CreateNew throws if the file already exists, so each call needs a directory that
    // does not yet hold these names.
    using(var file=new FileStream(output,FileMode.CreateNew,FileAccess.Write,FileShare.Read)) s.CopyTo(file);
    using(var hash=SHA256.Create()) {
     // The hash is recomputed from the written file and formatted as lowercase hex without dashes,
     // e.g. bytes AB 01 become "AB-01" and then "ab01".
     string actual=BitConverter.ToString(hash.ComputeHash(File.ReadAllBytes(output))).Replace("-","").ToLowerInvariant();
     if(actual!=PayloadHashes.Values[item.Key]) throw new InvalidDataException("Installer payload integrity check failed.");
    }
   }
 }

 public static bool DriverInstalled() {
  string serviceName=Environment.Is64BitOperatingSystem?"teVirtualMIDI64":"teVirtualMIDI32";
  // A missing service key returns false before any file check.
  using(RegistryKey service=Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\"+serviceName)) if(service==null) return false;
  // A 32-bit process on a 64-bit system goes through Sysnative to reach the real system folder
  // instead of the redirected one.
  string system=Environment.Is64BitOperatingSystem&&!Environment.Is64BitProcess
   ?Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows),"Sysnative")
   :Environment.SystemDirectory;
  string driver=Path.Combine(system,"drivers",serviceName+".sys");
  if(!File.Exists(driver)) return false;
  var version=FileVersionInfo.GetVersionInfo(driver);
  return new Version(version.FileMajorPart,version.FileMinorPart,version.FileBuildPart,version.FilePrivatePart)>=
   new Version(1,3,0,43);
 }

 // 5 means the MSI reports the product as installed.
 public static bool DriverProductInstalled() {
  string product=Environment.Is64BitOperatingSystem?"{2F802731-3731-453E-B30B-4381BEED22AC}":"{D466EF89-649D-49A0-B090-A18950FD1E8B}";
  // The product code is chosen by operating system bitness.
  return MsiQueryProductState(product)==5;
 }

 public static int CheckDriver(string executable) {
  using(Process process=Process.Start(new ProcessStartInfo(executable,"--check-driver") {
   UseShellExecute=false,CreateNoWindow=true,RedirectStandardOutput=true
  })) {
   // The check gets 8 seconds; on timeout the process is killed and an exception is thrown.
   // Otherwise the exit code is returned unchanged for the caller to interpret.
   if(!process.WaitForExit(8000)) { process.Kill(); throw new InvalidOperationException("The driver check did not respond."); }
   return process.ExitCode;
  }
 }

 public static bool RunningApp() {
  foreach(Process p in Process.GetProcesses()) using(p) {
   try {
    // The setup process itself is skipped so it cannot match.
    if(p.Id==Process.GetCurrentProcess().Id) continue;
    string name=p.ProcessName;
    // The prefix test ignores case; the other names must match exactly.
    if(name.StartsWith("Touch-MIDI-Internal-Test",StringComparison.OrdinalIgnoreCase)||
     name=="Torvolia Touch Pad"||name=="Touch-MIDI"||name=="Touch MIDI") return true;
   } catch(InvalidOperationException) {}
  }
  return false;
 }

 static void Shortcut(string location,string target,string arguments) {
  var type=Type.GetTypeFromProgID("WScript.Shell");
  // The shell object is created late-bound through reflection; the finally block releases both COM
  // objects even if a property set fails.
  object shell=Activator.CreateInstance(type),link=null;
  try {
   link=type.InvokeMember("CreateShortcut",BindingFlags.InvokeMethod,null,shell,new object[] { location });
   var linkType=link.GetType();
   linkType.InvokeMember("TargetPath",BindingFlags.SetProperty,null,link,new object[] { target });
   linkType.InvokeMember("Arguments",BindingFlags.SetProperty,null,link,new object[] { arguments });
   linkType.InvokeMember("WorkingDirectory",BindingFlags.SetProperty,null,link,new object[] { Folder });
   // ",0" selects the first icon embedded in the target.
   linkType.InvokeMember("IconLocation",BindingFlags.SetProperty,null,link,new object[] { target+",0" });
   linkType.InvokeMember("Save",BindingFlags.InvokeMethod,null,link,null);
  } finally {
   if(link!=null) Marshal.FinalReleaseComObject(link);
   Marshal.FinalReleaseComObject(shell);
  }
 }

 public static void InstallFiles(string payload,bool desktop) {
  Directory.CreateDirectory(Folder);
  string legacyApp=Path.Combine(Folder,"Touch MIDI.exe");
  // The executable under its older name is removed before the new files are copied.
  if(File.Exists(legacyApp)) File.Delete(legacyApp);
  // Overwrite is true, so a reinstall replaces existing copies.
  foreach (string file in new[] { "app","readme","notice" }) File.Copy(Path.Combine(payload,Files[file]),Path.Combine(Folder,Files[file]),true);
  string stale=Path.Combine(Folder,"README-fa.txt"); if(File.Exists(stale)) File.Delete(stale);
  // The running setup executable becomes the uninstaller, and both the shortcut and
  // UninstallString pass it --uninstall.
  File.Copy(Process.GetCurrentProcess().MainModule.FileName,Path.Combine(Folder,"Uninstall.exe"),true);
  string oldDesktop=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),"Touch MIDI.lnk");
  if(File.Exists(oldDesktop)) File.Delete(oldDesktop);
  string oldMenu=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs),"Touch MIDI");
  // Only the listed shortcuts are deleted from the older menu folder; the folder itself is left.
  foreach(string name in new[]{"Touch MIDI.lnk","Uninstall Touch MIDI.lnk","حذف Touch MIDI.lnk"}) {
   string path=Path.Combine(oldMenu,name); if(File.Exists(path)) File.Delete(path);
  }
  Directory.CreateDirectory(Menu);
  Shortcut(Path.Combine(Menu,"Torvolia Touch Pad.lnk"),Path.Combine(Folder,"Torvolia Touch Pad.exe"),"");
  Shortcut(Path.Combine(Menu,"Uninstall Torvolia Touch Pad.lnk"),Path.Combine(Folder,"Uninstall.exe"),"--uninstall");
  string legacyPersianShortcut=Path.Combine(Menu,"حذف Torvolia Touch Pad.lnk");
  if(File.Exists(legacyPersianShortcut)) File.Delete(legacyPersianShortcut);
  if(desktop) Shortcut(Desktop,Path.Combine(Folder,"Torvolia Touch Pad.exe"),"");
  using(RegistryKey key=Registry.CurrentUser.CreateSubKey(RegistryPath)) {
   key.SetValue("DisplayName","Torvolia Touch Pad");
   key.SetValue("DisplayVersion","0.13.0");
   key.SetValue("Publisher","Torvolia Touch Pad");
   key.SetValue("InstallLocation",Folder);
   key.SetValue("DisplayIcon",Path.Combine(Folder,"Torvolia Touch Pad.exe"));
   // The executable path is quoted so the spaces in the path stay separate from the argument.
   key.SetValue("UninstallString","\""+Path.Combine(Folder,"Uninstall.exe")+"\" --uninstall");
   // Integer values are stored as registry DWORDs.
   key.SetValue("NoModify",1);key.SetValue("NoRepair",1);
  }
 }

 public static void Remove() {
  // Nothing is deleted if a matching process is running.
  if(RunningApp()) throw new InvalidOperationException("Close Torvolia Touch Pad and any previous test version first.");
  foreach(string name in new[]{"Torvolia Touch Pad.exe","Uninstall.exe","README.txt","README-fa.txt","THIRD-PARTY.txt"}) {
   string path=Path.Combine(Folder,name); if(File.Exists(path)) File.Delete(path);
  }
  foreach(string path in new[]{Desktop,Path.Combine(Menu,"Torvolia Touch Pad.lnk"),Path.Combine(Menu,"Uninstall Torvolia Touch Pad.lnk"),Path.Combine(Menu,"حذف Torvolia Touch Pad.lnk")}) if(File.Exists(path)) File.Delete(path);
  // Directories are deleted only when empty and without recursion, so any other files keep them in
  // place.
  if(Directory.Exists(Menu)&&Directory.GetFileSystemEntries(Menu).Length==0) Directory.Delete(Menu,false);
  if(Directory.Exists(Folder)&&Directory.GetFileSystemEntries(Folder).Length==0) Directory.Delete(Folder,false);
  // Passing false means a missing key does not throw.
  Registry.CurrentUser.DeleteSubKeyTree(RegistryPath,false);
 }
}
}
