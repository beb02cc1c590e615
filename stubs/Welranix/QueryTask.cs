// Stand-in for the maker's server API (not the real library): runs a stored query's SQL on the
// session's database.
using System;
using System.Linq;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using WelranixServerAPI.SystemTasks;

namespace WelranixServerAPI.Requests
{
    /// <summary>
    /// Binds each in-parameter by name (:name). A cursor out-parameter gets at most fetchCount
    /// rows as JSON; any other out-parameter gets the same-named column of the first row.
    /// </summary>
    public class QueryTask : ParamAnswerTask
    {
        private readonly string name;
        private readonly QueryParamList inParams;
        private readonly int fetchCount;

        public QueryTask(string name, QueryParamList inParams, int fetchCount, QueryTaskListener listener) : base(name, listener)
        {
            this.name = name;
            this.inParams = inParams;
            this.fetchCount = fetchCount;
        }

        internal override object Work(SqliteConnection db)
        {
            ServerObject query = ServerDatabase.FindQuery(db, name, null);
            var rows = new JArray();
            using (SqliteCommand command = ServerDatabase.Command(db, query.QueryText,
                inParams.Params.Select(p => (":" + p.ParamName, (object)p.ParamValue)).ToArray()))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (rows.Count < fetchCount && reader.Read())
                {
                    var row = new JObject();
                    for (int i = 0; i < reader.FieldCount; i++)
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? JValue.CreateNull() : JToken.FromObject(reader.GetValue(i));
                    rows.Add(row);
                }
            }
            var result = new QueryParamList();
            foreach (QueryParam p in ServerDatabase.Params(db, query.Id).Where(p => p.Direction == 1))
            {
                bool cursor = string.Equals(p.ParamType, "cursor", StringComparison.OrdinalIgnoreCase);
                JToken first = rows.Count > 0 ? ((JObject)rows[0]).GetValue(p.ParamName, StringComparison.OrdinalIgnoreCase) : null;
                p.ParamValue = cursor ? rows.ToString() : first == null || first.Type == JTokenType.Null ? null : first.ToString();
                result.Add(p);
            }
            return result;
        }
    }
}
