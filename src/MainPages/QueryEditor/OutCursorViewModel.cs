using System.Data;

namespace AdminMonitor.MainPages.QueryEditor
{
    /// <summary>
    /// Параметр - Таблица DataTable, вернувшам в результате выполнения запроса к БД.
    /// </summary>
    public class OutCursorViewModel : IOutParamViewModel
    {
        /// <summary>
        /// The table of rows that the query returned.
        /// </summary>
        public DataTable CursorData { get; set; }

        public OutCursorViewModel()
        {
        }
    }

  
}
