// Stand-in for the maker's application server (not the real one): its data lives in the SQLite
// database file whose path is the session's address. A new file gets the schema and one account,
// admin / admin.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using WelranixServerAPI.SystemTasks;

namespace WelranixServerAPI
{
    /// <summary>A service, category or query of the object tree.</summary>
    internal class ServerObject
    {
        public long Id;
        public long? ParentId;
        public long? ModId;
        public string TypeName;
        public string Name;
        public string Descr;
        public string QueryText;
    }

    internal static class ServerDatabase
    {
        private const string Schema = @"
CREATE TABLE IF NOT EXISTS users (login TEXT PRIMARY KEY, password TEXT NOT NULL);
CREATE TABLE IF NOT EXISTS objects (
    object_id INTEGER PRIMARY KEY,
    parent_id INTEGER,
    mod_id INTEGER,
    type_name TEXT NOT NULL,
    name TEXT NOT NULL,
    descr TEXT NOT NULL DEFAULT '',
    query_text TEXT);
CREATE TABLE IF NOT EXISTS query_params (
    query_id INTEGER NOT NULL,
    name TEXT NOT NULL,
    type TEXT NOT NULL,
    direction INTEGER NOT NULL);
INSERT INTO users (login, password) SELECT 'admin', 'admin' WHERE NOT EXISTS (SELECT 1 FROM users);";

        public static SqliteConnection Open(string path)
        {
            var db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ToString());
            try
            {
                db.Open();
                Execute(db, Schema);
            }
            catch
            {
                db.Dispose();
                throw;
            }
            return db;
        }

        public static SqliteCommand Command(SqliteConnection db, string sql, params (string Name, object Value)[] values)
        {
            SqliteCommand command = db.CreateCommand();
            command.CommandText = sql;
            foreach (var value in values)
                command.Parameters.AddWithValue(value.Name, value.Value ?? DBNull.Value);
            return command;
        }

        public static int Execute(SqliteConnection db, string sql, params (string Name, object Value)[] values)
        {
            using (SqliteCommand command = Command(db, sql, values))
                return command.ExecuteNonQuery();
        }

        public static long Insert(SqliteConnection db, string sql, params (string Name, object Value)[] values)
        {
            Execute(db, sql, values);
            using (SqliteCommand command = Command(db, "SELECT last_insert_rowid()"))
                return (long)command.ExecuteScalar();
        }

        public static List<ServerObject> Objects(SqliteConnection db)
        {
            var result = new List<ServerObject>();
            using (SqliteCommand command = Command(db, "SELECT object_id, parent_id, mod_id, type_name, name, descr, query_text FROM objects ORDER BY object_id"))
            using (SqliteDataReader reader = command.ExecuteReader())
                while (reader.Read())
                    result.Add(new ServerObject
                    {
                        Id = reader.GetInt64(0),
                        ParentId = reader.IsDBNull(1) ? (long?)null : reader.GetInt64(1),
                        ModId = reader.IsDBNull(2) ? (long?)null : reader.GetInt64(2),
                        TypeName = reader.GetString(3),
                        Name = reader.GetString(4),
                        Descr = reader.GetString(5),
                        QueryText = reader.IsDBNull(6) ? null : reader.GetString(6)
                    });
            return result;
        }

        public static ServerObject Find(List<ServerObject> objects, long id)
        {
            ServerObject found = objects.FirstOrDefault(o => o.Id == id);
            if (found == null)
                throw new InvalidOperationException("Объект " + id + " не найден");
            return found;
        }

        /// <summary>The object's chain from its service down to the object itself.</summary>
        public static List<ServerObject> Chain(List<ServerObject> objects, long id)
        {
            var chain = new List<ServerObject>();
            for (ServerObject o = Find(objects, id); o != null; o = o.ParentId == null ? null : Find(objects, o.ParentId.Value))
                chain.Insert(0, o);
            return chain;
        }

        public static ServerObject FindQuery(SqliteConnection db, string name, long? modId)
        {
            List<ServerObject> objects = Objects(db);
            ServerObject found = objects.FirstOrDefault(o => o.TypeName == "QUERY" && o.Name == name
                && (modId == null || Chain(objects, o.Id)[0].ModId == modId));
            if (found == null)
                throw new InvalidOperationException("Запрос " + name + " не найден");
            return found;
        }

        public static List<QueryParam> Params(SqliteConnection db, long queryId)
        {
            var result = new List<QueryParam>();
            using (SqliteCommand command = Command(db, "SELECT name, type, direction FROM query_params WHERE query_id = $id ORDER BY rowid", ("$id", queryId)))
            using (SqliteDataReader reader = command.ExecuteReader())
                while (reader.Read())
                    result.Add(new QueryParam(reader.GetString(0), reader.GetString(1), null, reader.GetInt32(2)));
            return result;
        }

        /// <summary>{"Items":[…]}: the given services with their categories and queries below them.</summary>
        public static JObject Tree(List<ServerObject> objects, IEnumerable<ServerObject> services)
        {
            return new JObject { ["Items"] = Items(objects, services) };
        }

        private static JArray Items(List<ServerObject> objects, IEnumerable<ServerObject> children)
        {
            return new JArray(children.Select(o => o.TypeName == "QUERY"
                ? new JObject { ["TypeName"] = o.TypeName, ["query_id"] = o.Id, ["QueryName"] = o.Name, ["QueryDescr"] = o.Descr }
                : new JObject
                {
                    ["TypeName"] = o.TypeName,
                    ["ObjectID"] = o.Id,
                    ["Name"] = o.Name,
                    ["Descr"] = o.Descr,
                    ["Items"] = Items(objects, objects.Where(c => c.ParentId == o.Id))
                }));
        }
    }
}
