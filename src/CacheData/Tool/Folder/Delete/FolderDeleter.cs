/*
 * Deletes a set of folders with all their contents and reports progress for each one. Delete
 * orders the targets deepest first. For each target, DeleteFolder explores the whole subtree into
 * a FolderAndFiles map and removes files and then folders from the bottom up. A failure inside one
 * target stops work on that target only; Delete logs it, continues with the rest, and throws
 * CacheDataCleanupToolException at the end if any target was not fully deleted.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using Welbetor.IA.daltaRix.ChronusENG.IO;
using Welbetor.IA.daltaRix.ChronusENG.Log;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Delete
{
    /// <summary>
    /// フォルダを削除するクラス。
    /// </summary>
    public class FolderDeleter : IFolderDeleter
    {
        private readonly ILogger logger;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FolderDeleter()
        {
            // The logger is obtained per instance.
            this.logger = LoggerManager.Instance.GetLoggerByObject(this);
        }

        /// <summary>
        /// フォルダ群を削除します。
        /// </summary>
        /// <param name="targetFolders">削除対象フォルダ群</param>
        /// <param name="progress">進捗</param>
        /// <returns>正常に削除できたフォルダ群</returns>
        /// <exception cref="System.ArgumentNullException">引数値がnullの場合。</exception>
        public IEnumerable<string> Delete(IEnumerable<string> targetFolders, IProgress<CleanupProgress> progress)
        {
            // Both arguments are required. progress is called once per target, and once more if
            // any target failed.
            ArgumentChecker.CheckNull(targetFolders, nameof(targetFolders));
            ArgumentChecker.CheckNull(progress, nameof(progress));

            // Logs every target, each on its own indented line, before anything is removed.
            logger.Debug(
                "Delete the following folders:" + Environment.NewLine + string.Join(
                    Environment.NewLine,
                    targetFolders.Select(x => "    " + x)));

            // 進捗表示用
            var amountOfTargetFolder = targetFolders.Count();
            // Counts attempted targets for progress, whether or not they succeeded.
            var deletedFolderCount = 0;

            // Only targets whose whole subtree was removed are added here and returned.
            var deletedFolders = new List<string>();

            // Collects the message lines for the current target; they are handed to the progress
            // report and emptied after it.
            var buf = new List<string>();

            // フォルダ単位に削除を試みる
            foreach (var targetFolder in GetFoldersByDepth(targetFolders))
            {
                // Example with targets C:\x and C:\x\y: C:\x\y is deleted first, then C:\x, with
                // progress reports of 1 of 2 and 2 of 2.
                try
                {
                    // フォルダを削除
                    DeleteFolder(targetFolder);
                    // Reached only when DeleteFolder returned without throwing.
                    deletedFolders.Add(targetFolder);

                    buf.Add(string.Format(CultureInfo.InvariantCulture, "Deleted the folder '{0}'.", targetFolder));
                }
                catch (Exception ex)
                {
                    // 失敗したとしても処理を続ける
                    buf.Add(string.Format(CultureInfo.InvariantCulture, "Failed to delete the folder '{0}'.", targetFolder));
                    // The exception message follows on its own line, prefixed with a dash.
                    buf.Add(string.Format(CultureInfo.InvariantCulture, "-{0}", ex.Message));

                    logger.Warn("Failed to delete folder. {0}, {1}", targetFolder, ex.Message);
                }

                // The counter is incremented before the report, so the first report carries 1.
                progress.Report(new CleanupProgress(buf, ++deletedFolderCount, amountOfTargetFolder));
                buf.Clear();
            }

            // 削除に失敗したものがあったら例外スロー
            if (amountOfTargetFolder != deletedFolders.Count())
            {
                // A final report at full count carries the summary message before the exception is
                // thrown.
                progress.Report(new CleanupProgress("Some files/folders could not be deleted.", amountOfTargetFolder, amountOfTargetFolder));

                // Thrown after all targets were tried. Partial deletions stay done, and the list
                // of successful targets is not returned.
                throw new CacheDataCleanupToolException(
                    ErrorCodeDetailMaintenanceTools.CacheDataFolderDeleteError,
                    "Some files/folders could not be deleted.");
            }

            return deletedFolders;
        }

        /// <summary>
        /// 削除対象フォルダ情報(フォルダ部分のみ)を深さ優先で取得します。
        /// </summary>
        /// <param name="targetFolders">削除対象フォルダ群</param>
        /// <returns>削除対象フォルダ(フォルダ部分のみ)を深さ優先でソートした結果</returns>
        private static IEnumerable<string> GetFoldersByDepth(IEnumerable<string> targetFolders)
        {
            // Targets are loaded as keys with empty file lists only to reuse the depth ordering; a
            // repeated path becomes one key.
            var foldersInfo = new FolderAndFiles();
            foreach (var x in targetFolders)
            {
                foldersInfo[x] = new string[0];
            }

            return foldersInfo.GetFoldersByDepth();
        }

        /// <summary>
        /// 所定フォルダを削除する。
        /// </summary>
        /// <param name="targetFolder">削除対象フォルダ</param>
        private void DeleteFolder(string targetFolder)
        {
            // Exploration failures are wrapped as IOException, so the caller's handler records
            // them like delete failures.
            FolderAndFiles targetFolderInfo;
            try
            {
                targetFolderInfo = Explore(new List<string>() { targetFolder });
            }
            catch (Exception ex)
            {
                logger.Warn(string.Format(CultureInfo.InvariantCulture, "Failed to explore '{0}'", targetFolder), ex);
                throw new IOException(string.Format(CultureInfo.InvariantCulture, "Access to the path '{0}' is denied.", targetFolder), ex);
            }

            // フォルダを、下位の階層から順次削除する（親フォルダから先に削除しようとすると、IO.IOException (フォルダが空でない) が発生する為）
            foreach (var folderName in targetFolderInfo.GetFoldersByDepth())
            {
                // Files of each folder are removed before the folder itself, because a folder must
                // be empty to be deleted.
                var filesName = targetFolderInfo[folderName];

                // フォルダ内のファイルを削除する
                foreach (var fileName in filesName)
                {
                    try
                    {
                        FileAccessor.DeleteFile(fileName);
                    }
                    catch (Exception ex)
                    {
                        logger.Warn(string.Format(CultureInfo.InvariantCulture, "Failed to delete file '{0}'", fileName), ex);
                        // The first file that cannot be deleted aborts the whole target, leaving
                        // the rest of its subtree in place.
                        throw new IOException(string.Format(CultureInfo.InvariantCulture, "Access to the path '{0}' is denied.", fileName), ex);
                    }
                }

                // 空になったフォルダを削除する
                try
                {
                    // Runs only after every file in this folder was deleted; deeper folders were
                    // already removed by earlier iterations.
                    DirectoryAccessor.DeleteFolder(folderName, 3);
                }
                catch (Exception ex)
                {
                    logger.Warn(string.Format(CultureInfo.InvariantCulture, "Failed to delete folder '{0}'", folderName), ex);
                    throw new IOException(string.Format(CultureInfo.InvariantCulture, "Access to the path '{0}' is denied.", folderName), ex);
                }
            }
        }

        /// <summary>
        /// 所定のフォルダ内のフォルダ・ファイル情報を再帰的に取得します。
        /// </summary>
        /// <param name="targetFolders">フォルダパス</param>
        /// <returns>フォルダ/ファイル情報</returns>
        private static FolderAndFiles Explore(IEnumerable<string> targetFolders)
        {
            // A fresh map is created per call, so entries never carry over between targets.
            var folder2Files = new FolderAndFiles();

            foreach (var targetFolder in targetFolders)
            {
                ExploreRecursive(folder2Files, targetFolder);
            }

            return folder2Files;
        }

        /// <summary>
        /// 構成を再帰的に取得します。
        /// </summary>
        /// <param name="folder2Files">フォルダ/ファイル情報</param>
        /// <param name="folder">フォルダパス</param>
        private static void ExploreRecursive(FolderAndFiles folder2Files, string folder)
        {
            // 無ければファイル情報を取る
            if (!folder2Files.ContainsKey(folder))
            {
                // Files are read only the first time a folder is seen; a repeat visit still walks
                // its subfolders.
                folder2Files[folder] = DirectoryAccessor.GetFilesInTopDirectory(folder);
            }

            // 再帰的に取得する
            foreach (var subFolder in DirectoryAccessor.GetDirectoriesInTopDirectory(folder).AsParallel())
            {
                // Enumerating the ParallelQuery with foreach runs this body on the calling thread,
                // one subfolder at a time. The map's lock still guards each access.
                ExploreRecursive(folder2Files, subFolder);
            }
        }
    }
}
