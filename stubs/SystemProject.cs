// Stand-in for the ChronusENG system project services (VP and RS). A project folder that holds a Repository
// folder is a registered system project; it is locked by a lock file in it, created exclusively.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using Welbetor.IA.daltaRix.ChronusENG.Services.Revision;
using Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.Common;
using Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.SystemDesign.BusinessFunction;
using Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.SystemDesign.BusinessFunction.VP;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.Common
{
    /// <summary>
    /// Error codes of the system projects.
    /// </summary>
    public static class ErrorCodeSystemProject
    {
        public static readonly ErrorCode VPProjectAccessPermission = new ErrorCode("SystemProject.VPProjectAccessPermission");

        public static readonly ErrorCode RSProjectAccessPermission = new ErrorCode("SystemProject.RSProjectAccessPermission");

        public static readonly ErrorCode ProjectLockedByTheOtherUser = new ErrorCode("SystemProject.ProjectLockedByTheOtherUser");
    }
}

namespace Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.SystemDesign.BusinessFunction
{
    /// <summary>
    /// Checks and locks a VP system project.
    /// </summary>
    public interface IVPProjectDataService
    {
        void CheckRegisteredProject(string projectFolderPath);

        void LockProject(string projectFolderPath);

        void UnlockProject();
    }

    /// <summary>
    /// Checks and locks an RS system project.
    /// </summary>
    public interface IRSProjectDataService
    {
        void CheckRegisteredProject(string projectFolderPath);

        void LockProject(string projectFolderPath);

        void UnlockProject(string projectFolderPath);
    }

    /// <summary>
    /// A VP system project could not be locked.
    /// </summary>
    [Serializable]
    public class VPProjectLockException : ChronusException
    {
        public VPProjectLockException(ErrorCode errorCode, string msg, Exception inner) : base(errorCode, msg, inner) { }

        protected VPProjectLockException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// An RS system project could not be locked.
    /// </summary>
    [Serializable]
    public class RSProjectLockException : ChronusException
    {
        public RSProjectLockException(ErrorCode errorCode, string msg, Exception inner) : base(errorCode, msg, inner) { }

        protected RSProjectLockException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

namespace Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.SystemDesign.BusinessFunction.VP
{
    /// <summary>
    /// What a lock file holds: who locked the project, where and when.
    /// </summary>
    public class LockFileContents
    {
        private readonly string text;

        private LockFileContents(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// Creates the contents for this user on this machine now.
        /// </summary>
        public static LockFileContents Create()
        {
            return new LockFileContents(string.Format(CultureInfo.InvariantCulture, "User={0}{3}Machine={1}{3}Time={2:O}{3}",
                Environment.UserName, Environment.MachineName, DateTime.Now, Environment.NewLine));
        }

        public override string ToString()
        {
            return this.text;
        }
    }
}

namespace Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.SystemDesign.DataAccess
{
    /// <summary>
    /// Checks, locks and unlocks a system project folder.
    /// </summary>
    public abstract class SystemProjectDataService
    {
        public const string LockFileName = "SystemProject.lock";

        private readonly ErrorCode accessPermission;

        protected SystemProjectDataService(ErrorCode accessPermission)
        {
            this.accessPermission = accessPermission;
        }

        /// <exception cref="ChronusException">The folder holds no Repository folder.</exception>
        public void CheckRegisteredProject(string projectFolderPath)
        {
            if (!Directory.Exists(Path.Combine(projectFolderPath, WorkingFolderFileConstants.RepositoryFolderName)))
            {
                throw new ChronusException(null, "The folder is not a registered system project: " + projectFolderPath, null);
            }
        }

        /// <summary>
        /// Creates the lock file exclusively and writes the contents in it.
        /// </summary>
        protected void Lock(string projectFolderPath, LockFileContents contents)
        {
            try
            {
                using (var writer = new StreamWriter(new FileStream(Path.Combine(projectFolderPath, LockFileName), FileMode.CreateNew, FileAccess.Write, FileShare.None)))
                {
                    writer.Write(contents);
                }
            }
            catch (UnauthorizedAccessException e)
            {
                throw this.CreateLockException(this.accessPermission, "Access to the system project is denied: " + projectFolderPath, e);
            }
            catch (IOException e)
            {
                throw this.CreateLockException(ErrorCodeSystemProject.ProjectLockedByTheOtherUser, "The system project is locked by the other user: " + projectFolderPath, e);
            }
        }

        protected static void Unlock(string projectFolderPath)
        {
            File.Delete(Path.Combine(projectFolderPath, LockFileName));
        }

        protected abstract ChronusException CreateLockException(ErrorCode errorCode, string msg, Exception inner);
    }

    /// <summary>
    /// The VP system project service: it unlocks the project that it locked.
    /// </summary>
    public class VPProjectDataService : SystemProjectDataService, IVPProjectDataService
    {
        private readonly LockFileContents lockFileContents;
        private string lockedProjectFolderPath;

        public VPProjectDataService(LockFileContents lockFileContents) : base(ErrorCodeSystemProject.VPProjectAccessPermission)
        {
            this.lockFileContents = lockFileContents;
        }

        public void LockProject(string projectFolderPath)
        {
            this.Lock(projectFolderPath, this.lockFileContents);
            this.lockedProjectFolderPath = projectFolderPath;
        }

        public void UnlockProject()
        {
            Unlock(this.lockedProjectFolderPath);
        }

        protected override ChronusException CreateLockException(ErrorCode errorCode, string msg, Exception inner)
        {
            return new VPProjectLockException(errorCode, msg, inner);
        }
    }

    /// <summary>
    /// The RS system project service.
    /// </summary>
    public class RSProjectDataService : SystemProjectDataService, IRSProjectDataService
    {
        public RSProjectDataService() : base(ErrorCodeSystemProject.RSProjectAccessPermission)
        {
        }

        public void LockProject(string projectFolderPath)
        {
            this.Lock(projectFolderPath, LockFileContents.Create());
        }

        public void UnlockProject(string projectFolderPath)
        {
            Unlock(projectFolderPath);
        }

        protected override ChronusException CreateLockException(ErrorCode errorCode, string msg, Exception inner)
        {
            return new RSProjectLockException(errorCode, msg, inner);
        }
    }
}
