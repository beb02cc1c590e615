// Stand-in for the maker's server API (not the real library): a task runs synchronously on the
// caller's thread against the session's database and reports to its listener.
using System;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;

namespace WelranixServerAPI.SystemTasks
{
    public abstract class ServerTask
    {
        internal TaskListener Listener { get; }

        protected ServerTask(TaskListener listener)
        {
            Listener = listener;
        }

        /// <summary>The server's work; what it returns goes to Succeed.</summary>
        internal abstract object Work(SqliteConnection db);

        internal abstract void Succeed(object answer);

        internal void Run(Session session)
        {
            Listener.Start();
            object answer = null;
            string error = session == null ? "Сессия не открыта" : null;
            if (error == null)
            {
                try
                {
                    using (SqliteConnection db = ServerDatabase.Open(session.address))
                        answer = Work(db);
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            }
            if (error == null)
                Succeed(answer);
            else
                Listener.Fail(session == null ? TaskErrorReason.NoSession : TaskErrorReason.ServerError, error);
            Listener.Finish();
        }
    }

    /// <summary>A task whose answer is a JSON body, given to OnTaskSuccess.</summary>
    public abstract class JsonAnswerTask : ServerTask
    {
        protected JsonAnswerTask(TaskListener listener) : base(listener)
        {
        }

        internal override void Succeed(object answer)
        {
            Listener.Succeed(new TaskResponse { requestBody = ((JObject)answer).ToString() });
        }
    }

    /// <summary>A task whose answer is a list of out-parameters, given to OnQueryTaskSuccess.</summary>
    public abstract class ParamAnswerTask : ServerTask
    {
        private readonly string queryName;

        protected ParamAnswerTask(string queryName, QueryTaskListener listener) : base(listener)
        {
            this.queryName = queryName;
        }

        internal override void Succeed(object answer)
        {
            ((QueryTaskListener)Listener).QuerySucceed(queryName, (QueryParamList)answer);
        }
    }
}
