// Stand-in for the ChronusENG platform's error codes: the codes that CacheDataCleanupTool names.
using System;

namespace Welbetor.IA.daltaRix.ChronusENG
{
    /// <summary>
    /// An error code, compared by its value.
    /// </summary>
    public sealed class ErrorCode : IEquatable<ErrorCode>
    {
        private readonly string code;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="code">The code</param>
        public ErrorCode(string code)
        {
            this.code = code;
        }

        public bool Equals(ErrorCode other)
        {
            return other != null && this.code == other.code;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as ErrorCode);
        }

        public override int GetHashCode()
        {
            return this.code.GetHashCode();
        }

        public override string ToString()
        {
            return this.code;
        }
    }

    /// <summary>
    /// Error codes of the maintenance tools.
    /// </summary>
    public static class ErrorCodeDetailMaintenanceTools
    {
        public static readonly ErrorCode ShowHelpError = new ErrorCode("MaintenanceTools.ShowHelpError");

        public static readonly ErrorCode ExploreProcessStartError = new ErrorCode("MaintenanceTools.ExploreProcessStartError");

        public static readonly ErrorCode UserFolderExploreError = new ErrorCode("MaintenanceTools.UserFolderExploreError");

        public static readonly ErrorCode ADProjectRetriveError = new ErrorCode("MaintenanceTools.ADProjectRetriveError");

        public static readonly ErrorCode CacheDataFolderDeleteError = new ErrorCode("MaintenanceTools.CacheDataFolderDeleteError");

        public static readonly ErrorCode CacheDataFolderOptimizeError = new ErrorCode("MaintenanceTools.CacheDataFolderOptimizeError");
    }

    /// <summary>
    /// Error codes of the revision service.
    /// </summary>
    public static class ErrorCodeDetailServerServiceRevisionService
    {
        public static readonly ErrorCode WorkingCopyCannotBeAccessed = new ErrorCode("RevisionService.WorkingCopyCannotBeAccessed");

        public static readonly ErrorCode WorkingCopyPathIsInvalidFormat = new ErrorCode("RevisionService.WorkingCopyPathIsInvalidFormat");

        public static readonly ErrorCode NotWorkingCopyFolder = new ErrorCode("RevisionService.NotWorkingCopyFolder");
    }
}
