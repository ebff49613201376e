/*
 * Models one node of a folder tree for a check-box tree view, wrapping an IFolderEntry and keeping
 * a tri-state check value in a CheckBoxDataModel. Checking or unchecking a node pushes the value
 * down through every descendant. PropageteCheckState works the other way, recomputing each
 * ancestor from its children's values up to the root. Only the node kinds accepted by CanDelete
 * are collected as checked, and other kinds still pass their children through. Find and Delete
 * search the subtree depth-first by absolute path, and Delete asks the removed node's parent to
 * refresh through the overridable Update hook.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM.Common;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Explore;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM
{
    public class NodeModel : NotifyPropertyChangedBase, INodeModel
    {
        /// <summary>
        /// Holds the check value and three-state flag behind IsChecked and IsThreeState; a new node
        /// takes its starting value from its parent.
        /// </summary>
        private CheckBoxDataModel checkBoxDataModel;
        private readonly IFolderEntry entry;
        private bool isExpanded;
        private string name;

        #region Properties

        public bool? IsChecked
        {
            get
            {
                return this.checkBoxDataModel.IsChecked;
            }
            set
            {
                // The equality guard skips notification and downward propagation when nothing
                // changes, which also stops the re-entry that happens when
                // UpdateCheckInAllChildren sets this property again.
                if (value != this.checkBoxDataModel.IsChecked)
                {
                    this.checkBoxDataModel.IsChecked = value;
                    this.NotifyPropertyChanged("IsChecked");

                    // A null (indeterminate) value comes from UpdateCheckBoxState and is not
                    // pushed down, so children keep their mixed states.
                    if (value.HasValue)
                    {
                        this.UpdateCheckInAllChildren(value.Value);
                    }
                }
            }
        }

        public bool IsThreeState
        {
            get
            {
                return this.checkBoxDataModel.IsThreeState;
            }
            set
            {
                if (value != this.checkBoxDataModel.IsThreeState)
                {
                    this.checkBoxDataModel.IsThreeState = value;
                    this.NotifyPropertyChanged("IsThreeState");
                }
            }
        }

        /// <summary>
        /// Reports whether this node's kind may be checked for deletion; like CanDelete, it throws
        /// NotSupportedException for a kind not listed there.
        /// </summary>
        public bool IsCheckAvailable
        {
            get
            {
                return CanDelete(this.entry.NodeKind);
            }
        }

        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }
            set
            {
                this.SetProperty(ref this.isExpanded, value);
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            protected set
            {
                this.SetProperty(ref this.name, value);
            }
        }

        public NodeKind NodeKind
        {
            get
            {
                return this.entry.NodeKind;
            }
        }

        public string AbsolutePath
        {
            get
            {
                return this.entry.AbsolutePath;
            }
        }
        
        public INodeModel Parent { get; set; }
        
        public ObservableCollection<INodeModel> Children { get; set; }

        #endregion Properties

        /// <summary>
        /// Requires a non-null entry. A child starts checked when its parent is checked, and
        /// unchecked when the parent is unchecked, indeterminate or absent; three-state is off in
        /// every case.
        /// </summary>
        public NodeModel(IFolderEntry entry, INodeModel parent)
        {
            ArgumentChecker.CheckNull(entry, "entry");

            this.entry = entry;
            if (parent == null)
            {
                this.checkBoxDataModel = new CheckBoxDataModel(false, false);
            }
            else
            {
                this.checkBoxDataModel = new CheckBoxDataModel(parent.IsChecked ?? false, false);
            }

            this.Parent = parent;
            this.Children = new ObservableCollection<INodeModel>();
            this.Name = entry.Name;
        }

        /// <summary>
        /// Depth-first pre-order walk that appends each deletable node whose value is true.
        /// Indeterminate and unchecked nodes are skipped, and non-deletable nodes such as users or
        /// host names are still descended into, so checked items below them are found.
        /// </summary>
        public void RetriveChecked(IList<INodeModel> checkedEntries)
        {
            if (CanDelete(this.NodeKind))
            {
                if (this.IsChecked.HasValue)
                {
                    if (this.IsChecked.Value)
                    {
                        checkedEntries.Add(this);
                    }
                }
            }
            foreach (var child in this.Children)
            {
                child.RetriveChecked(checkedEntries);
            }
        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// Returns the first node in pre-order whose AbsolutePath equals folderPath under ordinal,
        /// case-sensitive string comparison, or null when nothing in this subtree matches.
        /// </summary>
        public INodeModel Find(string folderPath)
        {
            if (this.AbsolutePath == folderPath)
            {
                return this;
            }
            foreach (var child in this.Children)
            {
                var target = child.Find(folderPath);
                if (target != null)
                {
                    return target;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false when no node in this subtree has the path or the parent's collection does
        /// not hold it. On success the parent's Update runs, so a derived node can refresh its own
        /// state and view.
        /// </summary>
        public bool Delete(string folderPath)
        {
            var node = this.Find(folderPath);
            if (node == null)
            {
                return false;
            }
            if (!node.Parent.Children.Remove(node))
            {
                return false;
            }
            // Update model and view
            node.Parent.Update();

            return true;
        }
        
        /// <summary>
        /// Call after a node's children change their values. Each level recomputes itself from its
        /// children and then asks its parent to do the same, ending at the node whose Parent is
        /// null.
        /// </summary>
        public void PropageteCheckState()
        {
            this.UpdateCheckBoxState();
            if (this.Parent != null)
            {
                this.Parent.PropageteCheckState();
            }
        }

        /// <summary>
        /// Update all check values in the children. If isChecked is true, all children will be checked.
        /// If isChecked is false, all children will be unchecked.
        /// </summary>
        /// <param name="isChecked"></param>
        private void UpdateCheckInAllChildren(bool isChecked)
        {
            // Children are updated before this node, and each one is cast to NodeModel, so every
            // child must be a NodeModel. Setting this node last re-enters the IsChecked setter
            // only if the value differs.
            foreach (NodeModel child in this.Children)
            {
                child.UpdateCheckInAllChildren(isChecked);
            }
            this.IsChecked = isChecked;
        }

        /// <summary>
        /// Update check box state.
        /// </summary>
        private void UpdateCheckBoxState()
        {
            // Counts the children's values; a leaf has a total of zero and keeps its current
            // state. Example: children true, true, false are neither all checked nor all
            // unchecked, so this node becomes null with three-state on.
            var count = CheckBoxDataModel.Count(this.Children.Select(c => c.IsChecked));
            if (count.Total < 1)
            {
                return;
            }
            if (count.IsAllChecked)
            {
                // Setting true or false here also pushes the value down through the setter, which
                // changes nothing because the children already agree.
                this.IsChecked = true;
                this.IsThreeState = false;
                return;
            }
            if (count.IsAllUnchecked)
            {
                this.IsChecked = false;
                this.IsThreeState = false;
                return;
            }

            this.IsChecked = null;
            this.IsThreeState = true;
        }

        public override string ToString()
        {
            return this.AbsolutePath;
        }

        /// <summary>
        /// The listed container kinds return false and the listed content kinds return true. Any
        /// other kind throws NotSupportedException carrying the kind's name.
        /// </summary>
        public static bool CanDelete(NodeKind nodeKind)
        {
            switch (nodeKind)
            {
            case NodeKind.Users:
            case NodeKind.User:
            case NodeKind.HostName:
            case NodeKind.ADProject:
                return false;
            case NodeKind.WorkingCopy:
            case NodeKind.Reference:
            case NodeKind.Label:
                return true;
            default:
                throw new NotSupportedException(nodeKind.ToString());
            }
        }
    }
}
