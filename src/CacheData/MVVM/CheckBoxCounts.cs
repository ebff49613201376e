/*
 * Holds a fixed tally of tri-state check box values: how many are true, false and null, plus their
 * sum. The constructor sets all counts and rejects negative values. The two IsAll properties
 * compare one count against the sum.
 */
using System;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM
{
    /// <summary>
    /// Checked/Unchecked/Intermediate Stateのカウント値を保持するクラス
    /// </summary>
    public class CheckBoxCounts
    {
        /// <summary>
        /// 合計値
        /// </summary>
        public int Total
        {
            // The setter is private, so Total changes only in the constructor, where it is derived
            // from the other three counts.
            get;
            private set;
        }

        /// <summary>
        /// Checkedしている数(CheckBoxの状態がtrue)
        /// </summary>
        public int Checked
        {
            get;
            private set;
        }

        /// <summary>
        /// Uncheckしている数(CheckBoxの状態がfalse)
        /// </summary>
        public int Unchecked
        {
            get;
            private set;
        }

        /// <summary>
        /// Intermediate Stateの数(CheckBoxの状態がnull)
        /// </summary>
        public int Intermediate
        {
            get;
            private set;
        }

        /// <summary>
        /// 全てチェック済みであるかを取得します。
        /// </summary>
        public bool IsAllChecked
        {
            /* こうなていれば、Checkedの数 = Totalのはず。 */
            get
            {
                // With no values at all, Total and Checked are both 0, so this returns true;
                // IsAllUnchecked also returns true in that case.
                return this.Total == Checked;
            }
        }

        /// <summary>
        /// 全てチェックされていないかを取得します。
        /// </summary>
        public bool IsAllUnchecked
        {
            /* こうなていれば、Uncheckedの数 = Totalのはず。 */
            get
            {
                // Example: counts (0, 3, 0) give Total 3 and Unchecked 3, so true; counts (0, 2,
                // 1) give Total 3 against 2, so false.
                return this.Total == Unchecked;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CheckBoxCounts() : this(0, 0, 0)
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_checked">Checked-Stateの数</param>
        /// <param name="_unchecked">UnChecked-Stateの数</param>
        /// <param name="_intermediate">Intermediate-Stateの数</param>
        /// <exception cref="ArgumentOutOfRangeException">_checkedに負の値を入れた場合。</exception>
        /// <exception cref="ArgumentOutOfRangeException">_uncheckedに負の値を入れた場合。</exception>
        /// <exception cref="ArgumentOutOfRangeException">_intermediateに負の値を入れた場合。</exception>
        public CheckBoxCounts(int _checked, int _unchecked, int _intermediate)
        {
            // Each count must be zero or more. The checks run before any property is set.
            ArgumentChecker.CheckValue(_checked >= 0, nameof(_checked));
            ArgumentChecker.CheckValue(_unchecked >= 0, nameof(_unchecked));
            ArgumentChecker.CheckValue(_intermediate >= 0, nameof(_intermediate));

            this.Checked = _checked;
            this.Unchecked = _unchecked;
            this.Intermediate = _intermediate;
            // Total is the plain sum, e.g. (2, 1, 1) gives 4; the parameterless constructor gives
            // 0 for all four counts.
            this.Total = this.Checked + this.Unchecked + this.Intermediate;
        }
    }
}
