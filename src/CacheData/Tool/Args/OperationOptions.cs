/*
 * Carries run options for the cleanup tool. The only one held here is how long to keep retrying
 * while the server holds the working copy in Occupied control, which defaults to three minutes.
 * ToString renders it as a name=value pair.
 */
using System;
using System.Globalization;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Args
{
    /// <summary>
    /// 動作オプションクラス
    /// </summary>
    public class OperationOptions
    {
        /// <summary>
        /// サーバーがOccupied制御中であるときに、リトライする時のタイムアウト時刻
        /// </summary>
        public TimeSpan TimeoutOfOccupingWorkingCopy { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OperationOptions()
        {
            // TimeoutOfOccupingWorkingCopy はOptionに指定が無い場合に使用されるデフォルト値を設定
            this.TimeoutOfOccupingWorkingCopy = TimeSpan.FromMinutes(3);
        }

        /// <summary>
        /// 文字列形式に変換して返します。
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            // With the default value this yields "TimeoutOfOccupingWorkingCopy=00:03:00".
            return string.Format(CultureInfo.CurrentCulture, "{0}={1}", nameof(this.TimeoutOfOccupingWorkingCopy), this.TimeoutOfOccupingWorkingCopy);
        }
    }
}
