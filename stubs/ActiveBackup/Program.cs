// Stand-in for TORTALIX Active Backup's command-line tool, which is not on this machine: each call appends
// its arguments, one a line, to TORTALIXActiveBackupCmd.log beside the exe. -Install does what the
// product's installer does for LantaVan: it names this exe in the registry value that the package reads.
using System;
using System.IO;
using Microsoft.Win32;

static class Program {
    static void Main(string[] args) {
        string exe = typeof(Program).Assembly.Location;
        foreach (string arg in args) {
            File.AppendAllText(Path.ChangeExtension(exe, ".log"), arg + Environment.NewLine);
        }
        if (Array.IndexOf(args, "-Install") >= 0) {
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\TORTALIX Software\Installed", "TORTALIXActiveBackup", exe);
        }
    }
}
