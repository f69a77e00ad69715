using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using Process = System.Diagnostics.Process;

namespace ValsaZo.LantaVan
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the 
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell.
    /// </summary>
    // This attribute tells the PkgDef creation utility (CreatePkgDef.exe) that this class is
    // a package.
    [PackageRegistration(UseManagedResourcesOnly = true)]
    // This attribute is used to register the information needed to show this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    // This attribute tells the shell that this package provides menu resources.
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [Guid(GuidList.LantaVanPkgString)]
    public sealed class LantaVanPackage : Package {
        private DTE2 _applicationObject;

        /// <summary>
        /// Initializes a new instance of the <see cref="LantaVanPackage"/> class.
        /// </summary>
        public LantaVanPackage() {
        }


        /////////////////////////////////////////////////////////////////////////////
        // Overridden Package Implementation

        #region Package Members

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize() {
            base.Initialize();
            // The automation object supplies the selection used by every backup command, so it
            // must be fetched before any command can run.
            _applicationObject = (DTE2)GetService(typeof(SDTE));

            // Add our command handlers for menu (commands must exist in the .vsct file)
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            // If the menu command service is unavailable, no commands are registered and the menu
            // items stay inert.
            if (null != mcs) {
                // Create the command for the menu item.
                CommandID ToolsMenuActiveBackupCommandID = new CommandID(GuidList.TORTALIXActiveBackupCmdSet, (int)PkgCmdIDList.ToolsMenuActiveBackupCommand);
                // Each command pairs the shared command set GUID with an ID from PkgCmdIDList;
                // both must match the menu resource.
                MenuCommand ToolsMenuActiveBackupMenuItem = new MenuCommand(ToolsMenuActiveBackupCommandCallback, ToolsMenuActiveBackupCommandID );
                mcs.AddCommand(ToolsMenuActiveBackupMenuItem);
                // Create the command for the menu item.
                CommandID SolutionItemActiveBackupCommandID = new CommandID(GuidList.TORTALIXActiveBackupCmdSet, (int)PkgCmdIDList.SolutionItemActiveBackupCommand);
                // Single and multiple solution selections share one handler, which backs up every
                // selected file.
                MenuCommand SolutionItemActiveMenuItem = new MenuCommand(SolutionItemActiveBackupCommandCallback, SolutionItemActiveBackupCommandID);
                mcs.AddCommand(SolutionItemActiveMenuItem);
                // Create the command for the menu item.
                CommandID SolutionMultiActiveBackupCommandID = new CommandID(GuidList.TORTALIXActiveBackupCmdSet, (int)PkgCmdIDList.SolutionMultiItemActiveBackupCommand);
                MenuCommand SolutionMultiActiveMenuItem = new MenuCommand(SolutionMultiItemActiveBackupCommandCallback, SolutionMultiActiveBackupCommandID);
                mcs.AddCommand(SolutionMultiActiveMenuItem);
                // Create the command for the menu item.
                CommandID CodeEditorActiveBackupCommandID = new CommandID(GuidList.TORTALIXActiveBackupCmdSet, (int)PkgCmdIDList.CodeEditorActiveBackupCommand);
                // Code and XAML editor commands share one handler, which backs up only the first
                // selected item.
                MenuCommand CodeEditorActiveMenuItem = new MenuCommand(CodeEditorActiveBackupCommandCallback, CodeEditorActiveBackupCommandID);
                mcs.AddCommand(CodeEditorActiveMenuItem);
                // Create the command for the menu item.
                CommandID XamlEditorActiveBackupCommandID = new CommandID(GuidList.TORTALIXActiveBackupCmdSet, (int)PkgCmdIDList.XamlEditorActiveBackupCommand);
                MenuCommand XamlEditorActiveMenuItem = new MenuCommand(XamlEditorActiveBackupCommandCallback, XamlEditorActiveBackupCommandID);
                mcs.AddCommand(XamlEditorActiveMenuItem);
            }
        }

        #endregion

        /////////////////////////////////////////////////////////////////////////////
        // Menu Item Callbacks

        private void ToolsMenuActiveBackupCommandCallback(object sender, EventArgs e) {
            // Opens the backup tool's main window instead of passing any files.
            RunTORTALIXActiveBackupCmd("-ShowMainWindow");
        }

        private void SolutionItemActiveBackupCommandCallback(object sender, EventArgs e) {
            // Backs up all selected items in one call.
            ActiveBackupFiles();
        } // SolutionItemActiveBackupCommandCallback

        private void SolutionMultiItemActiveBackupCommandCallback(object sender, EventArgs e) {
            ActiveBackupFiles();
        } // SolutionMultiItemActiveBackupCommandCallback

        private void CodeEditorActiveBackupCommandCallback(object sender, EventArgs e) {
            CodeEditorActiveBackup();
        } // CodeEditorActiveBackupCommandCallback

        private void XamlEditorActiveBackupCommandCallback(object sender, EventArgs e) {
            CodeEditorActiveBackup();
        } // XamlEditorActiveBackupCommandCallback

        private void CodeEditorActiveBackup() {
            // Uses only the first selected item and its first file name; SelectedItems is 1-based,
            // so index 1 is the first entry.
            RunTORTALIXActiveBackupCmd("-OpenArchiveForFile=\"" + _applicationObject.SelectedItems.Item(1).ProjectItem.get_FileNames(1) + "\"");
        } // CodeEditorActiveBackup

        private void ActiveBackupFiles() {
            StringBuilder Files;

            Files = new StringBuilder();
            // Each selected item contributes its first file name followed by a semicolon, so two
            // files give "a.cs;b.cs;".
            foreach (SelectedItem item in _applicationObject.SelectedItems) {
                Files.Append(item.ProjectItem.get_FileNames(1) + ";");
            }
            if (Files.Length > 0) {
                // Drops the trailing semicolon so the list ends with the last file name; an empty
                // selection skips the call entirely.
                Files.Length--;
                // The whole semicolon-separated list is wrapped in one pair of quotes, so paths
                // with spaces stay a single argument.
                RunTORTALIXActiveBackupCmd("-OpenArchiveForFile=\"" + Files + "\"");
            }
        }

        private void RunTORTALIXActiveBackupCmd(string CommandLine) {
            string InstallLocation;

            // A null result means the registry value is missing or not a string, and is treated as
            // the tool not being installed.
            InstallLocation = TORTALIXActiveBackupInstalled();
            if (InstallLocation == null) {
                if (System.Windows.Forms.MessageBox.Show("TORTALIX Active Backup does not appear to be installed.  " +
                  "Do you want do download it now?", "Error", 
                  System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes) {
                    // Opens the download page through the shell's URL association rather than
                    // starting a program directly.
                    FileTools.RunFile("http://www.backup-vendor.example/active-backup-download.htm");
                }
            }
            else {
                Process P;
                P = new Process();
                // The command-line tool is expected beside the installed file whose path the
                // registry value holds, not at that path itself.
                P.StartInfo.FileName = Path.Combine(Path.GetDirectoryName(InstallLocation), "TORTALIXActiveBackupCmd.exe");
                P.StartInfo.Arguments = CommandLine;
                P.StartInfo.CreateNoWindow = true;
                P.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // Shell execute is off so that the tool starts with no window. The package does not
                // wait for it, so its output is not redirected into pipes that nothing reads.
                P.StartInfo.UseShellExecute = false;
                P.StartInfo.RedirectStandardError = false;
                P.StartInfo.RedirectStandardOutput = false;
                // Exit code and output are never read, so failures inside the tool go unreported
                // here.
                P.Start();
                P.Dispose();
            }
        }

        private string TORTALIXActiveBackupInstalled() {
            // Reads the machine-wide registry hive; the value names the installed backup program's
            // location.
            return Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\TORTALIX Software\Installed", "TORTALIXActiveBackup", null) as string;
        }
    }
}
