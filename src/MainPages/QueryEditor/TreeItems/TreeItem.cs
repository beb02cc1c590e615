using System.Collections.ObjectModel;

namespace AdminMonitor.MainPages.QueryEditor.TreeItems
{ 
    /// <summary>
    /// A node of the query tree. Parent and Items are set by the code, not kept in sync by this
    /// class.
    /// </summary>
    public class TreeItem
    {
        public long ObjectID { get; set; }
        public long ParentID { get; set; }
        
        public string Name { get; set; }

        public string Descr { get; set; }

        public TreeItem Parent { get; set; }

        public ObservableCollection<TreeItem> Items { get; set; } = new ObservableCollection<TreeItem>();

        public Newtonsoft.Json.Linq.JObject j { get; set; }
    }
}
