// Stand-in for the maker's core library (not the real library): logins, sessions and the running
// of tasks on the stand-in server.
using System;
using System.Collections.Generic;
using System.Linq;
using DesktopCore.Config;
using Microsoft.Data.Sqlite;
using WelranixServerAPI;
using WelranixServerAPI.Requests;
using WelranixServerAPI.SystemTasks;

namespace DesktopCore
{
    public static class CoreService
    {
        public static ConnectionConfig aConfig { get; } = new ConnectionConfig();

        private static Session adminSession;
        private static Session currentSession;
        private static readonly List<Session> sessions = new List<Session>();

        /// <summary>Checks the login against the server's users; on success admin tasks use this session.</summary>
        public static void AdminLogin(Session session, LoginListener listener)
        {
            CheckLogin(session, listener, s => adminSession = s);
        }

        /// <summary>
        /// A project login: the same check, on the admin session's server when the session names
        /// none. The session becomes available and current.
        /// </summary>
        public static void Login(Session session, LoginListener listener)
        {
            if (string.IsNullOrEmpty(session.address))
                session.address = adminSession?.address;
            CheckLogin(session, listener, s =>
            {
                sessions.RemoveAll(other => other.SessionAlias == s.SessionAlias);
                sessions.Add(s);
                currentSession = s;
            });
        }

        private static void CheckLogin(Session session, LoginListener listener, Action<Session> loggedIn)
        {
            listener.Start();
            LoginErrorReason reason = LoginErrorReason.ServerUnavailable;
            string error = string.IsNullOrEmpty(session.address) ? "Адрес сервера не задан" : null;
            if (error == null)
            {
                try
                {
                    using (SqliteConnection db = ServerDatabase.Open(session.address))
                    using (SqliteCommand command = ServerDatabase.Command(db, "SELECT COUNT(*) FROM users WHERE login = $login AND password = $password",
                        ("$login", session.login), ("$password", session.passwordEncoded)))
                    {
                        if ((long)command.ExecuteScalar() == 0)
                        {
                            reason = LoginErrorReason.WrongLogin;
                            error = "Неверный логин или пароль";
                        }
                    }
                }
                catch (Exception e)
                {
                    error = "Сервер недоступен: " + e.Message;
                }
            }
            if (error == null)
            {
                loggedIn(session);
                listener.LoggedIn(session);
            }
            else
                listener.LoginFailed(reason, error);
            listener.Finish();
        }

        public static List<Session> GetAvailableSessions()
        {
            return sessions.ToList();
        }

        public static Session GetCurrentSession()
        {
            return currentSession;
        }

        public static void SetActiveSession(Session session)
        {
            currentSession = session;
        }

        public static void StartAdminTask(ServerTask task)
        {
            task.Run(adminSession);
        }

        public static void StartTask(ServerTask task, string sessionAlias)
        {
            task.Run(sessions.FirstOrDefault(s => s.SessionAlias == sessionAlias));
        }
    }
}
