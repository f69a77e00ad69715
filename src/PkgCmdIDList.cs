/*
 * Numbers the five menu commands within the command set; the package casts each to int and pairs
 * it with the command-set GUID.
 */
namespace ValsaZo.LantaVan
{
    static class PkgCmdIDList
    {
        public const uint ToolsMenuActiveBackupCommand = 256;
        public const uint SolutionItemActiveBackupCommand = 258;
        public const uint SolutionMultiItemActiveBackupCommand = 260;
        public const uint CodeEditorActiveBackupCommand = 262;
        public const uint XamlEditorActiveBackupCommand = 264;
    };
}
