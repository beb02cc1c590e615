/*
 * View model of the query tree panel. It shows services, categories and queries loaded through a
 * QueryListModel, keeps a short history of opened queries, and runs the inline name box and the
 * move dialog. Results come back from the model as events: OnGotItems replaces the tree,
 * OnChangeActivity switches the busy indicator, OnError shows a message box, and handlers attached
 * for a single call receive the ObjectID of a newly added category or service. Adding or renaming
 * is done in two steps: a command opens the name box and sets ActionTag, then ApplyItem acts on
 * that tag. Selecting a query publishes QueryItemSelected.
 */
using AdminMonitor.MainPages.QueryEditor.TreeItems;
using DevExpress.Xpf.Grid;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using AdminMonitor.Events;
using Prism.Commands;
using Newtonsoft.Json.Linq;

namespace AdminMonitor.MainPages.QueryEditor
{
    class QueryListViewModel: BindableBase
    {
        /// <summary>
        /// Publishes QueryItemSelected and listens for QueryItemSaved and ItemTransfer.
        /// </summary>
        protected readonly IEventAggregator _eventAggregator;


        private bool _isItemEditorFocused;

        /// <summary>
        /// _addCategory and _addService set this to true. Nothing in this class sets it back to
        /// false, so only the first true raises a change notice.
        /// </summary>
        public bool IsItemEditorFocused
        {
            get { return _isItemEditorFocused; }
            set
            {
                if (_isItemEditorFocused == value)
                    return;
                _isItemEditorFocused = value;
                RaisePropertyChanged("IsItemEditorFocused");
            }
        }

        private string _searchText;

        /// <summary>
        /// Each change rebuilds TreeItems at once. Non-empty text shows the model's search result;
        /// an empty string shows the full local tree again.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (_searchText == value)
                    return;
                _searchText = value;
                // Search runs before the notice, so TreeItems has already been replaced when
                // SearchText listeners run.
                Search(_searchText);
                RaisePropertyChanged("SearchText");
            }
        }

        /// <summary>
        /// Visible while the move dialog is open. TransferItem shows it and _cancelMove hides it.
        /// </summary>
        private Visibility _transferVis;

        public Visibility TransferVis
        {
            get { return _transferVis; }
            set
            {
                if (_transferVis == value)
                    return;
                _transferVis = value;
                RaisePropertyChanged("TransferVis");
            }
        }

        /// <summary>
        /// This and IndicatorVisibility are swapped by setLoadingDisplay, so either the controls or
        /// the busy indicator is shown.
        /// </summary>
        private Visibility _controlsVisibility;

        public Visibility ControlsVisibility
        {
            get { return _controlsVisibility; }
            set
            {
                if (_controlsVisibility == value)
                    return;
                _controlsVisibility = value;
                RaisePropertyChanged("ControlsVisibility");
            }
        }

        private Visibility _indicatorVisibility;

        public Visibility IndicatorVisibility
        {
            get { return _indicatorVisibility; }
            set
            {
                if (_indicatorVisibility == value)
                    return;
                _indicatorVisibility = value;
                RaisePropertyChanged("IndicatorVisibility");
            }
        }

        /// <summary>
        /// Visibility of the name box used to add or rename a category or service.
        /// </summary>
        private Visibility _categoryBoxVis;

        public Visibility CategoryBoxVis
        {
            get { return _categoryBoxVis; }
            set
            {
                if (_categoryBoxVis == value)
                    return;
                _categoryBoxVis = value;
                RaisePropertyChanged("CategoryBoxVis");
            }
        }

        private Visibility _editorVis;

        public Visibility EditorVis
        {
            get { return _editorVis; }
            set
            {
                if (_editorVis == value)
                    return;
                _editorVis = value;
                RaisePropertyChanged("EditorVis");
            }
        }

        /// <summary>
        /// False while the name box is open, the move dialog is open or the model reports activity.
        /// </summary>
        private bool _controlsEnabled;

        public bool ControlsEnabled
        {
            get { return _controlsEnabled; }
            set
            {
                if (_controlsEnabled == value)
                    return;
                _controlsEnabled = value;
                RaisePropertyChanged("ControlsEnabled");
            }
        }

        private TreeItem _selectedItem;

        /// <summary>
        /// Only a QueryItem updates the history, shows the editor and is published. Selecting a
        /// category or service leaves EditorVis as it was.
        /// </summary>
        public TreeItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem == value)
                    return;
                _selectedItem = value;

                if (_selectedItem is QueryItem)
                {
                    // The history is updated before the publish, so the editor is told about a
                    // query that is already listed.
                    SetHistoryItems(_selectedItem as QueryItem);
                    EditorVis = Visibility.Visible;
                    _eventAggregator.GetEvent<QueryItemSelected>().Publish(_selectedItem as QueryItem);
                }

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

        private ObservableCollection<TreeItem> _historyItems;

        public ObservableCollection<TreeItem> HistoryItems
        {
            get { return _historyItems; }
            set
            {
                if (_historyItems == value)
                    return;
                _historyItems = value;
                RaisePropertyChanged("HistoryItems");
            }
        }

        /// <summary>
        /// Text of the name box. It is read as the new name for categories and services alike and
        /// emptied by _cancelCategory.
        /// </summary>
        private string _catName;

        public string CatName
        {
            get { return _catName; }
            set
            {
                if (_catName == value)
                    return;
                _catName = value;
                RaisePropertyChanged("CatName");
            }
        }

        private string _contextHint;

        public string ContextHint
        {
            get { return _contextHint; }
            set
            {
                if (_contextHint == value)
                    return;
                _contextHint = value;
                RaisePropertyChanged("ContextHint");
            }
        }

        /// <summary>
        /// One of "CATEGORY", "CATEGORY_RENAME", "SERVICE" or "SERVICE_RENAME". Any other value
        /// makes _applyItem do nothing.
        /// </summary>
        private string _actionTag;

        public string ActionTag
        {
            get { return _actionTag; }
            set
            {
                if (_actionTag == value)
                    return;
                _actionTag = value;
                RaisePropertyChanged("ActionTag");
            }
        }

     
        public ICommand Refresh
        {
            get;
        }


        public ICommand ApplyItem
        {
            get;
        }


        public ICommand AddQuery
        {
            get;
        }

        public ICommand AddCategory
        {
            get;
        }

        public ICommand CancelCategory
        {
            get;
        }

        public ICommand AddService
        {
            get;
        }


        public ICommand CancelMove
        {
            get;
        }

        public ICommand ApplyMove
        {
            get;
        }

        public ICommand SaveQueriesOnDisk
        {
            get;
        }

        public ICommand UploadQueriesToSystem
        {
            get;
        }

        public ICommand DeleteObject
        {
            get;
        }

        public ICommand RenameObject
        {
            get;
        }

        public ICommand Transfer
        {
            get;
        }

        /// <summary>
        /// Adds the category next to a selected query, or inside any other selected node. With
        /// nothing selected the name box only closes. For a query its Parent must be set.
        /// </summary>
        void _applyCategory()
        {
            if (SelectedItem == null)
            {
                _cancelCategory();
                return;
            }
            // The name is taken before _cancelCategory empties CatName further down.
            var newCategoryItem = new CategoryItem() { Name = CatName };
            if (SelectedItem is QueryItem)
            {
                newCategoryItem.Parent = SelectedItem.Parent;
                SelectedItem.Parent.Items.Add(newCategoryItem);
            }
            else
            {
                newCategoryItem.Parent = SelectedItem;
                SelectedItem.Items.Add(newCategoryItem);
            }

            // Selecting the new category moves the selection off the query, so the editor is
            // neither shown nor published for it.
            SelectedItem = newCategoryItem;
            _cancelCategory();

            // The handler removes itself on its answer, so it serves this category only.
            QueryListModel.ItemSetDelegate onCategorySet = null;
            onCategorySet = (item) => { newCategoryItem.ObjectID = item.ObjectID; queryListModel.OnCategorySet -= onCategorySet; };
            queryListModel.OnCategorySet += onCategorySet;
            // The request sends the parent's ObjectID. The new item keeps ObjectID 0 until the
            // OnCategorySet answer arrives.
            queryListModel.AddCategory(newCategoryItem.Parent.ObjectID, newCategoryItem.Name, "");
        }

        /// <summary>
        /// Adds a top-level service and needs no selection. The name is read from CatName before
        /// _cancelCategory clears it.
        /// </summary>
        void _applyService()
        {
            var newServiceItem = new ServiceItem() { Name = CatName };
            TreeItems.Add(newServiceItem);
            // During a search, TreeItems holds only the search result. Adding the service to the
            // local tree as well keeps it when the search is cleared.
            queryListModel.GetLocalTree().Add(newServiceItem);
            SelectedItem = newServiceItem;
            _cancelCategory();
            // As with categories, the handler serves this service only.
            QueryListModel.ItemSetDelegate onServiceSet = null;
            onServiceSet = (item) => { newServiceItem.ObjectID = item.ObjectID; queryListModel.OnServiceSet -= onServiceSet; };
            queryListModel.OnServiceSet += onServiceSet;
            queryListModel.AddService(1, newServiceItem.Name, "");
        }

        /// <summary>
        /// Closes the name box and re-enables the controls. Every apply branch calls it as well as
        /// the Cancel command.
        /// </summary>
        void _cancelCategory()
        {
            CatName = "";
            CategoryBoxVis = Visibility.Collapsed;
            ControlsEnabled = true;
        }

        /// <summary>
        /// The answer arrives through GotItems, which replaces TreeItems and selects the first
        /// top-level item.
        /// </summary>
        void _refresh()
        {
            queryListModel.GetTree();
        }

        /// <summary>
        /// Adds the query only to the local tree. It gets no ObjectID here and stays unnamed until
        /// the editor saves it. With nothing selected nothing is added.
        /// </summary>
        void _addQuery()
        {
            if (SelectedItem == null)
                return;
            var query = new QueryItem();
            if (SelectedItem is QueryItem)
            {
                query.Parent = SelectedItem.Parent;
                SelectedItem.Parent.Items.Add(query);
            }
            else
            {
                query.Parent = SelectedItem;
                SelectedItem.Items.Add(query);
            }
            

            // Selecting the new query shows the editor, publishes it and adds it to the history
            // with ObjectID 0.
            SelectedItem = query;

        }

        /// <summary>
        /// Only opens the name box in category mode. The category is created when ApplyItem runs
        /// _applyCategory.
        /// </summary>
        void _addCategory()
        {
            ActionTag = "CATEGORY";

            ContextHint = "Название категории";
            CategoryBoxVis = Visibility.Visible;
            ControlsEnabled = false;
            IsItemEditorFocused = true;
        }

        void _addService()
        {
            ActionTag = "SERVICE";
            ContextHint = "Название сервиса";
            CategoryBoxVis = Visibility.Visible;
            ControlsEnabled = false;
            IsItemEditorFocused = true;
        }

        /// <summary>
        /// Dispatches on the ActionTag set when the name box was opened. Rename branches need a
        /// selected item, which _renameObject checks before opening the box.
        /// </summary>
        void _applyItem()
        {
            switch (ActionTag)
            {
                case "CATEGORY":
                    {
                        _applyCategory();
                        break;
                    }

                case "CATEGORY_RENAME":
                    {
                        // The item raises the change of its name, so the tree shows the new one.
                        queryListModel.SetObjectProperty(SelectedItem.ObjectID, "CATEGORY_NAME", CatName);
                        SelectedItem.Name = CatName;
                        _cancelCategory();
                        break;
                    }

                case "SERVICE":
                    {
                        _applyService();
                        break;
                    }

                case "SERVICE_RENAME":
                    {
                        queryListModel.SetObjectProperty(SelectedItem.ObjectID, "SERVICE_NAME", CatName);
                        SelectedItem.Name = CatName;
                        _cancelCategory();
                        break;
                    }
            }
        }

        void _saveQueriesOnDisk()
        {

        }

        void _uploadQueriesToSystem()
        {

        }

        /// <summary>
        /// The delete request goes to the model first. Services are then removed from both the
        /// shown tree and the local tree, and any other node from its parent's Items, which needs
        /// Parent to be set.
        /// </summary>
        void _DeleteObject()
        {
            if (SelectedItem == null)
                return;
            queryListModel.DeleteObject(SelectedItem.ObjectID);

            if (SelectedItem is ServiceItem)
            {
                this.TreeItems.Remove(SelectedItem);
                queryListModel.GetLocalTree().Remove(SelectedItem);
            }
            else
                SelectedItem.Parent.Items.Remove(SelectedItem);
        }

        void _renameObject(string tag)
        {
            if (SelectedItem == null)
                return;
            switch (tag)
            {
                case "CATEGORY_RENAME":
                    {
                        _addCategory();
                        break;
                    }

                case "SERVICE_RENAME":
                    {
                        _addService();
                        break;
                    }
            }

            ActionTag = tag;
            CatName = SelectedItem.Name;
        }

        void _transfer()
        {
            if (SelectedItem == null)
                return;
            TransferItem( SelectedItem);
        }

        /// <summary>
        /// The dialog shows copies, but they carry the original ObjectIDs, so both IDs name real
        /// nodes. The tree is reloaded from the model instead of being moved locally. This needs a
        /// target to be selected in the dialog.
        /// </summary>
        void _applyMove()
        {
            var parentID = TransferObjectVM.SelectedItem.ObjectID;
            var objectID = TransferObjectVM.TransferObject.ObjectID;
            queryListModel.SetParent(parentID, objectID);
            _cancelMove();
            _refresh();
        }

        void _cancelMove()
        {
            TransferVis = Visibility.Collapsed;
            ControlsEnabled = true;
        }

        /// <summary>
        /// Replaced by a new instance each time TransferItem opens the dialog.
        /// </summary>
        public TransferObjectViewModel TransferObjectVM { get; set; }

        /// <summary>
        /// Owned by this view model. Its events are attached in the constructor.
        /// </summary>
        QueryListModel queryListModel = new QueryListModel(1);
        

        public QueryListViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // A saved query becomes the selection, which updates the history and publishes
            // QueryItemSelected, but only if it was not already selected.
            _eventAggregator.GetEvent<QueryItemSaved>().Subscribe((item) => { SelectedItem = item; });
            // Opens the move dialog for an item sent from elsewhere, just as the Transfer command
            // does.
            _eventAggregator.GetEvent<ItemTransfer>().Subscribe((item) => { TransferItem(item); });
            EditorVis = Visibility.Collapsed;
            IndicatorVisibility = Visibility.Hidden;
            CategoryBoxVis = Visibility.Collapsed;
            TransferVis = Visibility.Collapsed;

            queryListModel.OnError += (Message) =>
            {
                MessageBox.Show("Произошла ошибка при выполнении операции:\n\n" + Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
            };

            // Both handlers are attached before GetTree, so a result raised during that call is
            // not lost.
            queryListModel.OnChangeActivity += setLoadingDisplay;
            queryListModel.OnGotItems += GotItems;
            queryListModel.GetTree();

            ApplyItem = new DelegateCommand(_applyItem);
            CancelCategory = new DelegateCommand(_cancelCategory);
            Refresh = new DelegateCommand(_refresh);
            AddQuery = new DelegateCommand(_addQuery);
            AddCategory = new DelegateCommand(_addCategory);
            AddService = new DelegateCommand(_addService);
            SaveQueriesOnDisk = new DelegateCommand(_saveQueriesOnDisk);
            UploadQueriesToSystem = new DelegateCommand(_uploadQueriesToSystem);
            DeleteObject = new DelegateCommand(_DeleteObject);
            RenameObject = new DelegateCommand<string>(_renameObject);
            Transfer = new DelegateCommand(_transfer);
            ApplyMove = new DelegateCommand(_applyMove);
            CancelMove = new DelegateCommand(_cancelMove);

            HistoryItems = new ObservableCollection<TreeItem>();
        }

        /// <summary>
        /// Replaces the shown tree even while a search text is set, and selects the first top-level
        /// item if there is one.
        /// </summary>
        private void GotItems(List<TreeItem> Items)
        {
            TreeItems = new ObservableCollection<TreeItem>(Items);
            if (TreeItems.Count > 0)
                SelectedItem = TreeItems[0];
        }

        private void setLoadingDisplay(bool loading)
        {
            if (loading)
            {
                ControlsVisibility = Visibility.Hidden;
                IndicatorVisibility = Visibility.Visible;
            }
            else
            {
                ControlsVisibility = Visibility.Visible;
                IndicatorVisibility = Visibility.Hidden;
            }
            // Disabling the controls as well as hiding them keeps commands bound to them from
            // running during loading.
            ControlsEnabled = !loading;
        }

        /// <summary>
        /// Both branches build a new collection, so TreeItems always raises a change notice.
        /// </summary>
        private void Search(string text)
        {
            if (text != "")
                TreeItems = new ObservableCollection<TreeItem>(queryListModel.Search(text));
            else
                TreeItems = new ObservableCollection<TreeItem>(queryListModel.GetLocalTree());
        }
        
        /// <summary>
        /// Most recent first and at most five entries. A query already in the list is not moved to
        /// the front; a stored query reloaded since keeps its place under its new node.
        /// </summary>
        void SetHistoryItems(QueryItem queryItem)
        {
                if (HistoryItems.Contains(queryItem))
                    return;
            // Only saved queries, with ObjectID above 0, are matched by ID. Otherwise every new
            // unsaved query, all with ObjectID 0, would match the first one.
            TreeItem stored = queryItem.ObjectID > 0 ? HistoryItems.FirstOrDefault(item => item.ObjectID == queryItem.ObjectID) : null;
            if (stored != null)
            {
                // The entry is replaced in place, so a reloaded query keeps its position instead
                // of moving to the front.
                HistoryItems[HistoryItems.IndexOf(stored)] = queryItem;
                return;
            }
            // Example: with history A B C D E, opening F drops E and gives F A B C D.
            if (HistoryItems.Count == 5)
                HistoryItems.RemoveAt(4);

            HistoryItems.Insert(0, queryItem);
        }

       /// <summary>
       /// The dialog gets its own copy of the whole local tree, also while a search is shown.
       /// </summary>
       void TransferItem(TreeItem item)
        {
            TransferObjectVM = new TransferObjectViewModel(new ObservableCollection<TreeItem>(queryListModel.GetLocalTree()), item);
            // TransferObjectVM is a plain auto-property, so its change is raised here by hand.
            RaisePropertyChanged("TransferObjectVM");
            TransferVis = Visibility.Visible;
            ControlsEnabled = false;
        }
    }
}
