// Stand-in for the DevExpress WPF tree list column (not the real library): holds the FieldName a node shows.
namespace DevExpress.Xpf.Grid
{
    public class TreeListColumn
    {
        public string FieldName { get; set; }
    }
}
