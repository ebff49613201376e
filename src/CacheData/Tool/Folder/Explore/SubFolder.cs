/*
 * Leaf entry in the folder tree. It stores a parent entry, an absolute path and a node kind, all
 * fixed at construction and never changed. It has no children, Explore does nothing, and
 * CreateNodeModel wraps it in a plain NodeModel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Welbetor.IA.daltaRix.ChronusENG.IO;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Explore
{
    /// <summary>
    /// Work フォルダを表すクラス
    /// </summary>
    public class SubFolder : IFolderEntry
    {
        private readonly IFolderEntry parentEntry; // 親のフォルダエントリ
        private readonly string path; // 絶対パス
        private readonly NodeKind nodeKind;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parentEntry">親のフォルダエントリ</param>
        /// <param name="path">絶対パス</param>
        /// <param name="nodeKind"></param>
        /// <exception cref="System.ArgumentNullException">parentEntry 引数値がnullの場合。</exception>
        /// <exception cref="System.ArgumentNullException">path 引数値がnullの場合。</exception>
        /// <exception cref="System.ArgumentException">path 空文字()の場合。</exception>
        /// <exception cref="System.ArgumentException">path nodeKind=Undefinedの場合。</exception>
        public SubFolder(IFolderEntry parentEntry, string path, NodeKind nodeKind)
        {
            // A parent is required, so a SubFolder is never a root entry.
            ArgumentChecker.CheckNull(parentEntry, nameof(parentEntry));
            ArgumentChecker.CheckNullOrEmpty(path, nameof(path));
            // Only NodeKind.None is rejected; any other kind is accepted.
            ArgumentChecker.CheckValue(NodeKind.None != nodeKind, nameof(nodeKind));

            // Fields are set once here, and all properties return them unchanged.
            this.parentEntry = parentEntry;
            this.path = path;
            this.nodeKind = nodeKind;
        }

        #region プロパティ
        /// <summary>
        /// フォルダ名を取得します。
        /// </summary>
        public string Name
        {
            get
            {
                // The name is the last segment of the path, e.g. "C:\a\b" gives "b"; a trailing
                // separator gives an empty name.
                return Path.GetFileName(path);
            }
        }

        /// <summary>
        /// フォルダの絶対パスを取得します。
        /// </summary>
        public string AbsolutePath
        {
            get
            {
                return path;
            }
        }

        /// <summary>
        /// ノードの種類を取得します。
        /// </summary>
        public NodeKind NodeKind
        {
            get
            {
                return nodeKind;
            }
        }

        /// <summary>
        /// 親フォルダエントリを取得します。
        /// </summary>
        public IFolderEntry ParentEntry
        {
            get
            {
                return parentEntry;
            }
        }

        /// <summary>
        /// 子フォルダエントリリストを取得します。
        /// </summary>
        public IEnumerable<IFolderEntry> ChidlEntries
        {
            // A new empty list is returned on every read, so callers may add to it without
            // affecting this entry.
            get
            {
                // 常に空で問題ない
                return new List<IFolderEntry>();
            }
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
            // A plain NodeModel is created with this entry and the given parent.
            return new NodeModel(this, parent);
        }

        /// <summary>
        /// フォルダのエクスプローラ情報を取得します。
        /// </summary>
        public void Explore()
        {
            // 子フォルダを持たないため、何もしない。
        }
        #endregion
    }
}
