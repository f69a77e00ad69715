/*
 * Holds the package GUID and the command-set GUID as string constants, so attributes can use them.
 */
using System;

namespace ValsaZo.LantaVan {
    internal static class GuidList {
        public const string LantaVanPkgString = "0170b239-5af1-46ce-87e7-d9fb115e59e2";
        public const string TORTALIXActiveBackupCmdSetString = "e1b165bc-30bf-4814-b1d2-1f74b86be23c";

        /// <summary>
        /// Parsed once and paired with each command number to build its CommandID.
        /// </summary>
        public static readonly Guid TORTALIXActiveBackupCmdSet = new Guid(TORTALIXActiveBackupCmdSetString);
    };
}
