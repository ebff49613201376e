/*
 * Asks the AD Server for its registered projects and returns them as a map from ProjectId to
 * project name. The public Retrive turns a host-name folder path into the server host name and the
 * path of its Working subfolder. The private overload then opens a session through the injected
 * ISessionManagerCreator, reads the project list, and disposes the session before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Welbetor.IA.daltaRix.ChronusENG.Log;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Accessor
{
    /// <summary>
    /// ADプロジェクトを取得するクラスです。
    /// </summary>
    public class ADProjectRetriver : IADProjectRetriver
    {
        /// <summary>
        /// Subfolder name under each host folder; UserFolder looks for a folder with this same name
        /// when listing hosts.
        /// </summary>
        private const string WorkingFolder = "Working";

        private readonly ILogger logger;
        /// <summary>
        /// Supplies a new session manager for each Retrive call; the constructor requires it to be
        /// non-null.
        /// </summary>
        private readonly ISessionManagerCreator creator;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="creator">サーバーセッションを表すクラスの簡易コンストラクタ。</param>
        /// <exception cref="System.ArgumentNullException">引数値がnullの場合</exception>
        public ADProjectRetriver(ISessionManagerCreator creator)
        {
            ArgumentChecker.CheckNull(creator, nameof(creator));

            // The logger is obtained per instance through LoggerManager.
            this.logger = LoggerManager.Instance.GetLoggerByObject(this);
            this.creator = creator;
        }

        /// <summary>
        /// AD Serverからプロジェクトの一覧を取得します。
        /// </summary>
        /// <param name="hostnameFolderPath">ホスト名フォルダのパス</param>
        /// <param name="adserverPortNumber">AD Serverのポート番号</param>
        /// <returns>ADServerに登録されているプロジェクト一覧</returns>
        /// <exception cref="System.ArgumentNullException">引数<paramref name="hostnameFolderPath"/>がnullの場合。</exception>
        /// <exception cref="System.ArgumentException">引数<paramref name="hostnameFolderPath"/>が空文字の場合。</exception>
        public IDictionary<ProjectId, string> Retrive(string hostnameFolderPath, uint adserverPortNumber)
        {
            // Null or empty paths are rejected before any logging or path work.
            ArgumentChecker.CheckNullOrEmpty(hostnameFolderPath, nameof(hostnameFolderPath));

            logger.Debug("{0}:{1}", hostnameFolderPath, adserverPortNumber);

            // The host name is the last path segment, and the working folder is a child of the
            // given path. For example, "...\Welbetor\srv01" gives host "srv01" and
            // "...\Welbetor\srv01\Working". A path ending in a separator yields an empty host
            // name.
            var hostName = Path.GetFileName(hostnameFolderPath);
            var workingFolderPath = Path.Combine(hostnameFolderPath, WorkingFolder);

            return this.Retrive(hostName, adserverPortNumber, workingFolderPath);
        }

        /// <summary>
        /// プロジェクト一覧を取得する実処理を実施します。
        /// </summary>
        /// <param name="hostNameOrAddress">サーバーセッションを表すホスト名かIPアドレス</param>
        /// <param name="portNumber">サーバーセッションを表すポート番号</param>
        /// <param name="workingFolderPath">Workingフォルダへのパス</param>
        /// <returns>ADServerに登録されているプロジェクト一覧</returns>
        private IDictionary<ProjectId, string> Retrive(string hostNameOrAddress, uint portNumber, string workingFolderPath)
        {
            // The using block disposes the session when the method returns or throws.
            using (var serverSession = this.creator.Create(hostNameOrAddress, portNumber, workingFolderPath).CreateSession())
            {
                // プロジェクト一覧を取得
                var accessor = serverSession.CreateProjectExploreServiceAccessor();

                var projectList = accessor.GetProjectList();
                // ToDictionary builds the whole map before the session is disposed. Two projects
                // with the same ProjectId make it throw ArgumentException.
                return projectList.Projects.ToDictionary(pjt => pjt.ProjectId, pjt => pjt.Name);
            }
        }
    }
}
