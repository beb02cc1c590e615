namespace AdminMonitor.MainPages.QueryEditor
{
    /// <summary>
    /// The content of one output tab: a single value or a table of rows.
    /// </summary>
    public interface IOutParamViewModel
    {
    }
}
