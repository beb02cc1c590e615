// Stand-in for the maker's server API (not the real library): the administrator's tasks on the
// object tree of services, categories and stored queries.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;

namespace WelranixServerAPI.SystemTasks.AdminTasks
{
    /// <summary>The services of a module with all below them.</summary>
    public class ServiceTree : JsonAnswerTask
    {
        private readonly long modId;

        public ServiceTree(long modId, TaskListener listener) : base(listener)
        {
            this.modId = modId;
        }

        internal override object Work(SqliteConnection db)
        {
            List<ServerObject> objects = ServerDatabase.Objects(db);
            return ServerDatabase.Tree(objects, objects.Where(o => o.ParentId == null && o.ModId == modId));
        }
    }

    /// <summary>The tree of every service.</summary>
    public class AdminGetQueryStructure : JsonAnswerTask
    {
        public AdminGetQueryStructure(TaskListener listener) : base(listener)
        {
        }

        internal override object Work(SqliteConnection db)
        {
            List<ServerObject> objects = ServerDatabase.Objects(db);
            return ServerDatabase.Tree(objects, objects.Where(o => o.ParentId == null));
        }
    }

    /// <summary>Adds a service or category; its id comes back as ObjectID.</summary>
    public abstract class AddObjectTask : JsonAnswerTask
    {
        private readonly string typeName;
        private readonly long? parentId;
        private readonly long? modId;
        private readonly string name;
        private readonly string descr;

        protected AddObjectTask(string typeName, long? parentId, long? modId, string name, string descr, TaskListener listener) : base(listener)
        {
            this.typeName = typeName;
            this.parentId = parentId;
            this.modId = modId;
            this.name = name;
            this.descr = descr;
        }

        internal override object Work(SqliteConnection db)
        {
            if (parentId != null)
                ServerDatabase.Find(ServerDatabase.Objects(db), parentId.Value);
            long id = ServerDatabase.Insert(db, "INSERT INTO objects (parent_id, mod_id, type_name, name, descr) VALUES ($parent, $mod, $type, $name, $descr)",
                ("$parent", parentId), ("$mod", modId), ("$type", typeName), ("$name", name ?? ""), ("$descr", descr ?? ""));
            return new JObject { ["ObjectID"] = id };
        }
    }

    public class AddServiceTask : AddObjectTask
    {
        public AddServiceTask(long modId, string name, string descr, TaskListener listener) : base("SERVICE", null, modId, name, descr, listener)
        {
        }
    }

    public class AddCategoryTask : AddObjectTask
    {
        public AddCategoryTask(long parentId, string name, string descr, TaskListener listener) : base("CATEGORY", parentId, null, name, descr, listener)
        {
        }
    }

    /// <summary>Renames the object: SERVICE_NAME and CATEGORY_NAME are its name.</summary>
    public class SetObjectPropertyTask : JsonAnswerTask
    {
        private readonly long objectId;
        private readonly string propName;
        private readonly string value;

        public SetObjectPropertyTask(long objectId, string propName, string value, TaskListener listener) : base(listener)
        {
            this.objectId = objectId;
            this.propName = propName;
            this.value = value;
        }

        internal override object Work(SqliteConnection db)
        {
            if (propName != "SERVICE_NAME" && propName != "CATEGORY_NAME")
                throw new InvalidOperationException("Неизвестное свойство " + propName);
            if (ServerDatabase.Execute(db, "UPDATE objects SET name = $value WHERE object_id = $id", ("$value", value ?? ""), ("$id", objectId)) == 0)
                throw new InvalidOperationException("Объект " + objectId + " не найден");
            return new JObject();
        }
    }

    /// <summary>Deletes the object with all below it.</summary>
    public class DeleteObjectTask : JsonAnswerTask
    {
        private readonly long objectId;

        public DeleteObjectTask(long objectId, TaskListener listener) : base(listener)
        {
            this.objectId = objectId;
        }

        internal override object Work(SqliteConnection db)
        {
            ServerDatabase.Find(ServerDatabase.Objects(db), objectId);
            const string below = "WITH RECURSIVE below(id) AS (SELECT $id UNION ALL SELECT o.object_id FROM objects o JOIN below ON o.parent_id = below.id) ";
            ServerDatabase.Execute(db, below + "DELETE FROM query_params WHERE query_id IN below; " + below + "DELETE FROM objects WHERE object_id IN below;",
                ("$id", objectId));
            return new JObject();
        }
    }

    /// <summary>Moves objectId under parentId.</summary>
    public class SetParentTask : JsonAnswerTask
    {
        private readonly long parentId;
        private readonly long objectId;

        public SetParentTask(long parentId, long objectId, TaskListener listener) : base(listener)
        {
            this.parentId = parentId;
            this.objectId = objectId;
        }

        internal override object Work(SqliteConnection db)
        {
            List<ServerObject> objects = ServerDatabase.Objects(db);
            ServerDatabase.Find(objects, objectId);
            if (ServerDatabase.Chain(objects, parentId).Any(o => o.Id == objectId))
                throw new InvalidOperationException("Объект " + objectId + " нельзя переместить в себя");
            ServerDatabase.Execute(db, "UPDATE objects SET parent_id = $parent WHERE object_id = $id", ("$parent", parentId), ("$id", objectId));
            return new JObject();
        }
    }

    /// <summary>{"Path":[the names from the object's service down to its parent]}.</summary>
    public class GetObjectPath : JsonAnswerTask
    {
        private readonly long objectId;

        public GetObjectPath(long objectId, TaskListener listener) : base(listener)
        {
            this.objectId = objectId;
        }

        internal override object Work(SqliteConnection db)
        {
            List<ServerObject> chain = ServerDatabase.Chain(ServerDatabase.Objects(db), objectId);
            return new JObject { ["Path"] = new JArray(chain.Take(chain.Count - 1).Select(o => o.Name)) };
        }
    }

    /// <summary>A stored query's text and parameters, in the out-parameter QUERY.</summary>
    public class AdminGetQuery : ParamAnswerTask
    {
        private readonly string name;
        private readonly long modId;

        public AdminGetQuery(string name, long modId, QueryTaskListener listener) : base(name, listener)
        {
            this.name = name;
            this.modId = modId;
        }

        internal override object Work(SqliteConnection db)
        {
            ServerObject query = ServerDatabase.FindQuery(db, name, modId);
            var queryParams = new JArray(ServerDatabase.Params(db, query.Id).Select(p => new JObject
            {
                ["name"] = p.ParamName,
                ["type"] = p.ParamType,
                ["isInOrOut"] = p.Direction == 0 ? "in" : "out"
            }));
            var body = new JObject { ["Query"] = new JObject { ["query_text"] = query.QueryText ?? "", ["query_params"] = queryParams } };
            var result = new QueryParamList();
            result.Add(new QueryParam("QUERY", "varchar", body.ToString(), 1));
            return result;
        }
    }

    /// <summary>Inserts a query when its id is 0, else updates it; its id comes back in query_id.</summary>
    public class AdminSetQuery : ParamAnswerTask
    {
        private readonly long queryId;
        private readonly long parentId;
        private readonly string name;
        private readonly string descr;
        private readonly string sql;
        private readonly List<QueryParam> queryParams;

        public AdminSetQuery(long queryId, long parentId, string name, string descr, string sql, List<QueryParam> queryParams, QueryTaskListener listener)
            : base(name, listener)
        {
            this.queryId = queryId;
            this.parentId = parentId;
            this.name = name;
            this.descr = descr;
            this.sql = sql;
            this.queryParams = queryParams;
        }

        internal override object Work(SqliteConnection db)
        {
            List<ServerObject> objects = ServerDatabase.Objects(db);
            ServerDatabase.Find(objects, parentId);
            long id = queryId;
            if (id == 0)
            {
                id = ServerDatabase.Insert(db, "INSERT INTO objects (parent_id, type_name, name, descr, query_text) VALUES ($parent, 'QUERY', $name, $descr, $sql)",
                    ("$parent", parentId), ("$name", name ?? ""), ("$descr", descr ?? ""), ("$sql", sql ?? ""));
            }
            else
            {
                if (ServerDatabase.Find(objects, id).TypeName != "QUERY")
                    throw new InvalidOperationException("Объект " + id + " не является запросом");
                ServerDatabase.Execute(db, "UPDATE objects SET parent_id = $parent, name = $name, descr = $descr, query_text = $sql WHERE object_id = $id",
                    ("$parent", parentId), ("$name", name ?? ""), ("$descr", descr ?? ""), ("$sql", sql ?? ""), ("$id", id));
                ServerDatabase.Execute(db, "DELETE FROM query_params WHERE query_id = $id", ("$id", id));
            }
            foreach (QueryParam p in queryParams)
                ServerDatabase.Execute(db, "INSERT INTO query_params (query_id, name, type, direction) VALUES ($id, $name, $type, $dir)",
                    ("$id", id), ("$name", p.ParamName ?? ""), ("$type", p.ParamType ?? ""), ("$dir", p.Direction));
            var result = new QueryParamList();
            result.Add(new QueryParam("query_id", "number", id.ToString(), 1));
            return result;
        }
    }
}
