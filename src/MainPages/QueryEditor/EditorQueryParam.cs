/*
 * Holds one query parameter as text for the editor: its name, value, type and direction.
 */
namespace AdminMonitor.MainPages.QueryEditor
{
    public class EditorQueryParam
    {
        //название 
        public string ParamName { get; set; }
        //значение
        public string ParamValue { get; set; }
        //тип
        public string ParamType { get; set; }
        //направление
        public string ParamDir { get; set; }

        /// <summary>
        /// ParamValue is not set here, so it stays null until something assigns it.
        /// </summary>
        public EditorQueryParam(string ParamName, string ParamType, string ParamDir)
        {
            this.ParamName = ParamName;
            this.ParamType = ParamType;
            this.ParamDir = ParamDir;
        }
    }
}
