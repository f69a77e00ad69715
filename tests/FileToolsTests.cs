/*
 * Checks FileTools' temp file naming under a settable folder, its extension and path helpers, and
 * program runs with and without waiting, including large output and failed starts.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ValsaZo.LantaVan;
using Xunit;

namespace ValsaZo.LantaVan.Tests {
    public class FileToolsTests {
        [Fact]
        public void TempNamesAndFiles() {
            // The default is the system temp folder; the finally block clears the override before
            // it deletes the folder the override names.
            Assert.Equal(Path.GetTempPath(), FileTools.TempPath);
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            FileTools.TempPath = folder;
            try {
                string withDot = FileTools.MakeTempFileName(".txt");
                string withoutDot = FileTools.MakeTempFileName("txt");
                Assert.StartsWith(Path.Combine(folder, "TORTALIX-"), withDot);
                // Only one dot may come before txt, so an extension given with or without its dot
                // gives the same form.
                Assert.Matches(@"[^.]\.txt$", withDot);
                Assert.Matches(@"[^.]\.txt$", withoutDot);
                Assert.NotEqual(withDot, withoutDot);
                // A null extension falls back to .tmp; an empty one leaves the name with no
                // extension.
                Assert.Equal(".tmp", FileTools.GetFileExt(FileTools.MakeTempFileName(null)));
                Assert.Equal("", FileTools.GetFileExt(FileTools.MakeTempFileName("")));
                string made = FileTools.MakeTempFile("log");
                Assert.True(File.Exists(made));
                Assert.Equal(".log", FileTools.GetFileExt(made));
            }
            finally {
                FileTools.TempPath = null;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Paths() {
            // The dot in the folder name is not taken for the extension.
            Assert.Equal(".cs", FileTools.GetFileExt(Path.Combine("my.folder", "file.cs")));
            Assert.Equal("", FileTools.GetFileExt(Path.Combine("my.folder", "file")));
            Assert.Equal(Path.Combine("a", "b"), FileTools.CombinePath("a", "b"));
            // A trailing separator on the first part is not doubled.
            Assert.Equal(Path.Combine("a", "b"), FileTools.CombinePath("a" + Path.DirectorySeparatorChar, "b"));
            Assert.Equal("b", FileTools.CombinePath("", "b"));
        }

        [Fact]
        public async Task Running() {
            Assert.Equal(3, FileTools.RunProgram("/bin/sh", "-c \"echo out; echo err >&2; exit 3\"", true, out string stdOut, out string stdError));
            Assert.Equal("out\n", stdOut);
            Assert.Equal("err\n", stdError);
            // Without waiting, the result is -1 and both outputs stay null.
            Assert.Equal(-1, FileTools.RunProgram("/bin/sh", "-c true", false, out stdOut, out stdError));
            Assert.Null(stdOut);
            Assert.Null(stdError);
            string bigError = null;
            // 100000 bytes on stderr can fill its pipe while stdout is read; racing a 10-second
            // delay makes the test fail rather than hang if the run blocks.
            Task<int> big = Task.Run(() => FileTools.RunProgram("/bin/sh", "-c \"head -c 100000 /dev/zero >&2; echo out\"", true, out stdOut, out bigError));
            Assert.Same(big, await Task.WhenAny(big, Task.Delay(10000)));
            Assert.Equal("out\n", stdOut);
            Assert.Equal(100000, bigError.Length);
            string marker = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Though it is not waited for, the program must get past 100000 bytes of output to
            // touch the marker, which is polled for up to 100 × 100 ms.
            FileTools.RunProgram("/bin/sh", "-c \"head -c 100000 /dev/zero; touch '" + marker + "'\"");
            for (int i = 0; i < 100 && !File.Exists(marker); i++) {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(marker), "a program that prints much and is not waited for blocks");
            File.Delete(marker);
            // Failed starts throw a plain Exception that quotes the program and its arguments
            // joined by a space.
            Exception failed = Assert.Throws<Exception>(() => FileTools.RunProgram("/no/such/program", "-x"));
            Assert.Equal("Failed to run the program \"/no/such/program -x\"", failed.Message);
            failed = Assert.Throws<Exception>(() => FileTools.RunFile("/no/such/file"));
            Assert.Equal("Failed to run the file \"/no/such/file\"", failed.Message);
        }
    }
}
