// Stand-in for the maker's server API (not the real library): query parameters.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;

namespace WelranixServerAPI.SystemTasks
{
    public class QueryParam
    {
        public string ParamName { get; set; }
        public string ParamType { get; set; }
        /// <summary>The value; for a cursor, its rows as a JSON array of objects.</summary>
        public string ParamValue { get; set; }
        /// <summary>0 for an in-parameter, 1 for an out-parameter.</summary>
        public int Direction { get; set; }

        public QueryParam(string name, string value)
        {
            ParamName = name;
            ParamValue = value;
        }

        public QueryParam(string name, string type, string value, int direction)
        {
            ParamName = name;
            ParamType = type;
            ParamValue = value;
            Direction = direction;
        }

        public DataTable GetDataTable()
        {
            return JsonConvert.DeserializeObject<DataTable>(ParamValue);
        }
    }

    public class QueryParamList
    {
        public List<QueryParam> Params { get; } = new List<QueryParam>();

        public void Add(QueryParam param)
        {
            Params.Add(param);
        }

        public QueryParam GetParamByName(string name)
        {
            return Params.FirstOrDefault(p => p.ParamName == name);
        }
    }
}
