/*
 * Drives the query editor and query list view models end to end. The tests cover showing a stored
 * query, creating and saving one, running one after a project login, rebuilding parameters from
 * SQL, generating client code and reporting server errors. Each test builds its tree with the
 * ProgramTest helpers, calls Open, and then acts through list selection and editor commands.
 * Results are asserted as soon as each command returns.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using AdminMonitor.Events;
using AdminMonitor.MainPages.QueryEditor;
using AdminMonitor.MainPages.QueryEditor.TreeItems;
using DesktopCore;
using Newtonsoft.Json.Linq;
using WelranixServerAPI;
using WelranixServerAPI.SystemTasks;
using WelranixServerAPI.SystemTasks.AdminTasks;
using Xunit;

namespace AdminMonitor.Tests
{
    public class QueryEditorTests : ProgramTest
    {
        [Fact]
        public void SelectingAStoredQueryFillsTheEditor()
        {
            // The parameters are stored with an upper-case name and type. The editor is expected
            // to show them lower-cased, with direction 0 shown as in and 1 as out.
            AddQuery(AddCategory(AddService("Отчёты"), "Продажи"), "GET_SALES", "select * from sales where region = :region",
                new QueryParam("REGION", "VARCHAR", "", 0), new QueryParam("total", "number", "", 1));
            Open();
            list.SelectedItem = Node("GET_SALES");
            Assert.Equal(Visibility.Visible, list.EditorVis);
            Assert.Equal("GET_SALES", editor.QueryName);
            Assert.Equal("select * from sales where region = :region", editor.QuerySQL);
            Assert.Equal(new[] { "region varchar in", "total number out" }, editor.ParamList.Select(p => p.ParamName + " " + p.ParamType + " " + p.ParamDir));
            // Only the in-parameter becomes a launch parameter.
            Assert.Equal("region", Assert.Single(editor.LaunchParamList).ParamName);
            // The expected CategoryItems run from the service down to the query's category.
            Assert.Equal(new[] { "Отчёты", "Продажи" }, editor.CategoryItems);
            Assert.Contains("new QueryTask(\"GET_SALES\"", editor.SourceCodeVM.SharpCode);
            Assert.Contains("\"region\"", editor.SourceCodeVM.SharpCode);
            Assert.True(editor.ControlsEnabled);
        }

        [Fact]
        public void NewQueryIsSavedAndGetsItsId()
        {
            AddCategory(AddService("Отчёты"), "Продажи");
            Open();
            // With the category selected, the new query from AddQuery is expected to become the
            // selected QueryItem.
            list.SelectedItem = Node("Продажи");
            list.AddQuery.Execute(null);
            QueryItem query = Assert.IsType<QueryItem>(list.SelectedItem);
            editor.QueryName = "NEW_QUERY";
            editor.QuerySQL = "select :id as id";
            // The :id placeholder in the SQL becomes the query's only parameter.
            editor.RefreshParams.Execute(null);
            editor.SaveQuery.Execute(null);
            // A positive ObjectID shows that the save wrote the server's id back into the same
            // list item.
            Assert.True(query.ObjectID > 0);
            Assert.Equal("NEW_QUERY", query.Name);
            Assert.Equal(new[] { "Отчёты", "Продажи" }, editor.CategoryItems);

            // Refresh reloads the tree from the server. Finding the query by name with the same
            // id, and getting its SQL and its parameter back on reselection, proves the save was
            // stored.
            list.Refresh.Execute(null);
            list.SelectedItem = Node("NEW_QUERY");
            Assert.Equal(query.ObjectID, list.SelectedItem.ObjectID);
            Assert.Equal("select :id as id", editor.QuerySQL);
            Assert.Equal("id", Assert.Single(editor.ParamList).ParamName);
        }

        [Fact]
        public void QueryExecutedAfterAProjectLoginFillsTheResultTabs()
        {
            AddQuery(AddCategory(AddService("Отчёты"), "Продажи"), "GET_TOTALS",
                "select :region as region, 10 as total union all select 'север', 20",
                new QueryParam("region", "varchar", "", 0), new QueryParam("rows", "cursor", "", 1), new QueryParam("total", "number", "", 1));
            Open();
            list.SelectedItem = Node("GET_TOTALS");
            editor.OpenLoginWindow.Execute(null);
            Assert.Equal(Visibility.Visible, editor.LoginWindowVis);
            // The session has no address, so CoreService.Login copies the admin session's address
            // and the project login uses the same test database.
            var session = new Session { SessionAlias = "Продажи", login = "admin", passwordEncoded = "admin" };
            Assert.Null(Login(l => CoreService.Login(session, l)));
            // QueryEditor relays the login control's success as ProjectLoggedIn.
            aggregator.GetEvent<ProjectLoggedIn>().Publish(session);
            Assert.Equal(Visibility.Collapsed, editor.LoginWindowVis);
            Assert.Same(session, editor.CurrentConnection);
            Assert.Equal(Visibility.Visible, editor.ExecuteVis);

            // Records each ControlsEnabled change. The expected false then true means the controls
            // are turned off for the run and turned back on after it.
            var enabled = new List<bool>();
            editor.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(editor.ControlsEnabled))
                    enabled.Add(editor.ControlsEnabled);
            };
            // Binds "юг" to :region in the first row of the UNION. The second row supplies 'север'
            // and 20 itself.
            editor.LaunchParamList[0].ParamValue = "юг";
            editor.ExecuteRequest.Execute(null);
            Assert.Equal(new[] { "rows", "total" }, editor.OutParamList.Select(t => t.Header));
            DataTable rows = ((OutCursorViewModel)editor.OutParamList[0].CurrentParamContentViewModel).CursorData;
            Assert.Equal(new object[] { "юг", "север" }, rows.Rows.Cast<DataRow>().Select(r => r["region"]));
            // total comes from the first row only: the stub gives a non-cursor out-parameter the
            // same-named column of row one, 10, as the text "10". The cursor rows gets both rows
            // as JSON.
            Assert.Equal("10", ((OutParamViewModel)editor.OutParamList[1].CurrentParamContentViewModel).ParamData);
            Assert.Equal(new[] { false, true }, enabled);
            Assert.Equal(Visibility.Collapsed, editor.IndicatorVisibility);
            Assert.Equal(Visibility.Visible, editor.OutParamsVis);
        }

        [Fact]
        public void ParametersAreRebuiltFromSql()
        {
            AddService("Отчёты");
            Open();
            list.AddQuery.Execute(null);
            // Expects :commented in the line comment and :hidden in the block comment to be
            // ignored. :a is expected once although it appears twice, and :B keeps its case.
            editor.QuerySQL = "select * from sales -- :commented\nwhere a = :a\nand b = :B /* :hidden */ and c = :a";
            editor.RefreshParams.Execute(null);
            Assert.Equal(new[] { "a", "B" }, editor.ParamList.Select(p => p.ParamName));
            editor.QuerySQL = "select :A, :c";
            editor.RefreshParams.Execute(null);
            // The second refresh keeps a and B though the new SQL lacks B. It adds only c, so :A
            // is taken as the existing a without regard to case.
            Assert.Equal(new[] { "a", "B", "c" }, editor.ParamList.Select(p => p.ParamName));
            // Parameters found in SQL default to varchar and in.
            Assert.All(editor.ParamList, p => Assert.Equal("varchar in", p.ParamType + " " + p.ParamDir));
            Assert.Equal(editor.ParamList, editor.LaunchParamList);
        }

        [Fact]
        public void CodeIsGeneratedForEachLanguage()
        {
            AddQuery(AddCategory(AddService("Отчёты"), "Продажи"), "GET_USER_LIST", "select :id, :name",
                new QueryParam("id", "number", "", 0), new QueryParam("name", "varchar", "", 0));
            Open();
            list.SelectedItem = Node("GET_USER_LIST");
            QueryCodeGenerator code = editor.SourceCodeVM;
            // Removing \r lets the expected line breaks match on either line-ending convention.
            Assert.StartsWith("CoreService.StartTask(\n\tnew QueryTask(\"GET_USER_LIST\",", code.SharpCode.Replace("\r", ""));
            // Each parameter line ends with a comment giving its type. Only the last one has no
            // trailing comma.
            Assert.Contains("\"\"), //number", code.SharpCode);
            Assert.Contains("\"\") //varchar", code.SharpCode);
            Assert.Contains("conn.service.StartQuery(", code.JavaCode);
            Assert.EndsWith("\"GET_USER_LIST\");", code.JavaCode);
            Assert.Contains("qGetUserList.AddParamIn('id',''); //number", code.DelphiCode);
            // The Delphi variable's name is built from the query name. The same 100 appears in the
            // JavaScript call.
            Assert.Contains("qGetUserList.QuerySync('GET_USER_LIST',100);", code.DelphiCode);
            Assert.StartsWith("$Q->select(\"GET_USER_LIST\",[", code.PHPCode);
            Assert.Contains("\"name\" => \"\" //varchar", code.PHPCode);
            // The JSON sample has one property per in-parameter, in order.
            Assert.Equal(new[] { "id", "name" }, JObject.Parse(code.JSONCode).Properties().Select(p => p.Name));
            Assert.StartsWith("conn.service.StartQuery(\n\t\"GET_USER_LIST\",\n\t100,\n\tnull,\n\t{", code.JavaScriptCode.Replace("\r", ""));
            Assert.Contains("\"id\": \"\", //number", code.JavaScriptCode);
            Assert.Contains("\"name\": \"\" //varchar", code.JavaScriptCode);
            Assert.EndsWith("},\n\t\"GET_USER_LIST\");", code.JavaScriptCode.Replace("\r", ""));

            editor.AddParam.Execute(null);
            editor.AddParam.Execute(null);
            // The two new unnamed parameters show up as a single "" key.
            Assert.Equal(new[] { "id", "name", "" }, JObject.Parse(code.JSONCode).Properties().Select(p => p.Name));

            // Deleting name leaves id and the two unnamed parameters in the launch list, and the
            // JSON still shows one "" key.
            editor.DeleteParam.Execute(editor.ParamList[1]);
            Assert.Equal(new[] { "id", "", "" }, editor.LaunchParamList.Select(p => p.ParamName));
            Assert.Equal(new[] { "id", "" }, JObject.Parse(code.JSONCode).Properties().Select(p => p.Name));
        }

        [Fact]
        public void ExecuteAndSaveErrorsShowTheServerMessage()
        {
            long category = AddCategory(AddService("Отчёты"), "Продажи");
            // The stub runs this text as SQLite SQL, and SQLite's syntax error message reaches the
            // editor through ServerTask.Run's catch block.
            AddQuery(category, "BROKEN", "selec nothing");
            Open();
            list.SelectedItem = Node("BROKEN");
            Assert.Null(Login(l => CoreService.Login(new Session { SessionAlias = "Продажи", login = "admin", passwordEncoded = "admin" }, l)));
            // MessageBox.LastText is cleared so the assertions see only the message from this
            // command.
            MessageBox.LastText = null;
            editor.ExecuteRequest.Execute(null);
            Assert.StartsWith("Произошла ошибка при выполнении операции:\n\n", MessageBox.LastText);
            Assert.Contains("near \"selec\"", MessageBox.LastText);

            // The category is deleted while its query is still open. The save then fails with the
            // message ServerDatabase.Find gives for an id it cannot find, here the category's id.
            Admin(l => new DeleteObjectTask(category, l));
            MessageBox.LastText = null;
            editor.SaveQuery.Execute(null);
            Assert.Contains("Объект " + category + " не найден", MessageBox.LastText);
        }
    }
}
