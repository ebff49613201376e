/*
 * Maps folder paths to the file paths they contain, with every read and write taken under one lock
 * so several threads can read and add entries. Besides the totals and the indexer, it returns its
 * folder paths sorted by descending path depth. FolderDeleter uses that order to reach children
 * before their parents.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Welbetor.IA.daltaRix.ChronusENG.IO;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Delete
{
    /// <summary>
    /// フォルダ/ファイルのペアを小フォルダから順番に取得するクラス
    /// </summary>
    public class FolderAndFiles
    {
        /// <summary>
        /// Keys use the default string comparer, so paths that differ only in case are separate
        /// entries.
        /// </summary>
        private readonly IDictionary<string, IEnumerable<string>> folder2Files = new Dictionary<string, IEnumerable<string>>();
        /// <summary>
        /// A private lock object guarding folder2Files in every member.
        /// </summary>
        private readonly object lockObject = new object();

        /// <summary>
        /// 保有しているファイルの数を取得します。
        /// </summary>
        public int FileCount
        {
            get
            {
                lock (lockObject)
                {
                    // Sums the lengths of all file lists, enumerating each list under the lock;
                    // e.g. lists of 2 and 3 files give 5.
                    return this.folder2Files.Values.Sum(files => files.Count());
                }
            }
        }

        /// <summary>
        /// 保有しているフォルダの数を取得します。
        /// </summary>
        public int FolderCount
        {
            get
            {
                lock (lockObject)
                {
                    // Number of distinct folder keys.
                    return this.folder2Files.Keys.Count();
                }
            }
        }

        /// <summary>
        /// フォルダ情報へのインデクサを取得/設定します。
        /// </summary>
        /// <param name="folder">フォルダパス</param>
        /// <value>フォルダ内のファイルパスの列挙</value>
        /// <exception cref="System.ArgumentNullException">引数値がnullの場合。</exception>
        public IEnumerable<string> this[string folder]
        {
            get
            {
                lock (lockObject)
                {
                    // An unknown folder makes the dictionary throw KeyNotFoundException.
                    return this.folder2Files[folder];
                }
            }
            set
            {
                lock (lockObject)
                {
                    // Setting an existing folder replaces its file list rather than merging with
                    // it.
                    this.folder2Files[folder] = value;
                }
            }
        }

        /// <summary>
        /// 所持するフォルダパスであるかを判定します。
        /// </summary>
        /// <returns>所持するフォルダパスであればtrue</returns>
        /// <exception cref="System.ArgumentNullException">引数値がnullの場合。</exception>
        public bool ContainsKey(string folder)
        {
            lock (lockObject)
            {
                return this.folder2Files.ContainsKey(folder);
            }
        }

        /// <summary>
        /// 所持するフォルダパスを深さ優先リストとして返します。
        /// </summary>
        /// <returns>深さ優先で表現されたフォルダパスリスト。</returns>
        public IEnumerable<string> GetFoldersByDepth()
        {
            lock (lockObject)
            {
                // Deeper paths come first. For "C:\a", "C:\a\b" and "C:\a\b\c", the order is c, b,
                // a when GetPathDepth grows with each segment.
                return this.folder2Files.Keys.OrderByDescending(x => x.GetPathDepth());
            }
        }
    }
}
