/*
 * Default ISessionManagerCreator that builds a SessionManager for a given server host, port and
 * working folder. Each Create call returns a new instance, and opening a session is left to the
 * caller.
 */
using Welbetor.IA.daltaRix.ChronusENG.Services.Source.Workspace;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Accessor
{
    /// <summary>
    /// サーバーセッションを表すクラスの簡易コンストラクタ。
    /// </summary>
    public class SessionManagerCreator : ISessionManagerCreator
    {
        /// <summary>
        /// サーバーセッションを表すホスト名かIPアドレス、ポート番号と作業フォルダからアクセッサクラスを作成する
        /// </summary>
        /// <param name="hostNameOrAddress">サーバーセッションを表すホスト名かIPアドレス</param>
        /// <param name="portNumber">サーバーセッションを表すポート番号</param>
        /// <param name="workingFolderPath">作業フォルダ</param>
        /// <returns>サーバーセッション</returns>
        public ISessionManager Create(string hostNameOrAddress, uint portNumber, string workingFolderPath)
        {
            // The host and port go into a ServiceSessionConfiguration, while the working folder
            // path is passed to SessionManager alongside it.
            return new SessionManager(new ServiceSessionConfiguration(hostNameOrAddress, portNumber), workingFolderPath);
        }
    }
}
