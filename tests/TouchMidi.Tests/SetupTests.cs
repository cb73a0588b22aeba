using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TouchMidiSetup;
using Xunit;

namespace TouchMidi.Tests {
public class SetupTests : IDisposable {
 /// <summary>
 /// xUnit builds a new instance for each test, so every test gets its own root, and Dispose removes
 /// it.
 /// </summary>
 readonly string root=Path.Combine(Path.GetTempPath(),Path.GetRandomFileName()),home,work,temp;
 public SetupTests() { home=Path.Combine(root,"home"); work=Path.Combine(root,"work"); temp=Path.Combine(root,"tmp"); foreach(string d in new[]{home,work,temp}) Directory.CreateDirectory(d); }
 public void Dispose() { Directory.Delete(root,true); }
 string Folder { get { return Path.Combine(home,".local","share","Programs","TouchMIDI"); } }

 static string Stubs() {
  // Walks up from the test output folder to the first ancestor that contains a stubs folder.
  string d=AppDomain.CurrentDomain.BaseDirectory; while(!Directory.Exists(Path.Combine(d,"stubs"))) d=Path.GetDirectoryName(d); return Path.Combine(d,"stubs");
 }
 // Runs the built setup as a user would, in its own HOME and working folder, with the stand-ins first on PATH.
 Tuple<int,string> Setup(string args) {
  var start=new ProcessStartInfo("mono","\""+Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"TouchMidiSetup.exe")+"\" "+args){UseShellExecute=false,RedirectStandardOutput=true,RedirectStandardError=true,WorkingDirectory=work};
  start.EnvironmentVariables["HOME"]=home; start.EnvironmentVariables["TMPDIR"]=temp; start.EnvironmentVariables["PATH"]=Stubs()+Path.PathSeparator+Environment.GetEnvironmentVariable("PATH");
  // Output is stdout followed by stderr, and the assertions compare against that joined text.
  using(Process p=Process.Start(start)) { string output=p.StandardOutput.ReadToEnd()+p.StandardError.ReadToEnd(); p.WaitForExit(); return Tuple.Create(p.ExitCode,output); }
 }
 static string Script(string dir,string body) {
  string path=Path.Combine(dir,"check"); File.WriteAllText(path,"#!/bin/sh\n"+body+"\n");
  // File.WriteAllText sets no execute bit, so chmod is needed before the script can be run.
  using(Process p=Process.Start("chmod","+x \""+path+"\"")) p.WaitForExit(); return path;
 }

 [Fact]
 public void InstallsTheDriverAndTheProgram() {
  // A file left by an older install must be gone afterwards, since only the four new names may
  // remain.
  Directory.CreateDirectory(Folder); File.WriteAllText(Path.Combine(Folder,"Touch MIDI.exe"),"old");
  var run=Setup("--no-desktop-shortcut");
  // Mono cannot create WScript.Shell, so the install stops at its first shortcut.
  Assert.Equal(Tuple.Create(1,"Unmanaged activation is not supported\n"),run);
  // The msiexec from stubs marks an installed product with a file named by its product code,
  // chosen by OS bitness.
  Assert.True(File.Exists(Path.Combine(home,".msi-products",Environment.Is64BitOperatingSystem?"{2F802731-3731-453E-B30B-4381BEED22AC}":"{D466EF89-649D-49A0-B090-A18950FD1E8B}")));
  Assert.Equal(new[]{"README.txt","THIRD-PARTY.txt","Torvolia Touch Pad.exe","Uninstall.exe"},Array.ConvertAll(Directory.GetFiles(Folder),Path.GetFileName).OrderBy(n=>n,StringComparer.Ordinal));
  // The payload folder is deleted in a finally block, so temp is empty even though setup failed.
  Assert.Empty(Directory.GetFileSystemEntries(temp));
 }

 [Fact]
 public void UninstallsUnlessTheProgramRuns() {
  Setup(""); Assert.True(Directory.Exists(Path.Combine(work,"Torvolia Touch Pad")));
  // A copy of sleep named Touch-MIDI shows up in the process list as a running program, which
  // uninstall refuses to run past.
  string app=Path.Combine(root,"Touch-MIDI"); File.Copy("/bin/sleep",app);
  using(Process running=Process.Start(app,"30")) {
   // This gives the process time to appear in the process list before uninstall looks for it.
   System.Threading.Thread.Sleep(300);
   Assert.Equal(Tuple.Create(1,"Close Torvolia Touch Pad and any previous test version first.\n"),Setup("--uninstall"));
   // A refused uninstall leaves all four installed files in place.
   Assert.Equal(4,Directory.GetFiles(Folder).Length);
   running.Kill(); running.WaitForExit();
  }
  Assert.Equal(Tuple.Create(0,"Torvolia Touch Pad was removed.\n"),Setup("--uninstall"));
  Assert.False(Directory.Exists(Folder)); Assert.False(Directory.Exists(Path.Combine(work,"Torvolia Touch Pad")));
 }

 [Fact]
 public void ExtractRefusesATamperedPayloadAndAFilledFolder() {
  string first=Path.Combine(root,"first"); Package.Extract(first);
  Assert.Equal(5,Directory.GetFiles(first).Length);
  Assert.Throws<IOException>(()=>Package.Extract(first));
  // The hash table is static and shared with other tests, so the original value is restored in
  // finally.
  string kept=PayloadHashes.Values["readme"]; PayloadHashes.Values["readme"]=new string('0',64);
  try { Assert.Equal("Installer payload integrity check failed.",Assert.Throws<InvalidDataException>(()=>Package.Extract(Path.Combine(root,"second"))).Message); }
  finally { PayloadHashes.Values["readme"]=kept; }
 }

 [Fact]
 public void DriverCheckHandsBackTheExitCodeAndStopsAHungCheck() {
  Assert.Equal(3,Package.CheckDriver(Script(work,"exit 3")));
  // Each script is always named "check", so the second one goes in a different folder.
  Assert.Equal("The driver check did not respond.",Assert.Throws<InvalidOperationException>(()=>Package.CheckDriver(Script(temp,"sleep 30"))).Message);
 }
}
}
