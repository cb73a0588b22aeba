// Stand-in for "Torvolia Touch Pad.exe", the touch-pad program, whose source is not part of this project.
// --check-driver reads the stand-in msiexec's record itself: setup runs it from a folder without libmsi.so.
using System;
using System.IO;

static class Program {
 static int Main(string[] args) {
  if(args.Length>0&&args[0]=="--check-driver") {
   string product=Environment.Is64BitOperatingSystem?"{2F802731-3731-453E-B30B-4381BEED22AC}":"{D466EF89-649D-49A0-B090-A18950FD1E8B}";
   return File.Exists(Path.Combine(Environment.GetEnvironmentVariable("HOME")??"",".msi-products",product))?0:1;
  }
  Console.WriteLine("Stand-in for Torvolia Touch Pad: the touch-pad program is not part of this project.");
  return 0;
 }
}
