/*
 * Maps an exception from an optimization run to a category. It checks the exception's type in a
 * fixed order and, for lock and service exceptions, its ErrorCode. The type tests use is and as,
 * so subclasses of each listed type match too. Anything unmatched, including a null argument,
 * yields None.
 */
using System;
using Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.Common;
using Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.SystemDesign.BusinessFunction;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Optimize
{
    public static class CacheDataOptimizeErrorCategorizer
    {
        public static CacheDataOptimizeErrorCategory GetCategory(Exception exp)
        {
            // A timeout is counted as the project being in use by another user.
            if (exp is TimeoutException)
            {
                return CacheDataOptimizeErrorCategory.SystemProjectIsUsedByTheOtherUser;
            }

            {
                // For both lock exception types, an access-permission code means the project
                // cannot be reached; any other code is treated as the project being held by
                // another user.
                var e = exp as VPProjectLockException;
                if (e != null)
                {
                    if (e.ErrorCode.Equals(ErrorCodeSystemProject.VPProjectAccessPermission))
                    {
                        return CacheDataOptimizeErrorCategory.CannotBeAccessed;
                    }
                    return CacheDataOptimizeErrorCategory.SystemProjectIsUsedByTheOtherUser;
                }
            }


            {
                var e = exp as RSProjectLockException;
                if (e != null)
                {
                    if (e.ErrorCode.Equals(ErrorCodeSystemProject.RSProjectAccessPermission))
                    {
                        return CacheDataOptimizeErrorCategory.CannotBeAccessed;
                    }
                    return CacheDataOptimizeErrorCategory.SystemProjectIsUsedByTheOtherUser;
                }
            }

            {
                // A ServiceException whose code matches none of the three checks falls through to
                // None, the same as an unknown exception type.
                var e = exp as CacheData.ServiceException;
                if (e != null)
                {
                    if (e.ErrorCode.Equals(ErrorCodeDetailServerServiceRevisionService.WorkingCopyCannotBeAccessed))
                    {
                        return CacheDataOptimizeErrorCategory.CannotBeAccessed;
                    }

                    if (e.ErrorCode.Equals(ErrorCodeDetailServerServiceRevisionService.WorkingCopyPathIsInvalidFormat))
                    {
                        return CacheDataOptimizeErrorCategory.InvalidFormat;
                    }

                    if (e.ErrorCode.Equals(ErrorCodeDetailServerServiceRevisionService.NotWorkingCopyFolder))
                    {
                        return CacheDataOptimizeErrorCategory.NotWorkingCopyFolder;
                    }

                }
            }

            return CacheDataOptimizeErrorCategory.None;
        }
    }
}
