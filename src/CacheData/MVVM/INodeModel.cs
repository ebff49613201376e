/*
 * Contract for a node in the folder tree shown by the cleanup window. MainWindowViewModel reads
 * and changes check and expand state, walks Parent and Children, removes nodes by path, gathers
 * checked nodes and refreshes a node's content.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Explore;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM
{
    public interface INodeModel
    {
        string AbsolutePath { get; }

        /// <summary>
        /// Nullable so that a three-state node can show a partly checked state.
        /// </summary>
        bool? IsChecked { get; set; }

        bool IsExpanded { get; set; }

        bool IsThreeState { get; set; }

        bool IsCheckAvailable { get; }

        string Name { get; }

        NodeKind NodeKind { get; }

        INodeModel Parent { get; set; }

        ObservableCollection<INodeModel> Children { get; set; }

        bool Delete(string folderPath);

        INodeModel Find(string folderPath);

        void PropageteCheckState();

        /// <summary>
        /// Appends matching nodes to a list supplied by the caller, so several roots can fill one
        /// list.
        /// </summary>
        void RetriveChecked(IList<INodeModel> checkedEntries);

        void Update();
    }
}
