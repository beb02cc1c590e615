/*
 * View model behind the query editor page. A query chosen elsewhere arrives through the event
 * aggregator. Its SQL, parameters and category path are then requested from QueryEditorModel,
 * which answers through the events wired in the constructor. Two parameter lists are kept:
 * ParamList holds every declared parameter and is what gets saved, and LaunchParamList holds only
 * the "in" ones, which carry the values used for execution. Whenever the name or launch list
 * changes, SourceCodeVM regenerates its code. The Visibility and ControlsEnabled properties drive
 * the busy indicator, login panel, output tabs and editing lock.
 */
using AdminMonitor.Events;
using AdminMonitor.MainPages.QueryEditor;
using AdminMonitor.MainPages.QueryEditor.TreeItems;
using WelranixServerAPI;
using WelranixServerAPI.SystemTasks;
using DesktopCore;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace AdminMonitor.MainPages.QueryEditor
{
    public class QueryEditorViewModel : BindableBase
    {
        /// <summary>
        /// Shared with the rest of the application: it delivers query selection and login events
        /// and carries saved-query and transfer notifications.
        /// </summary>
        protected readonly IEventAggregator _eventAggregator;
        private ObservableCollection<SessionItem> _sessionsExecutable;
        private ObservableCollection<Session> _connectionListItems;
        /// <summary>
        /// Execution inputs. RefillLaunchParams fills it with the same objects held in ParamList,
        /// while GotQueryData fills it with fresh copies that have no value yet.
        /// </summary>
        private ObservableCollection<EditorQueryParam> _launchParamList;
        /// <summary>
        /// Full parameter declaration (name, type, direction) that _SaveQuery sends to the model
        /// and RebuildParams merges scanned SQL parameters into.
        /// </summary>
        private ObservableCollection<EditorQueryParam> _paramList;
        private Session _currentConnection;
        private string _queryName;
        private string _queryDescr;
        private string _querySQL;
        private string _btnSrc;

        public ObservableCollection<SessionItem> SessionsExecutable
        {
            get => _sessionsExecutable;
            set
            {
                if (_sessionsExecutable == value)
                {
                    return;
                }
                _sessionsExecutable = value;
                RaisePropertyChanged(nameof(SessionsExecutable));
            }
        }
        public ObservableCollection<string> CategoryItems { get; set; }
        public ObservableCollection<OutParamTabItemModel> OutParamList { get; set; }
        public ObservableCollection<Session> ConnectionListItems
        {
            get => _connectionListItems;
            set
            {
                if(_connectionListItems==value)
                {
                    return;
                }
                _connectionListItems = value;
                RaisePropertyChanged(nameof(ConnectionListItems));
            }
        }
        public int TabSelectedIndex { get; set; }
        public ObservableCollection<EditorQueryParam> LaunchParamList
        {
            get => _launchParamList;
            set
            {
                if (_launchParamList == value)
                {
                    return;
                }
                _launchParamList = value;
                RaisePropertyChanged(nameof(LaunchParamList));
            }
        }
        public ObservableCollection<EditorQueryParam> ParamList
        {
            get => _paramList;
            set
            {
                if (_paramList == value)
                {
                    return;
                }
                _paramList = value;
                RaisePropertyChanged(nameof(ParamList));
            }
        }
        public Session CurrentConnection
        {
            get => _currentConnection;
            set
            {
                if(_currentConnection==value)
                {
                    return;
                }
                _currentConnection = value;
                // Selecting a connection also makes it the active session in CoreService, so the
                // picker and the service stay in step; SetUpSessions goes through this setter too.
                CoreService.SetActiveSession(CurrentConnection);
                RaisePropertyChanged(nameof(CurrentConnection));
            }
        }
        public string QueryName
        {
            get =>_queryName;
            set
            {
                if(_queryName==value)
                {
                    return;
                }
                _queryName = value;
                // Regeneration reads _launchParamList, so the list must already exist;
                // SetQueryItem assigns LaunchParamList before QueryName for that reason.
                if (QueryName != null)
                {
                    SourceCodeVM.Generate(QueryName, _launchParamList.ToList());
                }
                RaisePropertyChanged(nameof(QueryName));
            }
        }
        public string QueryDescr
        {
            get => _queryDescr;
            set
            {
                if(_queryDescr==value)
                {
                    return;
                }
                _queryDescr = value;
                RaisePropertyChanged(nameof(QueryDescr));
            }
        }
        public string QuerySQL
        {
            get => _querySQL;
            set
            {
                if(_querySQL==value)
                {                    
                    return;
                }
                _querySQL = value;
                RaisePropertyChanged(nameof(QuerySQL));
            }
        }
        public string BtnSrc
        {
            get => _btnSrc;
            set
            {
                if(_btnSrc==value)
                {
                    return;
                }
                _btnSrc = value;
                RaisePropertyChanged(nameof(BtnSrc));
            }
        }

        /// <summary>
        /// Zero or less marks a query not yet saved; SetQueryItem uses that to skip loading, and
        /// QuerySaved replaces it with the id returned by the server.
        /// </summary>
        private long QueryID { get; set; }
        /// <summary>
        /// Taken from the selected item's parent and sent with every save.
        /// </summary>
        private long CategoryID { get; set; }

        private Visibility _indicatorVisibility;
        private Visibility _outParamsVis;
        private Visibility _executeVis;
        private Visibility _stAuthVis;
        private Visibility _executeAuthVis;
        private Visibility _loginWindow;
        private Visibility _sourceCodeVis;

        /// <summary>
        /// WPF's Visibility defaults to Visible, so the indicator, output and execute panels start
        /// shown unless something collapses them.
        /// </summary>
        public Visibility IndicatorVisibility
        {
            get => _indicatorVisibility;
            set
            {
                if(_indicatorVisibility==value)
                {
                    return;
                }
                _indicatorVisibility = value;
                RaisePropertyChanged(nameof(IndicatorVisibility));
            }
        }
        public Visibility OutParamsVis
        {
            get => _outParamsVis;
            set
            {
                if (_outParamsVis == value)
                {
                    return;
                }
                _outParamsVis = value;
                RaisePropertyChanged(nameof(OutParamsVis));
            }
        }
        public Visibility ExecuteVis
        {
            get => _executeVis;
            set
            {
                if (_executeVis == value)
                {
                    return;
                }
                _executeVis = value;
                RaisePropertyChanged(nameof(ExecuteVis));
            }
        }
        public Visibility StAuthVis
        {
            get => _stAuthVis;
            set
            {
                if (_stAuthVis == value)
                {
                    return;
                }
                _stAuthVis = value;
                RaisePropertyChanged(nameof(StAuthVis));
            }
        }
        public Visibility ExecuteAuthVis
        {
            get => _executeAuthVis;
            set
            {
                if (_executeAuthVis == value)
                {
                    return;
                }
                _executeAuthVis = value;
                RaisePropertyChanged(nameof(ExecuteAuthVis));
            }
        }
        public Visibility LoginWindowVis
        {
            get => _loginWindow;
            set
            {
                if (_loginWindow == value)
                {
                    return;
                }
                _loginWindow = value;
                RaisePropertyChanged(nameof(LoginWindowVis));
            }
        }
        public Visibility SourceCodeVis
        {
            get => _sourceCodeVis;
            set
            {
                if (_sourceCodeVis == value)
                {
                    return;
                }
                _sourceCodeVis = value;
                RaisePropertyChanged(nameof(SourceCodeVis));
            }
        }

        private bool _controlsEnabled;
        public bool ControlsEnabled
        {
            get => _controlsEnabled;
            set
            {
                if(_controlsEnabled==value)
                {
                    return;
                }
                _controlsEnabled = value;
                RaisePropertyChanged(nameof(ControlsEnabled));
            }
        }
        public ICommand AddParam { get; }
        public ICommand DeleteParam { get; set; }
        public ICommand RefreshParams { get; }
        public ICommand SaveQuery { get; }
        public ICommand ExecuteRequest { get; }
        public ICommand OpenLoginWindow { get; }
        public ICommand CloseLoginWnd { get; }
        public ICommand ChangeSrcVis { get; }
        public ICommand MoveIn { get; }

        
        /// <summary>
        /// Does the server work and answers through events, so every result handler below runs on
        /// the model's callback rather than as a return value.
        /// </summary>
        private QueryEditorModel editorModel = new QueryEditorModel();

        public QueryCodeGenerator SourceCodeVM { get; set; } = new QueryCodeGenerator();
        

        public QueryEditorViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            // Each selection in the query tree reloads the whole editor through SetQueryItem.
            _eventAggregator.GetEvent<QueryItemSelected>().Subscribe((item) => { SetQueryItem(item); });
            _eventAggregator.GetEvent<ProjectLoggedIn>().Subscribe((item) => { ProjectLogged(item); });
            // Called before the model's events are wired; SetUpSessions only touches CoreService,
            // so the order does not matter here.
            SetUpSessions();

            editorModel.OnChangeActivity += ChangeActivity;
            editorModel.OnGotQueryData += GotQueryData;
            editorModel.OnQueryExecuted += QueryExecuted;
            editorModel.OnQuerySave += QuerySaved;
            editorModel.OnGotPath += GotPath;

            // These two are collapsed explicitly because the enum default would show them; BtnSrc
            // stays null until the first toggle.
            SourceCodeVis = Visibility.Collapsed;
            LoginWindowVis = Visibility.Collapsed;

            CloseLoginWnd = new DelegateCommand(_closeLoginWnd);
            OpenLoginWindow = new DelegateCommand(_openLoginWindow);
            AddParam = new DelegateCommand(addParam);
            RefreshParams = new DelegateCommand(RebuildParams);
            DeleteParam = new DelegateCommand<EditorQueryParam>(deleteParam);
            ExecuteRequest = new DelegateCommand(executeRequest);
            ChangeSrcVis = new DelegateCommand(SwitchSrcCode);
            SaveQuery = new DelegateCommand(_SaveQuery);
            MoveIn = new DelegateCommand(_moveIn);
        }

        private void GotPath(List<string> path)
        {
            // CategoryItems is a plain auto-property, so replacing it needs the manual
            // notification below for the view to update.
            CategoryItems = new ObservableCollection<string>(path);
            RaisePropertyChanged(nameof(CategoryItems));
        }

        /// <summary>
        /// Tree item last received through SetQueryItem; QuerySaved writes the saved id, name and
        /// description back into this same object before publishing it.
        /// </summary>
        private QueryItem queryItem;
        /// <summary>
        /// For a new query the returned id becomes QueryID, so the next save is sent with that id.
        /// The category path is then requested again and the updated item is published for other
        /// views.
        /// </summary>
        private void QuerySaved(long ObjectID)
        {            
            QueryID = ObjectID;
            queryItem.ObjectID = QueryID;
            queryItem.Name = QueryName;
            queryItem.Descr = QueryDescr;
            editorModel.GetQueryPath(QueryID);
            _eventAggregator.GetEvent<QueryItemSaved>().Publish(queryItem);
        }
        private void QueryExecuted(List<QueryParam> paramList)
        {
            List<OutParamTabItemModel> paramBaseItem = new List<OutParamTabItemModel>();
            foreach(QueryParam p in paramList)
            {
                // The type test ignores case, e.g. "cursor" and "Cursor" both produce a table tab
                // from GetDataTable, and every other type gets a single-value tab.
                if(p.ParamType.ToUpper().CompareTo("CURSOR")==0)
                {
                    paramBaseItem.Add(new OutParamTabItemModel() {Header=p.ParamName,CurrentParamContentViewModel=new OutCursorViewModel() { CursorData=p.GetDataTable()} });
                }
                else
                {
                    paramBaseItem.Add(new OutParamTabItemModel() { Header = p.ParamName, CurrentParamContentViewModel = new OutParamViewModel() { ParamData = p.ParamValue } });
                }
                
            }
            OutParamList = new ObservableCollection<OutParamTabItemModel>(paramBaseItem);
            RaisePropertyChanged(nameof(OutParamList));
            // TabSelectedIndex is a plain auto-property, so this assignment raises no change
            // notification.
            TabSelectedIndex = 0;
        }

        private void SwitchSrcCode()
        {
            // The caption tracks the state: while the code is visible the button offers hiding it,
            // and while it is collapsed the button offers showing it.
            if(SourceCodeVis==Visibility.Collapsed)
            {
                BtnSrc = "Скрыть исходный код";
                SourceCodeVis = Visibility.Visible;
            }
            else
            {
                BtnSrc = "Показать исходный код";
                SourceCodeVis = Visibility.Collapsed;
            }
        }

        private void _SaveQuery()
        {
            List<QueryParam> paramList = new List<QueryParam>();
            foreach (EditorQueryParam param in ParamList)
            {
                // Direction "in" is sent as 0 and every other direction as 1; values are not
                // stored, so an empty string is passed.
                paramList.Add(new QueryParam(param.ParamName, param.ParamType, "", param.ParamDir=="in"?0:1));
            }
            editorModel.SaveQuery(QueryID, CategoryID, QueryName, QueryDescr, QuerySQL,paramList);
        }
        private void executeRequest()
        {
            QueryParamList paramList = new QueryParamList();
            // Only launch parameters are sent, each paired by name with whatever value was typed
            // into it.
            foreach(EditorQueryParam param in LaunchParamList)
            {
                paramList.Add(new QueryParam(param.ParamName, param.ParamValue));
            }
            editorModel.ExecuteQuery(QueryName, paramList);
        }

        /// <summary>
        /// Handler for a loaded query. SetQueryItem has already replaced both lists with empty
        /// ones, so adding here rebuilds them from scratch. "in" parameters are copied into
        /// LaunchParamList as new objects without values.
        /// </summary>
        private void GotQueryData(string QuerySQL, List<EditorQueryParam> paramList)
        {
            this.QuerySQL = QuerySQL;
            foreach (EditorQueryParam param in paramList)
            {
                ParamList.Add(param);              
                if(param.ParamDir=="in")
                {
                    LaunchParamList.Add(new EditorQueryParam(param.ParamName, param.ParamType, param.ParamDir));
                }
            }
            SourceCodeVM.Generate(QueryName, _launchParamList.ToList());
            SetUpSessions();
            // Editing was locked in SetQueryItem while the load was pending; this unlocks it once
            // the data is in.
            ControlsEnabled = true;
        }
        private void ChangeActivity(bool Activity)
        {
            RequestExecuting(Activity);
        }
        /// <summary>
        /// True means a request is running: the spinner shows, the output tabs hide, and input is
        /// locked until false reverses all three.
        /// </summary>
        private void RequestExecuting(bool val)
        {
            if (val)
            {
                IndicatorVisibility = Visibility.Visible;
                OutParamsVis = Visibility.Collapsed;
            }
            else
            {
                IndicatorVisibility = Visibility.Collapsed;
                OutParamsVis = Visibility.Visible;
            }
            ControlsEnabled = !val;
        }
        private void RefillLaunchParams()
        {
            // Replaced rather than cleared, so the setter notifies the view of a new collection.
            LaunchParamList = new ObservableCollection<EditorQueryParam>();
            foreach(EditorQueryParam param in ParamList)
            {
                if(param.ParamDir=="in")
                {
                    LaunchParamList.Add(param);
                }
            }
            // QueryName stays null until a query item has been selected, so no code is generated
            // before then.
            if(QueryName!=null)
            {
                SourceCodeVM.Generate(QueryName, _launchParamList.ToList());
            }
        }
        private void RebuildParams()
        {
            // Parameters scanned from the current SQL text are handed to the parser's merge
            // together with ParamList, and the launch list is then rebuilt from ParamList.
            SQLParser parser = new SQLParser();
            parser.sqlMergeParameters(ParamList, parser.sqlScanParametersList(QuerySQL));
            RefillLaunchParams();
        }
        private void SetQueryItem(QueryItem queryItem)
        {
            // Locks the editor while a saved query loads; for a new query it is unlocked again at
            // the end of this method.
            ControlsEnabled = false;
            // Both lists are reset before QueryName is assigned, because the QueryName setter
            // reads the launch list.
            LaunchParamList = new ObservableCollection<EditorQueryParam>();
            ParamList = new ObservableCollection<EditorQueryParam>();
            this.queryItem = queryItem;
            QueryID = queryItem.ObjectID;
            // The item's parent supplies the category the query is saved under.
            CategoryID = queryItem.Parent.ObjectID;
            QueryName = queryItem.Name;           
            QueryDescr = queryItem.Descr;
            QuerySQL = "";
            // An existing query loads its path and SQL asynchronously, and GotPath and
            // GotQueryData fill the page in later. A new one, with id zero or less, keeps the
            // emptied fields and is ready at once.
            if (QueryID > 0)
            {                
                editorModel.GetQueryPath(QueryID);
                // The model looks the query up by name, not by QueryID.
                editorModel.GetQuery(QueryName);

            }
            else
            {
                SetUpSessions();
                ControlsEnabled = true;
            }
        }
        private void _openLoginWindow()
        {
            ControlsEnabled = false;
            LoginWindowVis = Visibility.Visible;
            // Other views listening for this event show the login; the empty string is the payload
            // sent with it.
            _eventAggregator.GetEvent<LoginInProject>().Publish("");
        }
        /// <summary>
        /// After login the panel closes, execution is offered, and the connection list is reloaded
        /// from CoreService.
        /// </summary>
        private void ProjectLogged(Session session)
        {
            LoginWindowVis = Visibility.Collapsed;
            ExecuteVis = Visibility.Visible;
            ControlsEnabled = true;
            SetUpSessions();
        }
        /// <summary>
        /// Rebuilds the connection picker from CoreService. The current session is only selected
        /// when CoreService reports one, so a null leaves the previous selection in place.
        /// </summary>
        private void SetUpSessions()
        {
            ConnectionListItems = new ObservableCollection<Session>(CoreService.GetAvailableSessions());
            Session session = CoreService.GetCurrentSession();
            if(session!=null)
            {
                CurrentConnection = session;
            }
            // With no sessions available, the sign-in prompt replaces the execute area; with at
            // least one, execution is offered.
            if(ConnectionListItems.Count>0)
            {
                StAuthVis = Visibility.Collapsed;
                ExecuteVis = Visibility.Visible;
            }
            else
            {
                StAuthVis = Visibility.Visible;
                ExecuteVis = Visibility.Collapsed;
            }

        }
        private void _closeLoginWnd()
        {
            ControlsEnabled = true;
            LoginWindowVis = Visibility.Collapsed;
        }
        /// <summary>
        /// Removing a parameter also rebuilds the launch list, so a removed "in" parameter
        /// disappears from execution inputs too.
        /// </summary>
        private void deleteParam(EditorQueryParam param)
        {
            ParamList.Remove(param);
            RefillLaunchParams();
        }
        private void addParam()
        {
            // New parameters start unnamed as varchar inputs, so each one also appears as a launch
            // parameter at once.
            ParamList.Add(new EditorQueryParam("", "varchar", "in"));
            RefillLaunchParams();
        }
        private void _moveIn()
        {
            // Only items already saved on the server, with a positive id, are published for
            // transfer.
            if(queryItem.ObjectID>0)
            {
                _eventAggregator.GetEvent<ItemTransfer>().Publish(queryItem);
            }            
        }
    }
}
