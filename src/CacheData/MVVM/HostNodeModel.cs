/*
 * Tree node for a host folder that rebuilds its child nodes from the file system when Update is
 * called. Update re-explores the folder and replaces all children with fresh models created
 * through FolderEntryHelper. It pushes check state into each child, and only then sets expansion
 * and the display name.
 */
using System;
using System.Linq;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Explore;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM
{
    /// <summary>
    /// HostFolder用のNodeModel
    /// </summary>
    public class HostNodeModel : NodeModel
    {
        /// <summary>
        /// This is the same object passed to the base constructor, kept here with its HostFolder
        /// type so Explore and ChidlEntries can be called.
        /// </summary>
        private readonly HostFolder hostFolder;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="entry">FolderEntry</param>
        /// <param name="parentModel">親となるNodeModel</param>
        public HostNodeModel(HostFolder entry, INodeModel parentModel) : base(entry, parentModel)
        {
            this.hostFolder = entry;
        }

        /// <summary>
        /// ワーキングフォルダ、サブフォルダのエクスプローラ情報、チェック状態を更新します。
        /// </summary>
        public override void Update()
        {
            this.hostFolder.Explore();

            // Children are cleared before the rebuild, so repeated Update calls do not stack
            // duplicate nodes.
            this.Children.Clear();

            // ・・・ HostFolderは、全部Work。
            foreach (var x in this.hostFolder.ChidlEntries)
            {
                var nodeModel = FolderEntryHelper.CreateNodeModel(x, this);
                // Check state is propagated on each child before that child is added to Children.
                nodeModel.PropageteCheckState();

                this.Children.Add(nodeModel);
            }

            // 子加えてから設定する。オブジェクトの生成順ルール。
            this.IsExpanded = this.hostFolder.ChidlEntries.Count() > 0;
            // Name is refreshed from the folder on every update.
            this.Name = this.hostFolder.Name;
        }
    }
}
