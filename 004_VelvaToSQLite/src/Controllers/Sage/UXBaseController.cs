/*
 * Generic CRUD over one table for entity type T, returning SmartResponse results. The table name
 * comes from T's TableNameAttribute, or else T's class name. Each operation builds SQL with the
 * ClassExtensions helpers, runs it through a new QueryController, and rereads the affected row by
 * ID through GetEntities. Exceptions become failure responses rather than being thrown.
 */
using VelvaTo.Core.Extensions;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using VelvaTo.Core.CustomAttributes;

namespace VelvaTo.SQLite.Controllers.Sage
{
    public class UXBaseController<T> : IUXBaseController where T : class, new()
    {
        private readonly ISmartApp smartApp;
        private readonly string entityName;
        private readonly Type type;

        /// <summary>
        /// Lower-cased for callers only; the SQL statements use the name as found.
        /// </summary>
        public string EntityName => entityName.ToLower();
        public Type Type => type;

        /// <summary>
        /// The type argument is stored as given and plays no part in the table name or the queries,
        /// which use T.
        /// </summary>
        public UXBaseController(ISmartApp smartApp, Type type)
        {
            this.smartApp = smartApp ?? throw new ArgumentNullException(nameof(smartApp));
            this.entityName = GetTableName();
            this.type = type;
        }

        public SmartResponse Get(string whereClause = "")
        {
            try
            {
                var data = GetEntities(whereClause).Cast<object>().ToList();

                return new SmartResponse
                {
                    Status = HttpStatusCode.OK,
                    Data = data
                };
            }
            catch (Exception ex)
            {
                return new SmartResponse().GetFailed(entityName, string.Empty, ex.Message);
            }
        }

        public SmartResponse Post(object entity)
        {
            try
            {
                // The ID column is left out of the insert so the database assigns it; a returned
                // ID of 0 is reported as a failed post, otherwise the stored row is read back.
                var id = new QueryController(smartApp).ExecuteSqlCommandWithLastID(entity.BuildInsertStatement(entityName, new List<string>() { "ID" }));
                if (id == 0)
                    return new SmartResponse().PostFailed(entityName);
                else
                    return new SmartResponse
                    {
                        Status = HttpStatusCode.OK,
                        Data = GetEntityByID(id)
                    };
            }
            catch (Exception ex)
            {
                return new SmartResponse().PostFailed(entityName, ex.Message);
            }
        }

        public SmartResponse Patch(object entity)
        {
            try
            {
                // Updates by the entity's ID property, read through reflection; an entity without
                // that property throws and ends in PostFailed.
                int numberOfAffectedRows = new QueryController(smartApp).ExecuteSqlCommandWithAffectedRows(entity.BuildUpdateStatement(entityName, "ID", entity.GetType().GetProperty("ID").GetValue(entity), new List<string>() { "ID" }));

                if (numberOfAffectedRows == 0)
                    return new SmartResponse().PostFailed(entityName);
                else
                {
                    // The ID is unboxed to long, so an ID property of any other type throws here
                    // and is reported as a failed post.
                    return new SmartResponse
                    {
                        Status = HttpStatusCode.OK,
                        Data = GetEntityByID((long)entity.GetType().GetProperty("ID").GetValue(entity))
                    };
                }
            }
            catch (Exception ex)
            {
                return new SmartResponse().PostFailed(entityName, ex.Message);
            }
        }

        public SmartResponse Delete(long ID)
        {
            try
            {
                // Three failure outcomes: a missing row gives NotFound, zero affected rows gives
                // PostFailed, and a row still present after the delete gives DeleteFailed.
                if (GetEntityByID(ID) == null)
                    return new SmartResponse().NotFound(entityName, ID.ToString());

                var numberOfAffectedRows = new QueryController(smartApp).ExecuteSqlCommandWithAffectedRows(VelvaTo.Core.Extensions.ClassExtensions.BuildDeleteStatement(entityName, "ID", ID));

                if (numberOfAffectedRows == 0)
                    return new SmartResponse().PostFailed(entityName);
                else if (GetEntityByID(ID) != null)
                    return new SmartResponse().DeleteFailed(entityName, ID.ToString(), "");
                else
                    return new SmartResponse().OkWithoutSerializer("DELETE WITH SUCCESS");
            }

            catch (Exception ex)
            {
                return new SmartResponse().DeleteFailed(entityName, ID.ToString(), ex.Message);
            }
        }

        public List<object> GetEntities(string whereClause = "")
        {
            StringBuilder sb = new StringBuilder(ClassExtensions.BuildSelectStatement<T>(entityName));

            // whereClause is appended verbatim after "where", so it must already be valid SQL for
            // this table.
            if (!string.IsNullOrEmpty(whereClause))
                sb.Append(" where " + whereClause + " ");

            return new QueryController(smartApp).DynamicSqlQueryV2(sb.ToString()).ToObjectList<T>().Cast<object>().ToList();
        }

        private T GetEntityByID(long ID)
        {
            // Single-row lookup used after every write; null when no row has that ID.
            return GetEntities($" ID = {ID} ").FirstOrDefault() as T;
        }

        // Retrieve the table name from the class attribute
        private string GetTableName()
        {
            var tableNameAttribute = typeof(T).GetCustomAttributes(typeof(TableNameAttribute), true)
                .FirstOrDefault() as TableNameAttribute;

            return tableNameAttribute?.TableName ?? typeof(T).Name;
        }

        /// <summary>
        /// Builds and runs the same query as GetEntities.
        /// </summary>
        public List<object> GetEntitiesAsObjects(string whereClause = "")
        {
            StringBuilder sb = new StringBuilder(VelvaTo.Core.Extensions.ClassExtensions.BuildSelectStatement<T>(entityName));

            if (!string.IsNullOrEmpty(whereClause))
                sb.Append(" where " + whereClause + " ");

            return new QueryController(smartApp).DynamicSqlQueryV2(sb.ToString()).ToObjectList<T>().Cast<object>().ToList();
        }
    }
}
