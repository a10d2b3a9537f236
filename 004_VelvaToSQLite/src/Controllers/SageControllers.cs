/*
 * Finds the SQLite tables and views whose names start with "ux" in any case, and builds one
 * generic UXBaseController for each. For every name it reads one row to get the column structure
 * and builds a runtime type from that DataTable. It then calls AddController by reflection, closed
 * over that type. Any error is logged, leaving the list with only the controllers added before it.
 */
using VelvaTo.Core.Controllers;
using VelvaTo.Core.Interfaces;
using VelvaTo.SQLite.Controllers.Sage;
using VelvaTo.SQLite.Extensions;
using VelvaTo.SQLite.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace VelvaTo.SQLite.Controllers
{
    public class SageControllers : CoreControllers, VelvaTo.SQLite.Interfaces.ISageControllers
    {
        private VelvaTo.SQLite.Interfaces.ISmartApp SmartApp;
        public RestartController Restart { get; }
        public QueryController Query { get; }
        public List<IUXBaseController> UXTables { get; } = new List<IUXBaseController>();
        public List<IUXBaseController> UXViews { get; } = new List<IUXBaseController>();

        public SageControllers(VelvaTo.SQLite.Interfaces.ISmartApp smartApp)
        {
            SmartApp = smartApp;
            Restart = new RestartController(SmartApp);
            Query = new QueryController(SmartApp);

            var queryTables = $@"SELECT name AS TABLE_NAME
            FROM sqlite_master
            WHERE type = 'table'
              AND lower(name) LIKE 'ux%'
              AND (
                SELECT lower(name)
                FROM pragma_table_info(sqlite_master.name)
                WHERE pk = 1
                LIMIT 1
              ) = 'id'
            ORDER BY name;
            ";

            // Views have no primary key, so every view whose name starts with ux is included.
            var queryViews = $@"SELECT name AS TABLE_NAME
            FROM sqlite_master
            WHERE type = 'view'
              AND lower(name) LIKE 'ux%'
            ORDER BY name;
            ";

            AddUXTables(queryTables, UXTables);
            AddUXTables(queryViews, UXViews);
        }

        private void AddUXTables(string queryToSearch, List<IUXBaseController> uXList)
        {
            var controllerTypes = new List<Type>();
            try
            {
                // All types are built before any controller is created. An error on any table
                // therefore leaves this list without any controllers.
                using (var result = new QueryController(SmartApp).DynamicSqlQueryV2(queryToSearch))
                {
                    result.Rows.Cast<DataRow>().ToList().ForEach(row =>
                    {
                        var tableName = row[0].ToString();

                        // LIMIT 1 is used because only the column structure of the result is
                        // needed.
                        using (var resultStructure = new QueryController(SmartApp).DynamicSqlQueryV2("SELECT * FROM " + tableName + " LIMIT 1"))
                        {
                            var type = resultStructure.CreateTypeFromDataTable(tableName);
                            controllerTypes.Add(type);
                        }
                    });

                    foreach (var type in controllerTypes)
                    {
                        // The type argument is known only at run time, so AddController is looked
                        // up by name and closed over the built type. GetMethod(string) finds only
                        // public methods, so AddController must stay public and keep its name. The
                        // built type must also satisfy class and new(), or MakeGenericMethod
                        // throws.
                        typeof(SageControllers).GetMethod("AddController").MakeGenericMethod(type).Invoke(this, new object[] { SmartApp, type, uXList});
                    }
                }
            }
            catch (System.Exception exc)
            {
                SmartApp.Logger.Error(exc);
            }
        }

        public void AddController<T>(VelvaTo.Core.Interfaces.ISmartApp smartApp, Type type, List<IUXBaseController> uXList) where T : class, new()
        {
            uXList.Add(new UXBaseController<T>(smartApp, type));
        }
    }
}
