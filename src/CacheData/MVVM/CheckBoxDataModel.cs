/*
 * Holds one tree check box's state as a nullable bool, where null is the intermediate state,
 * together with a flag for whether three states are allowed. A copy constructor duplicates both
 * values. The static Count method turns any sequence of such states into a CheckBoxCounts tally.
 * The properties store values as given, with no check between the two.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM
{
    /// <summary>
    /// Treeで使用するチェックボックスのデータモデルを表すクラス
    /// </summary>
    public class CheckBoxDataModel
    {
        /// <summary>
        /// true is checked, false unchecked, and null the intermediate state, matching the three
        /// buckets used in Count.
        /// </summary>
        private bool? isChecked;
        private bool isThreeState;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="initialChecked">初期状態のチェック状態</param>
        /// <param name="initialTreeState">ThreeStateであるか指定するプロパティ。</param>
        public CheckBoxDataModel(bool? initialChecked, bool initialTreeState = false)
        {
            this.isChecked = initialChecked;
            this.isThreeState = initialTreeState;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="source">コピー元</param>
        /// <exception cref="ArgumentNullException">引数値がnullの場合。</exception>
        public CheckBoxDataModel(CheckBoxDataModel source)
        {
            // The source must not be null. Both fields are then read straight from it, so the new
            // model starts with the same state and is changed independently afterwards.
            ArgumentChecker.CheckNull(source, nameof(source));

            this.isChecked = source.isChecked;
            this.isThreeState = source.isThreeState;
        }

        /// <summary>
        /// チェック状態を取得/設定します。
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return this.isChecked;
            }
            set
            {
                this.isChecked = value;
            }
        }

        /// <summary>
        /// ThreeStateであるか指定する
        /// </summary>
        public bool IsThreeState
        {
            get
            {
                return this.isThreeState;
            }
            set
            {
                this.isThreeState = value;
            }
        }

        /// <summary>
        /// CheckBoxの状態からCheckBoxCountsを取得します。
        /// </summary>
        /// <param name="checkBoxValues">Checkedの列挙</param>
        /// <returns>CheckBoxCounts</returns>
        /// <exception cref="ArgumentNullException">引数値がnullの場合。</exception>
        public static CheckBoxCounts Count(IEnumerable<bool?> checkBoxValues)
        {
            ArgumentChecker.CheckNull(checkBoxValues, nameof(checkBoxValues));

            // 空はToatl=0
            if (checkBoxValues.Count() < 1)
            {
                // An empty sequence yields all-zero counts, for which both IsAllChecked and
                // IsAllUnchecked report true.
                return new CheckBoxCounts();
            }

            // Each value falls in exactly one of the three buckets, so the counts always add up to
            // the sequence length; e.g. {true, false, null, true} gives 2 checked, 1 unchecked and
            // 1 intermediate. The sequence is enumerated once per Count call, four times in all,
            // so a lazily built sequence is evaluated again each time.
            var checkedItems = checkBoxValues.Count(x => (x.HasValue && x.Value));
            var uncheckedItems = checkBoxValues.Count(x => (x.HasValue && !x.Value));
            var intermediateStates = checkBoxValues.Count(x => (!x.HasValue));

            return new CheckBoxCounts(checkedItems, uncheckedItems, intermediateStates);
        }
    }
}
