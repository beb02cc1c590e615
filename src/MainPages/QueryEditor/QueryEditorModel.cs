/*
 * Runs the query editor's server requests: loading a stored query's text and parameters, executing
 * a query in the current session, saving it and reading its object path. Each request kind has its
 * own listener, created once as a field and wired in the constructor. Results come back as C#
 * events that fire only when someone has subscribed. The start and finish of the execute, save and
 * path requests raise OnChangeActivity with true and false, so a view can show a busy state, while
 * loading has only a success handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WelranixServerAPI.Requests;
using WelranixServerAPI;
using DesktopCore;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Windows;
using UISystemBase;
using WelranixServerAPI.SystemTasks;
using WelranixServerAPI.SystemTasks.AdminTasks;


namespace AdminMonitor.MainPages.QueryEditor
{
    partial class QueryEditorModel
    {
        public delegate void QueryDelegate(string QuerySQL, List<EditorQueryParam> paramList);
        public delegate void ChangeActivity(bool Activity);
        public delegate void QueryExecutedDelegate(List<QueryParam> paramList);
        public delegate void QuerySaveDelegate(long ObjectID);
        public delegate void GotPathDelegate(List<string> path);

        private QueryTaskListener requestListener = new QueryTaskListener();
        private QueryTaskListener getQueryListener = new QueryTaskListener();
        private QueryTaskListener setQueryListener = new QueryTaskListener();

        private TaskListener getPathListener = new TaskListener();

        public event ChangeActivity OnChangeActivity = null;
        public event QueryDelegate OnGotQueryData = null;
        public event QueryExecutedDelegate OnQueryExecuted = null;
        public event GotPathDelegate OnGotPath = null;
        public event QuerySaveDelegate OnQuerySave = null;

        /// <summary>
        /// Errors of executing, saving and reading the path are shown with the server's message.
        /// </summary>
        public QueryEditorModel()
        {
            requestListener.OnQueryTaskSuccess += RequestListener_OnQueryTaskSuccess;
            requestListener.OnTaskStart += RequestTaskStart;
            requestListener.OnTaskFinished += RequestFinished;
            requestListener.OnTaskError += SetQueryListener_OnTaskError;

            setQueryListener.OnQueryTaskSuccess += SetQueryListener_OnQueryTaskSuccess;
            setQueryListener.OnTaskStart += RequestTaskStart;
            setQueryListener.OnTaskFinished += RequestFinished;
            setQueryListener.OnTaskError += SetQueryListener_OnTaskError;

            getQueryListener.OnQueryTaskSuccess += GetQueryListener_OnQueryTaskSuccess;

            getPathListener.OnTaskStart += RequestTaskStart;
            getPathListener.OnTaskFinished += RequestFinished;
            getPathListener.OnTaskError += SetQueryListener_OnTaskError;
            getPathListener.OnTaskSuccess += GetPathListener_OnTaskSuccess;
        }

        private void RequestFinished()
        {
            if (OnChangeActivity != null)
                OnChangeActivity(false);
        }

        private void RequestTaskStart()
        {
            if (OnChangeActivity != null)
                OnChangeActivity(true);
        }

        /// <summary>
        /// Hands on only the output parameter list; the query name is dropped.
        /// </summary>
        private void RequestListener_OnQueryTaskSuccess(string QueryName, QueryParamList OutParams)
        {
            if (OnQueryExecuted != null) OnQueryExecuted(OutParams.Params);
        }

        public void GetQuery( string QueryName)
        {
            CoreService.StartAdminTask(new AdminGetQuery(QueryName, 1, getQueryListener));
        }

        /// <summary>
        /// The QUERY output holds JSON whose Query field is turned back into text and parsed again,
        /// which works whether that field arrives as a nested object or as a JSON string. A missing
        /// query_text, query_params or parameter field makes these lookups throw.
        /// </summary>
        private void GetQueryListener_OnQueryTaskSuccess(string QueryName, QueryParamList OutParams)
        {
            JObject result = JObject.Parse(OutParams.GetParamByName("QUERY").ParamValue);
            JObject table = JObject.Parse(result["Query"].ToString());

            string queryText = table["query_text"].ToString();

            // Each entry maps to a lowercased EditorQueryParam, so
            // {"name":"P_ID","type":"NUMBER","isInOrOut":"IN"} becomes (p_id, number, in). The
            // query is lazy, and the ToList below runs it.
            IEnumerable<EditorQueryParam> paramList = from query_params in table["query_params"]
                                                      select new EditorQueryParam(query_params["name"].ToString().ToLower(),
                                                                                    query_params["type"].ToString().ToLower(),
                                                                                    query_params["isInOrOut"].ToString().ToLower()
                                                                                    );
            if (OnGotQueryData != null) OnGotQueryData(queryText, paramList.ToList());
        }

        /// <summary>
        /// Unlike the admin requests, this one goes through StartTask against the current session's
        /// alias, with requestListener taking the outputs.
        /// </summary>
        public void ExecuteQuery( string QueryName, QueryParamList paramList)
        {
            CoreService.StartTask(new QueryTask(QueryName, paramList, 100, requestListener), CoreService.GetCurrentSession().SessionAlias);
        }

        /// <summary>
        /// IDs and texts are passed on unchanged, and the reply arrives in
        /// SetQueryListener_OnQueryTaskSuccess.
        /// </summary>
        public void SaveQuery(long QueryID, long ParentID, string QueryName, string QueryDescr, string QuerySQL, List<QueryParam> paramList)
        {
            CoreService.StartAdminTask(new AdminSetQuery(QueryID, ParentID, QueryName, QueryDescr, QuerySQL, paramList, setQueryListener));
        }

        private void SetQueryListener_OnQueryTaskSuccess(string QueryName, QueryParamList OutParams)
        {
            // The save reply carries the stored query's ID in the query_id output, and
            // Convert.ToInt64 throws if that value cannot convert to a long.
            long queryID = Convert.ToInt64(OutParams.GetParamByName("query_id").ParamValue);
            if (OnQuerySave != null) OnQuerySave(queryID);
        }

        /// <summary>
        /// Shared by the execute, save and path listeners; the error code is ignored and only the
        /// message reaches the box.
        /// </summary>
        private void SetQueryListener_OnTaskError(TaskErrorReason code, string message)
        {
            MessageBox.Show("Произошла ошибка при выполнении операции:\n\n" + message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// The reply arrives in GetPathListener_OnTaskSuccess, which raises OnGotPath.
        /// </summary>
        public void GetQueryPath(long QueryID)
        {
            CoreService.StartAdminTask(new GetObjectPath(QueryID, getPathListener));
        }

        private void GetPathListener_OnTaskSuccess(TaskResponse taskResponse)
        {
            // Path holds the names from the query's service down to its category.
            List<string> path = JObject.Parse(taskResponse.requestBody)["Path"].Select(name => name.ToString()).ToList();
            if (OnGotPath != null) OnGotPath(path);
        }

    }
}
