/*
 * Shared base for the UI tests, which run against the SQLite-backed server. Each test gets a new
 * temporary database file, logs in as admin on it in the constructor, and deletes the file in
 * Dispose. The helpers run admin tasks through CoreService and read each answer from listener
 * events: a JSON body for plain tasks, or an out-parameter for query saves. This lets a test build
 * its service, category and query tree before Open, and then find tree nodes by name. Parallel
 * runs are off for the assembly because CoreService keeps its admin session and sessions in static
 * fields that every test overwrites.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using AdminMonitor.MainPages.QueryEditor;
using AdminMonitor.MainPages.QueryEditor.TreeItems;
using DesktopCore;
using Newtonsoft.Json.Linq;
using Prism.Events;
using WelranixServerAPI;
using WelranixServerAPI.SystemTasks;
using WelranixServerAPI.SystemTasks.AdminTasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AdminMonitor.Tests
{
    /// <summary>
    /// Each test logs in as admin on a fresh database file and joins the view models as the query
    /// page does: the editor and the list on one aggregator.
    /// </summary>
    public abstract class ProgramTest : IDisposable
    {
        [ModuleInitializer]
        internal static void PointConfigAtTempFolder()
        {
            // A module initializer runs once, before any test code in this assembly. Anything that
            // finds its settings through XDG_CONFIG_HOME then gets a new, empty folder on each
            // run.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "adminmonitor-config-" + Guid.NewGuid()));
        }

        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test gets its own path.
        /// ServerDatabase.Open gives a new file the schema and the admin/admin account, so the
        /// login in the constructor can succeed.
        /// </summary>
        protected readonly string database = Path.Combine(Path.GetTempPath(), "adminmonitor-" + Guid.NewGuid() + ".db");
        protected readonly EventAggregator aggregator = new EventAggregator();
        protected QueryEditorViewModel editor;
        internal QueryListViewModel list;

        protected ProgramTest()
        {
            // A null error means success, and AdminLogin has then made this session the one
            // StartAdminTask runs on.
            Assert.Null(Login(l => CoreService.AdminLogin(new Session { login = "admin", passwordEncoded = "admin", address = database }, l)));
        }

        public void Dispose()
        {
            File.Delete(database);
        }

        /// <summary>Runs a login and gives its error message, or null.</summary>
        protected static string Login(Action<LoginListener> login)
        {
            var listener = new LoginListener();
            string error = null;
            // Only the error event is handled, so a successful login leaves error null.
            listener.OnLoginError += (reason, message) => error = message;
            login(listener);
            return error;
        }

        protected static JObject Admin(Func<TaskListener, ServerTask> task)
        {
            var listener = new TaskListener();
            JObject body = null;
            listener.OnTaskSuccess += response => body = JObject.Parse(response.requestBody);
            // Listener.Fail is raised outside ServerTask.Run's try block, so the exception from
            // Assert.Fail escapes StartAdminTask and fails the test with the server's message.
            listener.OnTaskError += (reason, message) => Assert.Fail(message);
            // ServerTask.Run works on the calling thread, so the success handler has already set
            // body by the time this call returns.
            CoreService.StartAdminTask(task(listener));
            return body;
        }

        /// <summary>
        /// The task's JSON answer carries the new object's id under ObjectID. AddCategory below
        /// reads it the same way.
        /// </summary>
        protected static long AddService(string name) => (long)Admin(l => new AddServiceTask(1, name, "", l))["ObjectID"];

        protected static long AddCategory(long parentId, string name) => (long)Admin(l => new AddCategoryTask(parentId, name, "", l))["ObjectID"];

        protected static long AddQuery(long parentId, string name, string sql, params QueryParam[] queryParams)
        {
            var listener = new QueryTaskListener();
            long id = 0;
            // The saved query's id comes back as the string value of the query_id out-parameter,
            // hence the conversion. If no success is reported, id stays 0.
            listener.OnQueryTaskSuccess += (queryName, outParams) => id = Convert.ToInt64(outParams.GetParamByName("query_id").ParamValue);
            CoreService.StartAdminTask(new AdminSetQuery(0, parentId, name, "", sql, queryParams.ToList(), listener));
            return id;
        }

        /// <summary>
        /// Tests call Open only after they have added their objects. To see later changes, they
        /// call list.Refresh.
        /// </summary>
        protected void Open()
        {
            editor = new QueryEditorViewModel(aggregator);
            list = new QueryListViewModel(aggregator);
        }

        /// <summary>
        /// Gives the first node with that name in depth-first pre-order, or null when there is
        /// none.
        /// </summary>
        protected TreeItem Node(string name) => Nodes(list.TreeItems).FirstOrDefault(n => n.Name == name);

        /// <summary>
        /// Yields each item and then its descendants. A null Items is treated as empty.
        /// </summary>
        protected static IEnumerable<TreeItem> Nodes(IEnumerable<TreeItem> items) =>
            items.SelectMany(i => new[] { i }.Concat(Nodes(i.Items ?? Enumerable.Empty<TreeItem>())));
    }
}
