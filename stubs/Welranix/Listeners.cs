// Stand-in for the maker's server API (not the real library): the listeners that a task reports
// to, in the order start, success or error, finished.
using System;

namespace WelranixServerAPI.SystemTasks
{
    public enum TaskErrorReason
    {
        NoSession,
        ServerError
    }

    public enum LoginErrorReason
    {
        WrongLogin,
        ServerUnavailable
    }

    public class TaskResponse
    {
        /// <summary>The answer as JSON text.</summary>
        public string requestBody { get; set; }
    }

    public class TaskListener
    {
        public event Action OnTaskStart;
        public event Action OnTaskFinished;
        public event Action<TaskResponse> OnTaskSuccess;
        public event Action<TaskErrorReason, string> OnTaskError;

        internal void Start() => OnTaskStart?.Invoke();
        internal void Finish() => OnTaskFinished?.Invoke();
        internal void Succeed(TaskResponse response) => OnTaskSuccess?.Invoke(response);
        internal void Fail(TaskErrorReason reason, string message) => OnTaskError?.Invoke(reason, message);
    }

    public class QueryTaskListener : TaskListener
    {
        public event Action<string, QueryParamList> OnQueryTaskSuccess;

        internal void QuerySucceed(string queryName, QueryParamList outParams) => OnQueryTaskSuccess?.Invoke(queryName, outParams);
    }

    public class LoginListener : TaskListener
    {
        public event Action<Session> OnLogin;
        public event Action<LoginErrorReason, string> OnLoginError;

        internal void LoggedIn(Session session) => OnLogin?.Invoke(session);
        internal void LoginFailed(LoginErrorReason reason, string message) => OnLoginError?.Invoke(reason, message);
    }
}
