/*
 * Runs database work through the DTO of the injected ISmartApp. It covers an insert-if-missing for
 * FuncPos rows, an upsert of the PROFILES entry in AppConfigGlobal, and a read of TenderName rows
 * into objects. It also runs an initialization script batch by batch. Provider profiles are read
 * through ProviderHelper and filtered by tender, workstation, activity and persistence.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using VelvaTo.Core.Interfaces;
using VelvaTo.Core.Models;
using JaldaZo.FenviNex.Sage.Enums;
using JaldaZo.FenviNex.Sage.Helpers;
using JaldaZo.FenviNex.Sage.Interfaces;
using JaldaZo.FenviNex.Sage.Models;

namespace JaldaZo.FenviNex.Sage.Utilities
{
    public class SQL
    {
        private readonly ISmartApp _smartApp;
        public SQL(ISmartApp smartApp)
        {
            _smartApp = smartApp;
        }

        /// <summary>
        /// Inserts only when the FuncPosID is absent, so repeated calls are harmless. func fills
        /// both FuncPosID and Code, and description fills both Name and Description.
        /// </summary>
        public void InsertFuncPos(string func, string description)
        {
            _smartApp.DTO.ExecuteCommandCommandWithAffectedRows(
                "IF NOT EXISTS (SELECT FuncPosID from FuncPos WHERE FuncPosID = @pfunc) " +
                "INSERT INTO FuncPos (FuncPosID, Code, Name, Description) VALUES(@pfunc, @pfunc, @pdescription, @pdescription) ", 15,
                _smartApp.DTO.CreateParameter("@pfunc", func, DbType.String),
                _smartApp.DTO.CreateParameter("@pdescription", description, DbType.String));
        }

        /// <summary>
        /// Never returns null: a null or empty table gives an empty list.
        /// </summary>
        public List<TenderName> GetTenderNames()
        {
            var returnValue = new List<TenderName>();

            using (var dtTenderName = _smartApp.DTO.GetDataTable("SELECT * FROM TenderName"))
            {
                if (dtTenderName == null || dtTenderName.Rows.Count == 0)
                    return returnValue;

                foreach (System.Data.DataRow dr in dtTenderName.Rows)
                {
                    // Each DBNull column falls back to 0 or an empty string, except DtAlt, which
                    // becomes null.
                    var tenderName = new TenderName
                    {
                        TenderID = dr["TenderID"] != DBNull.Value ? Convert.ToInt32(dr["TenderID"]) : 0,
                        LanguageID = dr["LanguageID"] != DBNull.Value ? dr["LanguageID"].ToString() : string.Empty,
                        Description = dr["Description"] != DBNull.Value ? dr["Description"].ToString() : string.Empty,
                        WorkstationID = dr["WorkstationID"] != DBNull.Value ? Convert.ToInt32(dr["WorkstationID"]) : 0,
                        SessionID = dr["SessionID"] != DBNull.Value ? Convert.ToInt32(dr["SessionID"]) : 0,
                        UserAlt = dr["UserAlt"] != DBNull.Value ? Convert.ToInt32(dr["UserAlt"]) : 0,
                        DtAlt = dr["DtAlt"] != DBNull.Value ? Convert.ToDateTime(dr["DtAlt"]) : (DateTime?)null,
                        HrAlt = dr["HrAlt"] != DBNull.Value ? Convert.ToDouble(dr["HrAlt"]) : 0
                    };

                    returnValue.Add(tenderName);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Splits on "GO\r\n" exactly, so a lowercase "go" or a GO followed only by "\n" does not
        /// start a new batch. Batches run in order. The first failing batch stops the rest, earlier
        /// batches remain applied, and the error is logged before false is returned.
        /// </summary>
        public bool CreateTables(string initializeDatabaseScript)
        {
            bool returnValue = true;

            try
            {
                initializeDatabaseScript.Split(new[] { "GO\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList()
                    .ForEach(ExecuteCommand);
            }
            catch (Exception e)
            {
                var message = $"Error: {e.Message} + {(e.InnerException == null ? string.Empty : e.InnerException.Message)} + Stack trace: {e.StackTrace}";
                _smartApp.Logger.Error(e, message);
                returnValue = false;
            }

            return returnValue;
        }

        public void UpdateProfiles(string jsonContainer)
        {
            var query = $"DECLARE @value NVARCHAR(MAX) = @pvalue " + Environment.NewLine
                      + $"IF NOT EXISTS (SELECT keyName FROM AppConfigGlobal WHERE keyName = 'PROFILES') " + Environment.NewLine
                      + $"INSERT AppConfigGlobal(keyName, value) VALUES ('PROFILES', @value) " + Environment.NewLine
                      + $"ELSE " + Environment.NewLine
                      + $"UPDATE AppConfigGlobal SET value=@value WHERE keyName='PROFILES' ";

            _smartApp.DTO.ExecuteCommandCommandWithAffectedRows(query, 15, _smartApp.DTO.CreateParameter("@pvalue", jsonContainer, DbType.String));
        }

        /// <summary>
        /// Returns the first active profile with the given TenderID that has an active entry for
        /// the workstation, or null when none match. Profiles with null Workstations are skipped
        /// before the match.
        /// </summary>
        public IProviderSettings GetProfileByTenderID(int TenderID, string workstationID, bool offline)
        {
            return new ProviderHelper(_smartApp).ReadProfilesDataBase(offline)
                .Profiles.Where(p => p.Workstations != null)
                .Where(p => p.Workstations.Any(c => c.Active && c.WorkstationID == workstationID) && p.TenderID == TenderID && p.Active)
                .FirstOrDefault();
        }

        /// <summary>
        /// A null provider matches any provider. Only persistent TPAs profiles with an active entry
        /// for the workstation are returned. If the profile read yields null, the null-conditional
        /// chain returns null instead of an empty list.
        /// </summary>
        public List<IProviderSettings> GetProfilesWithPersistent(bool offline, string workstationID, Enums.Enums.Provider? provider = null)
        {
            return new ProviderHelper(_smartApp).ReadProfilesDataBase(offline)?.Profiles
                .Where(p => p.IsPersistent && p.ProviderType == Enums.Enums.ProviderType.TPAs
                    && (provider == null || p.ProviderID == provider)
                    && (p.Workstations?.Any(c => c.Active && c.WorkstationID == workstationID) ?? false)).ToList();
        }

        /// <summary>
        /// Runs one script batch per call; CreateTables calls it for each batch in order.
        /// </summary>
        private void ExecuteCommand(string dbInitializeContent)
        {
            _smartApp.DTO.ExecuteCommand(dbInitializeContent);
        }
    }
}
