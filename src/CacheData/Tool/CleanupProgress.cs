using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool
{
    /// <summary>
    /// キャッシュデータを最適化するさいの進捗を格納するためのクラスです。
    /// <see cref="Step"/>, <see cref="Max"/> は <c>null</c> でもかまいません。
    /// </summary>
    public class CleanupProgress
    {
        /// <summary>
        /// 実行進捗を文字列として取り出します。
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// 実行進捗を整数値で取り出します。
        /// </summary>
        /// <remarks>
        /// 進捗に関する情報が必要なければ、<c>null</c> でもかまいません。
        /// </remarks>
        public int? Step { get; private set; }

        /// <summary>
        /// 進捗目標値最大値を整数値で取り出します。
        /// </summary>
        /// <remarks>
        /// 進捗に関する情報が必要なければ、<c>null</c> でもかまいません。
        /// </remarks>
        public int? Max { get; private set; }

        /// <summary>
        /// 進捗を格納するとき、<c>null</c> を格納したくない場合につかいます。
        /// </summary>
        /// <param name="message">実行中の状態を表す文字列を指定してください。</param>
        /// <param name="step">実行進捗。</param>
        /// <param name="max">進捗目標値最大値。</param>
        public CleanupProgress(string message, int step, int max)
        {
            Message = message;
            Step = step;
            Max = max;
        }

        /// <summary>
        /// <see cref="Step"/>, <see cref="Max"/> に <c>null</c> を格納する場合につかいます。
        /// </summary>
        /// <param name="message">実行中の状態を表す文字列を指定してください。</param>
        public CleanupProgress(string message)
        {
            Message = message;
            // Both values stay null so that ToString and consumers can tell there is no numeric
            // progress.
            Step = new Nullable<int>();
            Max = new Nullable<int>();
        }


        public CleanupProgress(IEnumerable<String> messages, int step, int max)
        {
            // Lines are joined with Environment.NewLine, so ["a", "b"] becomes "a" and "b" on
            // separate lines. A null sequence makes String.Join throw.
            Message = String.Join(Environment.NewLine, messages);
            Step = step;
            Max = max;
        }

        public CleanupProgress(DateTime dateTime, String message)
        {
            // The timestamp is formatted in the current culture, so the text differs between
            // locales.
            Message = String.Format(CultureInfo.CurrentCulture, "[{0}] {1}", dateTime, message);
            Step = new Nullable<int>();
            Max = new Nullable<int>();
        }

        public CleanupProgress(DateTime dateTime, String message, int step, int max)
        {
            Message = String.Format(CultureInfo.CurrentCulture, "[{0}] {1}", dateTime, message);
            Step = step;
            Max = max;
        }

        public override string ToString()
        {
            // A null Step or Max formats as empty text. For example, (3, 10, "x") gives "3/10 x",
            // and the message-only form gives "/ x".
            return String.Format("{0}/{1} {2}", Step, Max, Message);
        }
    }
}
