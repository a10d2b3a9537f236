/*
 * Generic create, read, update and delete operations on one table for entity type T. The table
 * name comes from T's TableNameAttribute or, failing that, T's class name. SQL is built by
 * extension methods, reads go through smartApp.DTO.GetDataTable and are mapped back to T, and
 * writes go through a new QueryController per call. Every record is addressed by an ID column, and
 * the public operations catch exceptions and return them as failed SmartResponse objects instead
 * of throwing.
 */
using Newtonsoft.Json;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Web.Http;
using VelvaTo.Core.CustomAttributes;
using VelvaTo.Core.Extensions;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Utilities;

namespace VelvaTo.SQLServer.Controllers.Sage
{
    public class UXBaseController<T> : IUXBaseController where T : class, new()
    {
        private readonly ISmartApp smartApp;
        /// <summary>
        /// Holds the table name in its original case; queries use this value, while EntityName
        /// exposes a lower-cased copy.
        /// </summary>
        private readonly string entityName;
        /// <summary>
        /// Stored and exposed through Type only; queries are built from T, not from this value.
        /// </summary>
        private readonly Type type;

        public string EntityName
        {
            get
            {
                return entityName.ToLower();
            }
        }

        public Type Type
        {
            get
            {
                return type;
            }
        }

        public UXBaseController(ISmartApp smartApp, Type type)
        {
            this.smartApp = smartApp ?? throw new ArgumentNullException(nameof(smartApp));
            // GetTableName depends only on T, so it can run before type is assigned.
            entityName = GetTableName();
            this.type = type;
        }

        /// <summary>
        /// whereClause is appended raw after where, so callers pass a valid SQL condition; empty
        /// means all rows.
        /// </summary>
        public SmartResponse Get(string whereClause = "")
        {
            try
            {
                var smartResponseData = GetEntities(whereClause).Cast<object>().ToList();

                return new SmartResponse()
                {
                    Status = HttpStatusCode.OK,
                    Data = smartResponseData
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
                // Builds an INSERT that leaves out ID and returns the new row's ID; 0 is taken as
                // a failed insert.
                var insertQuery = entity.BuildInsertStatement(entityName, new List<string> { "ID" });
                int lastID = new QueryController(smartApp).ExecuteSqlCommandWithLastID(insertQuery);

                if (lastID == 0)
                {
                    return new SmartResponse().PostFailed(entityName);
                }

                // Re-reads the row by its new ID so the response carries the values as stored.
                return new SmartResponse()
                {
                    Status = HttpStatusCode.OK,
                    Data = GetEntityByID(lastID)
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
                // The entity needs a public ID property; without one GetProperty returns null, the
                // call throws, and the catch returns a failed response. The UPDATE sets every
                // column except ID on the row with that ID.
                var updateQuery = entity.BuildUpdateStatement(entityName, "ID", entity.GetType().GetProperty("ID").GetValue(entity), new List<string> { "ID" });

                var rowsAffected = new QueryController(smartApp).ExecuteSqlCommandWithAffectedRows(updateQuery);

                if (rowsAffected == 0)
                {
                    return new SmartResponse().PostFailed(entityName);
                }

                // The boxed ID must be a long; any other type throws InvalidCastException and ends
                // in the failure response.
                var id = (long)entity.GetType().GetProperty("ID").GetValue(entity);

                return new SmartResponse()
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

        public SmartResponse Delete(long ID)
        {
            try
            {
                // Checking first lets a missing ID come back as NotFound rather than as a delete
                // failure.
                var entity = GetEntityByID(ID);
                if (entity == null)
                {
                    return new SmartResponse().NotFound(entityName, ID.ToString());
                }

                var deleteQuery = entityName.BuildDeleteStatement("ID", ID);

                var rowsAffected = new QueryController(smartApp).ExecuteSqlCommandWithAffectedRows(deleteQuery);

                if (rowsAffected == 0)
                {
                    return new SmartResponse().PostFailed(entityName);
                }

                // Ensure deletion was successful by checking if the record still exists
                var deletedEntity = GetEntityByID(ID);
                if (deletedEntity != null)
                {
                    return new SmartResponse().DeleteFailed(entityName, ID.ToString());
                }

                return new SmartResponse().OkWithoutSerializer("DELETE WITH SUCCESS");
            }
            catch (Exception ex)
            {
                return new SmartResponse().DeleteFailed(entityName, ID.ToString(), ex.Message);
            }
        }

        public List<object> GetEntities(string whereClause = "")
        {
            // The select statement is built from T's members for this table.
            var query = new StringBuilder(Core.Extensions.ClassExtensions.BuildSelectStatement<T>(entityName));
            if (!string.IsNullOrEmpty(whereClause))
            {
                query.Append(" where " + whereClause + " ");
            }
            // Rows are mapped to T, then widened to object for the non-generic caller.
            return DataTableExtensions.ToObjectList<T>(smartApp.DTO.GetDataTable(query.ToString())).Cast<object>().ToList();
        }

        /// <summary>
        /// Null when no row matches; with duplicate IDs the first row wins.
        /// </summary>
        private T GetEntityByID(long ID)
        {
            // The long is formatted without quotes, e.g. ID 42 gives where ID = 42.
            return GetEntities(string.Format(" ID = {0} ", ID)).FirstOrDefault() as T;
        }

        private string GetTableName()
        {
            var tableNameAttribute = typeof(T)
                .GetCustomAttributes(typeof(TableNameAttribute), true)
                .FirstOrDefault() as TableNameAttribute;

            // Example: a class Item with no attribute maps to table Item; the attribute is also
            // looked up on base classes.
            return tableNameAttribute?.TableName ?? typeof(T).Name;
        }

        /// <summary>
        /// Builds the same query and returns the same list as GetEntities.
        /// </summary>
        public List<object> GetEntitiesAsObjects(string whereClause = "")
        {
            var query = new StringBuilder(Core.Extensions.ClassExtensions.BuildSelectStatement<T>(entityName));
            if (!string.IsNullOrEmpty(whereClause))
            {
                query.Append(" where " + whereClause + " ");
            }
            return DataTableExtensions.ToObjectList<T>(smartApp.DTO.GetDataTable(query.ToString())).Cast<object>().ToList();
        }
    }
}
