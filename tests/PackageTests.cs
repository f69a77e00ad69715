/*
 * Clicks each LantaVanPackage command through VisualStudio.Program and reads back the arguments
 * the logging tool wrote, one a line. A registry value either names the tool or is removed; when
 * it is removed, Answer replies to the message box the package shows. Other tests check the
 * registered commands against LantaVan.vsct and the Help/About resources.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Microsoft.Win32;
using VisualStudio;
using Xunit;

namespace ValsaZo.LantaVan.Tests {
    /// <summary>Clicks the package's commands through the Visual Studio stand-in, as a user would.</summary>
    public class PackageTests {
        private static readonly string Tool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TORTALIXActiveBackupCmd.exe");
        /// <summary>
        /// The tool appends each argument to this file, which is named after its own exe.
        /// </summary>
        private static readonly string Log = Path.ChangeExtension(Tool, ".log");
        /// <summary>
        /// The space in the folder name checks that a path stays within one argument.
        /// </summary>
        private static readonly string A = Path.Combine(Path.GetTempPath(), "my files", "a.cs");
        private const string B = "b.xaml";

        static PackageTests() {
            // Mono keeps its emulated registry in the folder this variable names; a fresh folder
            // per run isolates the registry writes of Click, and the static constructor sets it
            // before this class's tests run.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void ToolsMenuShowsTheMainWindow() {
            Assert.Equal(new[] { "-ShowMainWindow" }, Click(true, "ToolsMenuActiveBackupCommand"));
        }

        [Theory]
        [InlineData("SolutionItemActiveBackupCommand")]
        [InlineData("SolutionMultiItemActiveBackupCommand")]
        public void SolutionExplorerOpensEverySelectedFile(string command) {
            // All selected files share one argument, joined by ';'; with none selected, no
            // argument reaches the tool.
            Assert.Equal(new[] { "-OpenArchiveForFile=" + A + ";" + B }, Click(true, command, A, B));
            Assert.Empty(Click(true, command));
        }

        [Theory]
        [InlineData("CodeEditorActiveBackupCommand")]
        [InlineData("XamlEditorActiveBackupCommand")]
        public void EditorsOpenTheFirstSelectedFile(string command) {
            Assert.Equal(new[] { "-OpenArchiveForFile=" + B }, Click(true, command, B, A));
        }

        [Fact]
        public void NotInstalledOffersTheDownload() {
            // Main returns 0 and the tool gets nothing when No closes the Error box.
            Assert.Equal("Error", Answer(DialogResult.No, () => Assert.Empty(Click(false, "ToolsMenuActiveBackupCommand"))));
            Exception failed = null;
            // Yes makes the package open a download page through FileTools.RunFile, and that
            // call's failure passes out of Main.
            Assert.Equal("Error", Answer(DialogResult.Yes, () => failed = Assert.Throws<Exception>(() => Program.Main(new[] { "CodeEditorActiveBackupCommand", A }))));
            Assert.Equal("Failed to run the file \"http://www.backup-vendor.example/active-backup-download.htm\"", failed.Message);
        }

        [Fact]
        public void PackageRegistersTheCommandsOfTheMenuResource() {
            IMenuCommandService commands = Program.Load(new string[0]);
            foreach (string name in new[] { "ToolsMenuActiveBackupCommand", "SolutionItemActiveBackupCommand",
                "SolutionMultiItemActiveBackupCommand", "CodeEditorActiveBackupCommand", "XamlEditorActiveBackupCommand" }) {
                Assert.NotNull(commands.FindCommand(Program.FindCommand(name)));
            }
            // Main returns 1 for a name that is no Button in LantaVan.vsct or that has no
            // registered command.
            Assert.Equal(1, Program.Main(new[] { "ToolsGroup" }));
        }

        [Fact]
        public void HelpAboutNamesThePackageResources() {
            InstalledProductRegistrationAttribute registration = typeof(LantaVanPackage).GetCustomAttribute<InstalledProductRegistrationAttribute>();
            ResourceManager resources = new ResourceManager("VSPackage", typeof(LantaVanPackage).Assembly);
            // Once stripped of '#', the attribute's strings, and the icon ID as text, are keys in
            // the VSPackage resources.
            Assert.NotEmpty(resources.GetString(registration.ProductName.TrimStart('#')));
            Assert.NotEmpty(resources.GetString(registration.ProductDetails.TrimStart('#')));
            Assert.IsType<Icon>(resources.GetObject(registration.IconResourceID.ToString()));
        }

        /// <summary>Clicks a command with the tool installed or not; returns the arguments that the tool got.</summary>
        private static string[] Click(bool installed, params string[] args) {
            if (installed) {
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\TORTALIX Software\Installed", "TORTALIXActiveBackup", Tool);
            }
            else {
                Registry.LocalMachine.OpenSubKey(@"Software\TORTALIX Software\Installed", true)?.DeleteValue("TORTALIXActiveBackup", false);
            }
            // Deleting the log keeps an earlier click's arguments from being read.
            File.Delete(Log);
            Assert.Equal(0, Program.Main(args));
            string[] got = new string[0];
            // The tool may still run after Main returns, so the log is polled for up to 50 × 100
            // ms; an empty result means nothing arrived.
            for (int i = 0; i < 50 && got.Length == 0; i++) {
                Thread.Sleep(100);
                got = File.Exists(Log) ? File.ReadAllLines(Log) : got;
            }
            return got;
        }

        /// <summary>Runs the action and gives its message box the answer; returns the box's caption.</summary>
        private static string Answer(DialogResult answer, Action action) {
            string caption = null;
            Thread answering = new Thread(() => {
                // The message box shows up as the first open form while the action blocks on it.
                while (Application.OpenForms.Count == 0) {
                    Thread.Sleep(50);
                }
                Form box = Application.OpenForms[0];
                // The box is used on its own thread; setting DialogResult closes the modal box and
                // lets the action return.
                box.Invoke(new Action(() => {
                    caption = box.Text;
                    box.DialogResult = answer;
                }));
            }) { IsBackground = true };
            // As a background thread it cannot keep the process alive if no box appears; the Join
            // then fails after 10 seconds.
            answering.Start();
            action();
            Assert.True(answering.Join(10000));
            return caption;
        }
    }
}
