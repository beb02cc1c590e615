/*
 * Drives the query editor's tree of services, categories and queries by starting admin tasks
 * through CoreService and reacting to their listener events. Each task has a listener whose start
 * and finish events raise OnChangeActivity with true and false, and whose error events pass the
 * message to OnError. GetTree asks for the tree of the module id given to the constructor; GotTree
 * parses the reply into nested items, caches the top level in Nodes and raises OnGotItems. Search
 * then walks that cache for matching query items. Adding a category or service reports back
 * through OnCategorySet or OnServiceSet with an item that carries only the new ObjectID.
 */
using AdminMonitor.MainPages.QueryEditor.TreeItems;
using WelranixServerAPI.SystemTasks;
using WelranixServerAPI.SystemTasks.AdminTasks;
using DesktopCore;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;

namespace AdminMonitor.MainPages.QueryEditor
{
    public class QueryListModel
    {
        /// <summary>
        /// Listeners raise this with true when a task starts and false when it finishes, so a view
        /// can show a busy state.
        /// </summary>
        public delegate void ChangeActivity(bool Activity);
        public delegate void GotItems(List<TreeItem> Items);
        public event ChangeActivity OnChangeActivity;
        public event GotItems OnGotItems;
        public delegate void ItemSetDelegate(TreeItem categoryItem);
        public event ItemSetDelegate OnCategorySet;
        public event ItemSetDelegate OnServiceSet;
        public delegate void TaskErrorDelegate(string Message);
        public event TaskErrorDelegate OnError;

        /// <summary>
        /// Each listener carries the outcome of one kind of task to the handlers wired in the
        /// constructor.
        /// </summary>
        QueryTaskListener categoryListener = new QueryTaskListener();
        TaskListener QueryListener = new TaskListener();
        QueryTaskListener QueryListListener = new QueryTaskListener();
        TaskListener downloadQueriesListener = new TaskListener();
        TaskListener uploadQueriesListener = new TaskListener();
        TaskListener setCategoryListener = new TaskListener();
        TaskListener setServiceListener = new TaskListener();
        /// <summary>
        /// Shared by SetObjectProperty, DeleteObject and SetParent, which report only activity and
        /// errors because this listener has no success handler.
        /// </summary>
        TaskListener setPropValueListener = new TaskListener();

        /// <summary>
        /// Module id sent with every ServiceTree request made by GetTree.
        /// </summary>
        long mod_id;
        /// <summary>
        /// Top-level items of the last tree received; empty until GotTree runs, then replaced as a
        /// whole on each reply.
        /// </summary>
        List<TreeItem> Nodes = new List<TreeItem>();
        /// <summary>
        /// Filled by SetForSearch; Search gives it a new list on each call so lists returned
        /// earlier stay as they were.
        /// </summary>
        List<TreeItem> SearchResult = new List<TreeItem>();

        /// <summary>
        /// TypeName values that SetNodes compares with an exact, case-sensitive string match.
        /// </summary>
        const string SERVICE = "SERVICE";
        const string CATEGORY = "CATEGORY";
        const string QUERY = "QUERY";

        /// <summary>
        /// All handlers are attached here, before any task can start, so no early event is lost.
        /// </summary>
        public QueryListModel(long mod_id)
        {
            QueryListener.OnTaskSuccess += GotTree;
            QueryListener.OnTaskStart += QueryListener_OnTaskStart;
            QueryListener.OnTaskFinished += QueryListener_OnTaskFinished;
            QueryListener.OnTaskError += TaskError;
            QueryListListener.OnQueryTaskSuccess += QueryListListener_OnQueryTaskSuccess;
            QueryListListener.OnTaskError += TaskError;
            downloadQueriesListener.OnTaskStart += QueryListener_OnTaskStart;
            downloadQueriesListener.OnTaskFinished += QueryListener_OnTaskFinished;
            downloadQueriesListener.OnTaskSuccess += DownloadQueriesSuccess;
            uploadQueriesListener.OnTaskStart += QueryListener_OnTaskStart;
            uploadQueriesListener.OnTaskError += TaskError;
            setCategoryListener.OnTaskStart += QueryListener_OnTaskStart;
            setCategoryListener.OnTaskFinished += QueryListener_OnTaskFinished;
            setCategoryListener.OnTaskSuccess += CategorySetSuccess;
            setCategoryListener.OnTaskError += TaskError;
            setServiceListener.OnTaskStart += QueryListener_OnTaskStart;
            setServiceListener.OnTaskFinished += QueryListener_OnTaskFinished;
            setServiceListener.OnTaskSuccess += ServiceSetSuccess;
            setServiceListener.OnTaskError += TaskError;
            setPropValueListener.OnTaskStart += QueryListener_OnTaskStart;
            setPropValueListener.OnTaskFinished += QueryListener_OnTaskFinished;
            setPropValueListener.OnTaskError += TaskError;
            this.mod_id = mod_id;
        }

        /// <summary>
        /// The id is read from the reply's requestBody JSON; the raised item has every field but
        /// ObjectID left at its default.
        /// </summary>
        private void ServiceSetSuccess(TaskResponse taskResponse)
        {
            JObject body = JObject.Parse(taskResponse.requestBody);
            OnServiceSet?.Invoke(new TreeItem() { ObjectID = Convert.ToInt64(body["ObjectID"]) });
        }

        private void CategorySetSuccess(TaskResponse taskResponse)
        {
            JObject body = JObject.Parse(taskResponse.requestBody);
            OnCategorySet?.Invoke(new TreeItem() { ObjectID = Convert.ToInt64(body["ObjectID"]) });
        }

        /// <summary>
        /// Completion goes through setCategoryListener to CategorySetSuccess, which raises
        /// OnCategorySet.
        /// </summary>
        public void AddCategory(long ParentID, string Name, string Descr)
        {
            CoreService.StartAdminTask(new AddCategoryTask(ParentID, Name, Descr, setCategoryListener));
        }

        /// <summary>
        /// Uses the ModID argument, not the stored mod_id; completion goes through
        /// setServiceListener to ServiceSetSuccess.
        /// </summary>
        public void AddService(long ModID, string Name, string Descr)
        {
            CoreService.StartAdminTask(new AddServiceTask(ModID, Name, Descr, setServiceListener));
        }

        public void SetObjectProperty(long ObjectId, string PropName, string Value)
        {
            CoreService.StartAdminTask(new SetObjectPropertyTask(ObjectId, PropName, Value, setPropValueListener));
        }

        public void DeleteObject(long ObjectID)
        {
            CoreService.StartAdminTask(new DeleteObjectTask(ObjectID, setPropValueListener));
        }

        public void SetParent(long ParentID, long ObjectID)
        {
            CoreService.StartAdminTask(new SetParentTask(ParentID, ObjectID, setPropValueListener));
        }

        /// <summary>
        /// SetNodes gets a null parent, so categories and queries at the top level get ParentID -1.
        /// </summary>
        void GotTree(TaskResponse taskResponse)
        {
            Nodes = SetNodes(null, JObject.Parse(taskResponse.requestBody));
            OnGotItems?.Invoke(Nodes);
        }

        /// <summary>
        /// The reply comes back through QueryListener to GotTree, with activity raised around the
        /// task.
        /// </summary>
        public void GetTree()
        {
            CoreService.StartAdminTask(new ServiceTree(mod_id, QueryListener));
        }

        private void QueryListener_OnTaskFinished()
        {
            OnChangeActivity?.Invoke(false);
        }

        private void QueryListener_OnTaskStart()
        {
            OnChangeActivity?.Invoke(true);
        }

        /// <summary>
        /// Returns the cached list itself, not a copy, so changes made by the caller change the
        /// cache.
        /// </summary>
        public List<TreeItem> GetLocalTree()
        {
            return Nodes;
        }

        /// <summary>
        /// Walks the tree depth first and adds matching children in visiting order. Only QueryItem
        /// nodes can match; both strings are upper-cased, so "sal" matches a query named "Monthly
        /// Sales". An empty text matches every query, because Contains of an empty string is true.
        /// </summary>
        void SetForSearch(string text, TreeItem treeItem)
        {
            foreach (TreeItem child in treeItem.Items)
            {
                if (child is QueryItem && child.Name.ToUpper().Contains(text.ToUpper()))
                {
                    SearchResult.Add(child);
                }
                if (child.Items != null && child.Items.Count > 0)
                {
                    SetForSearch(text, child);
                }
            }
        }

        /// <summary>
        /// Returns an empty list before the first tree has arrived, because Nodes is empty then.
        /// </summary>
        public List<TreeItem> Search(string text)
        {
            SearchResult = new List<TreeItem>();
            // A root with no name wraps the top-level nodes so that SetForSearch can treat them as
            // children. Before GetTree has returned a tree, Nodes is empty and so is the result.
            TreeItem item = new TreeItem() { Items = new ObservableCollection<TreeItem>(Nodes) };
            SetForSearch(text, item);
            return SearchResult;
        }

        /// <summary>
        /// Builds one level from the JSON "Items" array and recurses into each service and category
        /// through its own JSON. Every entry must have TypeName, and each service or category must
        /// have its own "Items" array. Queries take their id, name and description from query_id,
        /// QueryName and QueryDescr rather than ObjectID, Name and Descr.
        /// </summary>
        List<TreeItem> SetNodes(TreeItem parent, JObject treeItems)
        {
            List<TreeItem> Result = new List<TreeItem>();
            long p_id = parent == null ? -1 : parent.ObjectID;
            // The three queries are deferred; each one runs its own pass over the Items array when
            // ToList is called below.
            IEnumerable<TreeItem> ListService = from item in treeItems["Items"].Where(item => item["TypeName"].ToString() == SERVICE)
                                                select new ServiceItem()
                                                {
                                                    ObjectID = Convert.ToInt64(item["ObjectID"]),
                                                    Name = item["Name"].ToString(),
                                                    Descr = item["Descr"].ToString(),
                                                    Json = (JObject)item
                                                };
            IEnumerable<TreeItem> ListCategory = from item in treeItems["Items"].Where(item => item["TypeName"].ToString() == CATEGORY)
                                                 select new CategoryItem()
                                                 {
                                                     ParentID = p_id,
                                                     ObjectID = Convert.ToInt64(item["ObjectID"]),
                                                     Name = item["Name"].ToString(),
                                                     Descr = item["Descr"].ToString(),
                                                     Json = (JObject)item,
                                                     Parent = parent
                                                 };
            IEnumerable<QueryItem> ListQuery = from item in treeItems["Items"].Where(item => item["TypeName"].ToString() == QUERY)
                                               select new QueryItem()
                                               {
                                                   ParentID = p_id,
                                                   Parent = parent,
                                                   ObjectID = Convert.ToInt64(item["query_id"]),
                                                   Name = item["QueryName"].ToString(),
                                                   Descr = item["QueryDescr"].ToString()
                                               };
            // The list is grouped as services, then categories, then queries, whatever their order
            // in the JSON.
            Result.AddRange(ListService.ToList());
            Result.AddRange(ListCategory.ToList());
            Result.AddRange(ListQuery.ToList());
            // Query items are leaves and are not descended into; the recursion for every other
            // item rebuilds its whole subtree.
            foreach (TreeItem treeItem in Result)
            {
                if (!(treeItem is QueryItem))
                {
                    // The children are wrapped in an ObservableCollection so a bound view can
                    // follow changes to them.
                    treeItem.Items = new ObservableCollection<TreeItem>(SetNodes(treeItem, treeItem.Json));
                }
            }
            return Result;
        }

        /// <summary>
        /// Activity is raised around this task through downloadQueriesListener, and its reply goes
        /// to DownloadQueriesSuccess.
        /// </summary>
        private void DownloadQueries()
        {
            CoreService.StartAdminTask(new AdminGetQueryStructure(downloadQueriesListener));
        }

        private void DownloadQueriesSuccess(TaskResponse taskResponse)
        {
        }

        /// <summary>
        /// Shared by most listeners; the reason code is dropped and only the message reaches
        /// OnError.
        /// </summary>
        private void TaskError(TaskErrorReason code, string message)
        {
            OnError?.Invoke(message);
        }

        private void QueryListListener_OnQueryTaskSuccess(string QueryName, QueryParamList OutParams)
        {

        }        
    }
}
