/*
 * Represents one user's profile folder in the cleanup tree. Its children are the host folders
 * under that user's AD Suite folder that contain a Working subfolder. The constructor checks its
 * paths and runs Explore at once, so children are available right after construction. Explore
 * stores a deferred LINQ query, so each read of ChidlEntries lists the directory again and builds
 * new HostFolder objects.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Welbetor.IA.daltaRix.ChronusENG.IO;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Explore
{
    /// <summary>
    /// ユーザーフォルダを表すクラス
    /// </summary>
    public class UserFolder : IFolderEntry
    {
        private readonly IFolderEntry parentEntry; // 親のフォルダエントリ
        /// <summary>
        /// Holds an unevaluated query; it is never null once the constructor has run.
        /// </summary>
        private IEnumerable<HostFolder> hostsContainWorking; // Working フォルダが下位にあるホスト一覧
        private readonly string userProfilePath; // C:\Users\username
        private readonly string adSuiteFolderPath; // C:\Users\username\AppData\Local\Welbetor

        /// <summary>
        /// フォルダ名を取得します。
        /// </summary>
        public string Name
        {
            get
            {
                return Path.GetFileName(userProfilePath);
            }
        }

        /// <summary>
        /// フォルダの絶対パスを取得します。
        /// </summary>
        public string AbsolutePath
        {
            get
            {
                return userProfilePath;
            }
        }

        /// <summary>
        /// ノードの種類を取得します。
        /// </summary>
        public NodeKind NodeKind
        {
            get
            {
                // The kind is fixed here rather than passed in as SubFolder's is.
                return NodeKind.User;
            }
        }

        /// <summary>
        /// 親フォルダエントリを取得します。
        /// </summary>
        public IFolderEntry ParentEntry
        {
            get
            {
                return parentEntry;
            }
        }

        /// <summary>
        /// 子フォルダエントリリストを取得します。
        /// </summary>
        public IEnumerable<IFolderEntry> ChidlEntries
        {
            get
            {
                return hostsContainWorking;
            }
        }

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parentEntry">親のフォルダエントリ</param>
        /// <param name="userProfilePath">UserProfileフォルダが存在するパス(e.g. C:\Users\username)</param>
        /// <param name="adSuiteFolderPath">AD Suiteのフォルダが存在するパス(e.g. C:\Users\username\AppData\Local\Welbetor)</param>
        /// <exception cref="System.ArgumentNullException">parentEntry 引数値がnullの場合。</exception>
        /// <exception cref="System.ArgumentNullException">userProfilePath 引数値がnullの場合。</exception>
        /// <exception cref="System.ArgumentException">userProfilePath 空文字()の場合。</exception>
        /// <exception cref="System.ArgumentNullException">adSuiteFolderPath 引数値がnullの場合。</exception>
        /// <exception cref="System.ArgumentException">adSuiteFolderPath 空文字()の場合。</exception>
        public UserFolder(IFolderEntry parentEntry, string userProfilePath, string adSuiteFolderPath)
        {
            // All three arguments are required, and empty paths are rejected as well as null ones.
            ArgumentChecker.CheckNull(parentEntry, nameof(parentEntry));
            ArgumentChecker.CheckNullOrEmpty(userProfilePath, nameof(userProfilePath));
            ArgumentChecker.CheckNullOrEmpty(adSuiteFolderPath, nameof(adSuiteFolderPath));

            this.parentEntry = parentEntry;
            this.userProfilePath = userProfilePath;
            this.adSuiteFolderPath = adSuiteFolderPath;

            // Explore is called last because it reads adSuiteFolderPath, which must already be
            // set.
            this.Explore();
        }
        #endregion

        #region public メソッド
        /// <summary>
        /// NodeModelを作成します。
        /// </summary>
        /// <param name="parent">親Model</param>
        /// <returns>NodeModelのインスタンス</returns>
        public INodeModel CreateNodeModel(INodeModel parent)
        {
            // A plain NodeModel is created with this entry and the given parent.
            return new NodeModel(this, parent);
        }

        /// <summary>
        /// ユーザーフォルダのエクスプローラ情報を取得します。
        /// </summary>
        public void Explore()
        {
            // Keeps each immediate subfolder of the AD Suite folder that has a "Working" child;
            // e.g. ...\Welbetor\srv01 is kept when ...\Welbetor\srv01\Working exists. Calling
            // Explore again replaces the query, and nothing is read from disk until the result is
            // enumerated.
            hostsContainWorking =
                DirectoryAccessor.GetDirectoriesInTopDirectory(adSuiteFolderPath)
                                 .Where(x => DirectoryAccessor.Exists(Path.Combine(x, "Working")))
                                 .Select(x => new HostFolder(this, x));
        }
        #endregion
    }
}
