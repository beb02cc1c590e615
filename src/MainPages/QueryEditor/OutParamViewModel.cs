namespace AdminMonitor.MainPages.QueryEditor
{
    /// <summary>
    /// Параметр - строка, вернувшием в результате выполнения запроса на обновление данных в системе. Например Insert->rowid.
    /// </summary>
    public class OutParamViewModel : IOutParamViewModel
    {
        /// <summary>
        /// The text value that the query returned.
        /// </summary>
        public string ParamData { get; set; }

        public OutParamViewModel()
        {
        }
    }
}
