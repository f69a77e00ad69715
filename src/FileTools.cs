#define CODE_ANALYSIS

using System;
using System.Diagnostics;
#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;
#endif
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace ValsaZo.LantaVan {
  public static class FileTools {

    public static string TempPath {
      get {
        return (_TempPath == null) ? Path.GetTempPath() : _TempPath;
      }
      set {
        _TempPath = value;
      }
    }

    public static string MakeTempFileName(string Extension) {
      if (Extension == null) {
        Extension = DefaultTempExt;
      } // if
      if ((Extension != string.Empty) && (!Extension.StartsWith("."))) {
        Extension = "." + Extension;
      } // if
      return CombinePath(TempPath, MakeTempName()) + Extension;
    } // MakeTempFileName

    public static string MakeTempFile(string Extension) {
      string Name;
      Name = MakeTempFileName(Extension);
      new FileStream(Name, FileMode.CreateNew, FileAccess.Write, FileShare.Read).Close();
      return Name;
    } // MakeTempFile

    public static string GetFileExt(string FileName) {
      int i;
      int j;
      i = FileName.LastIndexOf('.');
      j = FileName.LastIndexOf(Path.DirectorySeparatorChar);
      return (i < 0) || (i < j) ? string.Empty : FileName.Substring(i, FileName.Length - i);
    } // GetFileExt

    public static string CombinePath(string Part1, string Part2) {
      // Returns a combination of two path parts, into a single path.

      if (Part1 != string.Empty) {
        if (!Part1.EndsWith(Path.DirectorySeparatorChar.ToString())) {
          Part1 = Part1 + Path.DirectorySeparatorChar;
        } // if
      }
      return Part1 + Part2;
    } // CombinePath

    public static void RunFile(string FileName) {
      // Runs a file, using system associations.

      try {
        Process.Start(FileName);
      } // try
      catch (Exception Cause) {
        throw new Exception("Failed to run the file \"" + FileName + "\"", Cause);
      } // catch
    } // RunFile

    public static int RunProgram(string FileName, string CommandLine, bool WaitUntilExit, 
      out string StdOut, out string StdError) {
      int Result;

      Result = -1;
      StdOut = null;
      StdError = null;
      try {
        Process P;

        P = new Process();
        P.StartInfo.FileName = FileName;
        P.StartInfo.Arguments = CommandLine;
        P.StartInfo.CreateNoWindow = true;
        P.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
        P.StartInfo.UseShellExecute = false;
        // Output is redirected only when it is read, so a program that is not waited for
        // never blocks on a full pipe.
        P.StartInfo.RedirectStandardError = WaitUntilExit;
        P.StartInfo.RedirectStandardOutput = WaitUntilExit;
        P.Start();
        if (WaitUntilExit) {
          Task<string> StdErrorReader;

          // Standard error is read alongside standard output, so neither pipe fills while the
          // other is read to its end.
          StdErrorReader = P.StandardError.ReadToEndAsync();
          StdOut = P.StandardOutput.ReadToEnd();
          StdError = StdErrorReader.Result;
          P.WaitForExit();
          Result = P.ExitCode;
        } // if
        P.Dispose();
      } // try
      catch (Exception Cause) {
        throw new Exception("Failed to run the program \"" + FileName + " " + CommandLine + "\"", Cause);
      } // catch
      return Result;
    } // RunProgram

    public static void RunProgram(string FileName, string CommandLine) {
      RunProgram(FileName, CommandLine, false);
    } // RunProgram

    public static int RunProgram(string FileName, string CommandLine, bool WaitUntilExit) {
      string StdOut;
      string StdError;

      return RunProgram(FileName, CommandLine, WaitUntilExit, out StdOut, out StdError);
    } // RunProgram

    private static string MakeTempName() {
      lock (_LockToken) {
        _TempNameIndex++;
        return TempPrefix + _TempNameId + "_" + _TempNameIndex;
      } // lock
    } // MakeTempName

    private const string TempPrefix = "TORTALIX-";
    private const string DefaultTempExt = "tmp";
    private static string _TempNameId = Guid.NewGuid().ToString().Replace("-", "");
    private static int _TempNameIndex = 0;
    private static object _LockToken = new object();
    private static string _TempPath = null;
  } // FileTools
} /* ValsaZo.LantaVan */
