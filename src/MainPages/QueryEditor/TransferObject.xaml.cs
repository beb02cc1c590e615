/*
 * Move dialog: a view and its view model. The view model shows a copy of the query tree holding
 * only services and categories, filters it by name, and lets the user pick a new parent for
 * TransferObject. QueryListViewModel creates it for each move and, on confirm, reads the ObjectIDs
 * of SelectedItem and TransferObject. Searching and clearing the search both work from the copy
 * made in the constructor, so nothing done here touches the panel's own tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.Xpf.Grid;
using AdminMonitor.MainPages.QueryEditor.TreeItems;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.ObjectModel;

namespace AdminMonitor.MainPages.QueryEditor
{
    /// <summary>
    /// Логика взаимодействия для TransferObject.xaml
    /// </summary>
    public partial class TransferObject : UserControl
    {
        public TransferObject()
        {
            InitializeComponent();
         
        }
    }

    public class TransferObjectViewModel : BindableBase
    {

        private TreeItem _selectedItem;
        public TreeItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem == value)
                    return;
                _selectedItem = value;
                RaisePropertyChanged("SelectedItem");
            }
        }

        private ObservableCollection<TreeItem> _treeItems;
        public ObservableCollection<TreeItem> TreeItems
        {
            get { return _treeItems; }
            set
            {
                if (_treeItems == value)
                    return;
                _treeItems = value;
                RaisePropertyChanged("TreeItems");
            }
        }

        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (_searchText == value)
                    return;
                _searchText = value;
                // Null and empty text both restore the full copy. Either way a new collection is
                // built, so the view always gets a change notice.
                if (!string.IsNullOrEmpty(_searchText))
                    TreeItems = new ObservableCollection<TreeItem>(Search(_searchText));
                else
                    TreeItems = new ObservableCollection<TreeItem>(treeItems);
                RaisePropertyChanged("SearchText");
            }
        }

        /// <summary>
        /// Flat list filled by SearchNode. Search replaces it before each run.
        /// </summary>
        List<TreeItem> SearchResult = new List<TreeItem>();

        /// <summary>
        /// The original item to move, not a copy. Only its Name and ObjectID are read here.
        /// </summary>
        public TreeItem TransferObject { get; }

        public string Title
        {
            get { return "Переместить объект - " + TransferObject.Name; }
        }

        /// <summary>
        /// The copied tree, built once in the constructor. Every search and every clear starts from
        /// it.
        /// </summary>
        List<TreeItem> treeItems = new List<TreeItem>();
        public TransferObjectViewModel(ObservableCollection<TreeItem> TreeItems, TreeItem TransferObject)
        {
            this.TransferObject = TransferObject;
            treeItems = GetItems(TreeItems.ToList());
            this.TreeItems = new ObservableCollection<TreeItem>(treeItems);
            RaisePropertyChanged("TreeItems");
        }

        /// <summary>
        /// Deep-copies only ServiceItem and CategoryItem nodes, so queries cannot be picked as a
        /// target. Example: a service holding a category and a query comes back as a service
        /// holding only the category copy. Copies keep Name, Descr and ObjectID but get no Parent.
        /// </summary>
        private List<TreeItem> GetItems(List<TreeItem> treeItems)
        {
            List<TreeItem> copies = new List<TreeItem>();

            foreach (var item in treeItems)
            {
                if (item is ServiceItem)
                    copies.Add(
                        new ServiceItem() { Name = item.Name, Descr = item.Descr, ObjectID = item.ObjectID, Items = new ObservableCollection<TreeItem>(GetItems(item.Items.ToList())) }
                    );

                if (item is CategoryItem)
                    copies.Add(
                       new CategoryItem() { Name = item.Name, Descr = item.Descr, ObjectID = item.ObjectID, Items = new ObservableCollection<TreeItem>(GetItems(item.Items.ToList())) }
                   );
            }
            return copies;
        }

        /// <summary>
        /// Depth-first walk with a case-insensitive substring match. A match is still searched
        /// below, so a category and its matching subcategory both appear in the flat result. The
        /// matched copies keep their children.
        /// </summary>
        void SearchNode(string text, TreeItem treeItem)
        {
            foreach (var child in treeItem.Items)
            {
                if (child is CategoryItem || child is ServiceItem)
                {
                    if (child.Name.ToUpper().Contains(text.ToUpper()))
                    {
                        SearchResult.Add(child);
                    }
                }
                if (child.Items!=null && child.Items.Count > 0)
                {
                    SearchNode(text, child);
                }
            }
        }

        public List<TreeItem> Search(string text)
        {
            SearchResult = new List<TreeItem>();
            // An unnamed root wraps the top level, so top-level services are tested like any other
            // child. The root itself is never added to the result.
            var root = new TreeItem() { Items = new ObservableCollection<TreeItem>(treeItems) };
            SearchNode(text, root);
            return SearchResult;
        }
    }
}
