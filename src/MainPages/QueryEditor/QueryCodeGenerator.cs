/*
 * Turns a query name and its parameter list into ready-to-paste call snippets in C#, Java,
 * JavaScript, Delphi, PHP and JSON, each held in a bindable string property. Generate runs all six
 * builders and assigns their results, so bound text views refresh through change notices. Each
 * snippet fills in parameter names, leaves values empty and puts types in trailing comments,
 * except JSON, which carries names only. A command created in the constructor shows or hides the
 * source view and switches the button caption with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Prism.Mvvm;
using Prism.Commands;
using Newtonsoft.Json.Linq;

namespace AdminMonitor.MainPages.QueryEditor
{
    public class QueryCodeGenerator : BindableBase
    {
        private string _sharpCode;
        private string _delphiCode;
        private string _javaCode;
        private string _javaScriptCode;
        private string _phpCode;
        private string _JSONCode;

        private string _btnSrc; //текст кнопки для показа исходного кода


        /// <summary>
        /// Starts at Visibility.Visible, the enum's zero value, so the first toggle collapses the
        /// source view. BtnSrc stays null until that first toggle.
        /// </summary>
        private Visibility _SourceCodeVis;

		/// <summary>
		/// Like every setter below, it returns early on an equal value, so rerunning Generate with
		/// the same input raises no PropertyChanged.
		/// </summary>
		public string SharpCode
		{
            get { return _sharpCode; }
			set
			{
				if (_sharpCode == value) return;
				_sharpCode = value;
				RaisePropertyChanged("SharpCode");
			}
		}

        public string DelphiCode
        {
            get { return _delphiCode; }
            set
            {
                if (_delphiCode == value) return;
                _delphiCode = value;
                RaisePropertyChanged("DelphiCode");
            }
        }

        public string JavaCode
        {
            get { return _javaCode; }
            set
            {
                if (_javaCode == value) return;
                _javaCode = value;
                RaisePropertyChanged("JavaCode");
            }
        }

        public string JavaScriptCode
        {
            get { return _javaScriptCode; }
            set
            {
                if (_javaScriptCode == value) return;
                _javaScriptCode = value;
                RaisePropertyChanged("JavaScriptCode");
            }
        }

        public string PHPCode
        {
            get { return _phpCode; }
            set
            {
                if (_phpCode == value) return;
                _phpCode = value;
                RaisePropertyChanged("PHPCode");
            }
        }

        public string JSONCode
        {
            get { return _JSONCode; }
            set
            {
                if (_JSONCode == value) return;
                _JSONCode = value;
                RaisePropertyChanged("JSONCode");
            }
        }

        public string BtnSrc
        {
            get { return _btnSrc; }
            set
            {
                if (_btnSrc == value) return;
                _btnSrc = value;
                RaisePropertyChanged("BtnSrc");
            }
        }

        public Visibility SourceCodeVis
        {
            get { return _SourceCodeVis; }
            set
            {
                if (_SourceCodeVis == value) return;
                _SourceCodeVis = value;
                RaisePropertyChanged("SourceCodeVis");
            }
        }
                
        public ICommand ChangeSrcVis { get; }

        /// <summary>
        /// Only Collapsed counts as hidden, so both Visible and Hidden lead to Collapsed. Each
        /// branch also sets BtnSrc, so the caption follows the new state.
        /// </summary>
        private void _changeSrcVis()
        {
            if (SourceCodeVis == Visibility.Collapsed)
            {
                SourceCodeVis = Visibility.Visible;
                BtnSrc = "Скрыть исходный код";
            }
            else
            {
                SourceCodeVis = Visibility.Collapsed;
                BtnSrc = "Показать исходный код";
            }
        }
        /// <summary>
        /// Each parameter becomes a new QueryParam(name, "") entry followed by a comma and a //type
        /// comment, and the verbatim string keeps its line breaks and source indentation inside the
        /// entry. For parameters a (number) and b (date), the trim below turns the last entry into
        /// new QueryParam("b", "") //date, with no comma before the comment.
        /// </summary>
        private string generateSharpCode(string queryName, List<EditorQueryParam> paramlist)
        {
            string queryParams = "";
            foreach (EditorQueryParam param in paramlist)
            {
                queryParams += "\t\t\t" + $@"new QueryParam(
                                                ""{param.ParamName}"", 
                                                """"), //{param.ParamType}" + Environment.NewLine;

            }
            // An empty list skips the trim and yields an empty QueryParamList. LastIndexOf finds
            // the last comma anywhere in the text, which is the separator after the final entry as
            // long as that entry's type holds no comma; the two substrings then join the text on
            // either side of it.
            if (queryParams.Length > 0)
            {
                int lastComma = queryParams.LastIndexOf(",");
                queryParams = queryParams.Substring(0, lastComma) + queryParams.Substring(lastComma + 1, queryParams.Length - lastComma - 1);
            }

            // The 100 matches the value ExecuteQuery in QueryEditorModel passes to QueryTask, and
            // null sits where the editor passes its listener.
            return $@"CoreService.StartTask(
	new QueryTask(""{queryName}"",
		new QueryParamList(
{queryParams}	),
		100,
		null));";

        }
        /// <summary>
        /// Uses the same entries and comma trim as the C# builder, with two leading tabs, and
        /// passes the query name twice to StartQuery, first and last.
        /// </summary>
        private string generateJavaCode(string queryName, List<EditorQueryParam> paramlist)
        {
            string queryParams = "";
            foreach (EditorQueryParam param in paramlist)
            {
                queryParams += "\t\t" + $@"new QueryParam(
                                                ""{param.ParamName}"", 
                                                """"), //{param.ParamType}" + Environment.NewLine;

            }
            if (queryParams.Length > 0)
            {
                int lastComma = queryParams.LastIndexOf(",");
                queryParams = queryParams.Substring(0, lastComma) + queryParams.Substring(lastComma + 1, queryParams.Length - lastComma - 1);
            }

            return $@"conn.service.StartQuery(
	""{queryName}"",
	100,
	null,
	new QueryParamList(
{queryParams}	),
	""{queryName}"");";
        }
        /// <summary>
        /// The same call as the Java snippet, with the parameters as an object literal whose
        /// properties have empty values and the type in a trailing comment.
        /// </summary>
        private string generateJavaScriptCode(string queryName, List<EditorQueryParam> paramlist)
        {
            string queryParams = "";
            foreach (EditorQueryParam param in paramlist)
            {
                // Entries are "name": "" object properties, and the shared last-comma trim leaves
                // the final property without a trailing comma.
                queryParams += "\t\t" + $@"""{param.ParamName}"": """", //{param.ParamType}" + Environment.NewLine;

            }
            if (queryParams.Length > 0)
            {
                int lastComma = queryParams.LastIndexOf(",");
                queryParams = queryParams.Substring(0, lastComma) + queryParams.Substring(lastComma + 1, queryParams.Length - lastComma - 1);
            }

            return $@"conn.service.StartQuery(
	""{queryName}"",
	100,
	null,
	{{
{queryParams}	}},
	""{queryName}"");";
        }
        /// <summary>
        /// Builds Delphi component names from the query name. A name with an underscore past its
        /// first character is split, and each non-empty part is lowercased, capitalised and joined,
        /// so GET_USER_LIST becomes GetUserList, giving dataset dGetUserList and query
        /// qGetUserList. Other names are used as given, so "_abc" or "Abc" keep their exact text.
        /// </summary>
        private string generateDelphiCode(string queryName, List<EditorQueryParam> paramlist)
        {


            string ResultShortName = "";

            if (queryName.IndexOf("_") > 0)
            {
                string[] parts = queryName.Split(new char[] { '_' });
                foreach (string str in parts)
                {
                    string word = str.ToLower();
                    if (word != "")
                    {
                        word = word.First().ToString().ToUpper() + word.Substring(1);
                        ResultShortName += word;
                    }
                }
            }
            else
            {
                ResultShortName = queryName;
            }

            string DatasetName = "d" + ResultShortName;
            string QueryName = "q" + ResultShortName;

            // The statements disable and close the dataset, bind the session and result dataset,
            // clear the input parameters and add one AddParamIn per parameter. They then run
            // QuerySync with the original query name, move to the first row when the dataset is
            // active and re-enable controls.
            string DelphiCode = DatasetName + ".DisableControls();\r\n";
            DelphiCode += DatasetName + ".Close();\r\n";
            DelphiCode += QueryName + ".Session := self.session;\r\n";
            DelphiCode += QueryName + ".ResultDataSet := " + DatasetName + ";\r\n";
            DelphiCode += QueryName + ".ParamsIn.Clear;\r\n";
            string Params = "";
            foreach (EditorQueryParam param in paramlist)
            {
                Params += $@"{QueryName}.AddParamIn('{param.ParamName}',''); //{param.ParamType}" + Environment.NewLine;
            }
            DelphiCode += Params;
            DelphiCode += $@"{QueryName}.QuerySync('{queryName}',100);" + Environment.NewLine;
            DelphiCode += $"if {DatasetName}.Active then\n\t{DatasetName}.First;" + Environment.NewLine;
            DelphiCode += DatasetName + ".EnableControls();" + Environment.NewLine + Environment.NewLine;

            return DelphiCode;
        }

        /// <summary>
        /// Entries are "name" =&gt; "" array items with four leading tabs, trimmed of their last
        /// comma like the other builders, and wrapped in select(name, [...], 100).
        /// </summary>
        private string generatePHPCode(string queryName, List<EditorQueryParam> paramlist)
        {
            string queryParams = "";
            foreach (EditorQueryParam param in paramlist)
            {
                queryParams += "\t\t\t\t" + $@"""{param.ParamName}"" => """", //{param.ParamType}" + Environment.NewLine;

            }
            if (queryParams.Length > 0)
            {
                int lastComma = queryParams.LastIndexOf(",");
                queryParams = queryParams.Substring(0, lastComma) + queryParams.Substring(lastComma + 1, queryParams.Length - lastComma - 1);
            }

            return $@"$Q->select(""{queryName}"",[
         {queryParams}],100);";
        }
        /// <summary>
        /// Only parameter names appear, all with empty values. A repeated name gives one property.
        /// </summary>
        private string generateJSONCode(string queryName, List<EditorQueryParam> paramlist)
        {
            var queryParams = new JObject();
            foreach (EditorQueryParam param in paramlist)
            {
                queryParams[param.ParamName] = "";

            }

            // JObject.ToString gives indented JSON; an empty list gives {}.
            return queryParams.ToString();
        }

        /// <summary>
        /// A null list throws in the first builder, before any property is set. Otherwise each
        /// assignment raises its own change notice.
        /// </summary>
        public void Generate(string QueryName, List<EditorQueryParam> paramlist)
        {

            SharpCode = generateSharpCode(QueryName, paramlist);
            JavaCode = generateJavaCode(QueryName, paramlist);
            JavaScriptCode = generateJavaScriptCode(QueryName, paramlist);
            DelphiCode = generateDelphiCode(QueryName, paramlist);
            PHPCode = generatePHPCode(QueryName, paramlist);
            JSONCode = generateJSONCode(QueryName, paramlist);
        }

		public QueryCodeGenerator()
		{
            this.ChangeSrcVis = new DelegateCommand(() =>
            {
                this._changeSrcVis();
            });
		}
    }
}
