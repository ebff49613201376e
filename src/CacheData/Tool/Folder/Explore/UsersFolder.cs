/*
 * Root of the cleanup tree. It scans the folder that holds user profiles and keeps the profiles
 * that have an AD Suite folder with at least one host folder, optionally limited to a given list
 * of profile paths. The constructor builds the upper-cased allow-list, works out the relative
 * AppData\Local path from the current user's profile, and then runs Explore. Explore stores a
 * deferred query that creates a UserFolder per match, drops those without hosts and sorts by name;
 * each read of ChidlEntries runs it again.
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
    /// ユーザーフォルダ一覧を表すクラス
    /// </summary>
    public class UsersFolder : IFolderEntry
    {
        private readonly string rootFolderPath; // C:\Users
        private readonly string appDataLocalPath; // AppData\Local
        /// <summary>
        /// Stored upper-cased so membership is tested without regard to case; an empty set means no
        /// filtering.
        /// </summary>
        private readonly HashSet<string> capitalUserProfilePaths; // 大文字のユーザーフォルダ
        /// <summary>
        /// A deferred query set by Explore; it is never null once the constructor returns.
        /// </summary>
        private IEnumerable<UserFolder> userFolders;

        /// <summary>
        /// フォルダ名を取得します。
        /// </summary>
        public string Name
        {
            get
            {
                return Path.GetFileName(rootFolderPath);
            }
        }

        /// <summary>
        /// フォルダの絶対パスを取得します。
        /// </summary>
        public string AbsolutePath
        {
            get
            {
                return rootFolderPath;
            }
        }

        /// <summary>
        /// ノードの種類を取得します。
        /// </summary>
        public NodeKind NodeKind
        {
            get
            {
                return NodeKind.Users;
            }
        }

        /// <summary>
        /// 親フォルダエントリを取得します。
        /// </summary>
        public IFolderEntry ParentEntry
        {
            get
            {
                // A null parent marks this entry as the top of the tree.
                return null;
            }
        }

        /// <summary>
        /// 子フォルダエントリリストを取得します。
        /// </summary>
        public IEnumerable<IFolderEntry> ChidlEntries
        {
            get
            {
                return userFolders;
            }
        }

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="rootFolderPath">ユーザーフォルダが格納されているフォルダのパス(e.g. C:\Users)</param>
        /// <exception cref="System.ArgumentException">rootFolderPath 空文字()の場合。</exception>
        /// <exception cref="System.ArgumentNullException">rootFolderPath 引数値がnullの場合。</exception>
        public UsersFolder(string rootFolderPath) : this(rootFolderPath, new string[0])
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="rootFolderPath">ユーザーフォルダが格納されているフォルダのパス(e.g. C:\Users)</param>
        /// <exception cref="System.ArgumentException">rootFolderPath 空文字()の場合。</exception>
        /// <exception cref="System.ArgumentNullException">rootFolderPath 引数値がnullの場合。</exception>
        /// <exception cref="System.ArgumentNullException">uerProfilePaths 引数値がnullの場合。</exception>
        public UsersFolder(string rootFolderPath, IEnumerable<string> uerProfilePaths)
        {
            // The root path must be non-empty. The profile list must be non-null but may be empty.
            ArgumentChecker.CheckNullOrEmpty(rootFolderPath, nameof(rootFolderPath));
            ArgumentChecker.CheckNull(uerProfilePaths, nameof(uerProfilePaths));

            this.rootFolderPath = rootFolderPath;
            this.capitalUserProfilePaths = new HashSet<string>(uerProfilePaths.Select(x => x.ToUpper()));

            // localApplicationPath は AppData\Local → UserProfile のパスとつなげると
            // C:\Users\username\AppData\Local とかになる
            var localApplicationPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var userProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            this.appDataLocalPath = localApplicationPath.Replace(userProfilePath, "").Trim(Path.DirectorySeparatorChar);

            // Explore must run after appDataLocalPath and the allow-list are set, since it reads
            // both.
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
            return new NodeModel(this, parent);
        }

        /// <summary>
        /// ユーザーフォルダのルートフォルダパス(e.g. C:\Users)を取得します。
        /// </summary>
        /// <returns>ユーザーフォルダが格納されているフォルダのパス(e.g. C:\Users)</returns>
        public static string GetRootFolderPath()
        {
            var userProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            return Path.GetDirectoryName(userProfilePath);
        }

        /// <summary>
        /// ユーザーフォルダのエクスプローラ情報を取得します。
        /// </summary>
        public void Explore()
        {
            // AD Suite フォルダ
            var adSuitePath = Path.Combine(appDataLocalPath, ClientDefinition.ClientDataFolderName);

            // Lists the root's immediate subfolders and filters them first by the optional
            // allow-list, then by presence of the AD Suite folder. Survivors become UserFolder
            // entries, those with no host folders are dropped, and the rest are sorted by folder
            // name. The query is deferred, so all of this, including each UserFolder's own scan,
            // runs again every time ChidlEntries is enumerated.
            this.userFolders =
                DirectoryAccessor.GetDirectoriesInTopDirectory(rootFolderPath)
                                 .Where(x =>
                                  {
                                      // UserProfilePaths が指定されていて、候補に無い場合は除外
                                      if (0 < this.capitalUserProfilePaths.Count() && !this.capitalUserProfilePaths.Contains(x.ToUpper()))
                                      {
                                          // With a non-empty list, x is compared upper-cased as a
                                          // whole path, so entries must be given in the same
                                          // full-path form as x to match.
                                          return false;
                                      }
                                      // x = UserProfile フォルダのパス
                                      if (!DirectoryAccessor.Exists(Path.Combine(x, adSuitePath)))
                                      {
                                          // The checked path is x combined with AppData\Local plus
                                          // ClientDefinition.ClientDataFolderName. Profiles
                                          // without it are skipped before any UserFolder is built.
                                          return false;
                                      }

                                      return true;
                                  })
                                 .Select(x => new UserFolder(this, x, Path.Combine(x, adSuitePath)))
                                 .Where(x => 0 < x.ChidlEntries.Count())
                                 .OrderBy(x => x.Name);
        }
        #endregion
    }
}
