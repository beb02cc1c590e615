/*
 * Base node of the query tree: IDs, name, description, parent link, child list and an attached
 * Json object. Only Name raises a change notice; the other properties change without telling
 * bindings.
 */
using System.Collections.ObjectModel;
using Prism.Mvvm;

namespace AdminMonitor.MainPages.QueryEditor.TreeItems
{ 
    public class TreeItem : BindableBase
    {
        public long ObjectID { get; set; }
        public long ParentID { get; set; }
        
        private string _name;

        /// <summary>
        /// A new name is announced, so the tree and the history show it.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                    return;
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string Descr { get; set; }

        public TreeItem Parent { get; set; }

        /// <summary>
        /// Starts as an empty collection, so a new node can take children straight away.
        /// </summary>
        public ObservableCollection<TreeItem> Items { get; set; } = new ObservableCollection<TreeItem>();

        public Newtonsoft.Json.Linq.JObject Json { get; set; }
    }
}
