/*
 * Fills in default values for the Swagger parameters of two operations, so the UI form opens
 * prefilled. Operations are matched by exact operationId, and parameters by exact, case-sensitive
 * name. A default that is already set is never replaced. Each parameter runs through every check,
 * but at most one check can match a given operation and name.
 */
using System;
using System.Web;
using System.Web.Http.Description;
using System.Web.Http.Results;
using System.Web.Http;
using Swashbuckle.Swagger;

using VelvaTo.Core.Extensions;
using VelvaTo.Core.Enums;
using static VelvaTo.Core.Enums.Enums;

namespace VelvaTo.SQLServer.Filters
{
    internal class AddDefaultValues : IOperationFilter
    {
        /// <summary>
        /// Operation and parameter names these defaults are matched against, and the values they
        /// receive.
        /// </summary>
        private const string _PrintDocument = "PrintDocument";
        private const string _GetItemTransactionV3 = "GetItemTransactionV3";

        private const string _SAFT_Get = "SAFT_Get";
        private const string _SAFT_Get_Version = "Version";
        private const string _SAFT_Get_Version_Value = "1.04";
        private const string _SAFT_Get_InitialDate = "InitialDate";
        private const string _SAFT_Get_FinalDate = "FinalDate";
        private const string _SAFT_Get_SaftSimplified = "SaftSimplified";
        private const string _SAFT_Get_Date_Format = "yyyy-MM-dd";
        private const string _SAFT_Get_SaftType = "SaftType";
        /// <summary>
        /// Enum defaults are written as strings through ToString, which gives the member name
        /// rather than the number.
        /// </summary>
        private const SaftTypeEnum _SAFT_Get_SaftTypeValue = SaftTypeEnum.FaturaçaoT;
        private const string _SAFT_Get_TransmissionStatus = "TransmissionStatus";
        private const TransmissionStatusEnum _SAFT_Get_TransmissionStatusValue = TransmissionStatusEnum.TransmissionStatusT;

        public void Apply(Operation operation, SchemaRegistry schemaRegistry, ApiDescription apiDescription)
        {
            if (operation.parameters != null)
            {
                foreach (Parameter param in operation.parameters)
                {
                    if (operation.operationId == _GetItemTransactionV3 && param.name == _PrintDocument && param.@default == null)
                    {
                        param.@default = false;
                    }

                    if (operation.operationId == _SAFT_Get && param.name == _SAFT_Get_Version && param.@default == null)
                    {
                        param.@default = _SAFT_Get_Version_Value;
                    }

                    if (operation.operationId == _SAFT_Get && param.name == _SAFT_Get_InitialDate && param.@default == null)
                    {
                        // InitialDate and FinalDate are computed when the Swagger document is
                        // generated. Both start from today moved back one month and then pass
                        // through ToStartMonth or ToEndMonth. The results are formatted as
                        // yyyy-MM-dd.
                        param.@default = DateTime.Now.Date.AddMonths(-1).ToStartMonth().Date.ToString(_SAFT_Get_Date_Format);
                    }

                    if (operation.operationId == _SAFT_Get && param.name == _SAFT_Get_FinalDate && param.@default == null)
                    {
                        param.@default = DateTime.Now.Date.AddMonths(-1).ToEndMonth().Date.ToString(_SAFT_Get_Date_Format);
                    }

                    if (operation.operationId == _SAFT_Get && param.name == _SAFT_Get_SaftType && param.@default == null)
                    {
                        param.@default = _SAFT_Get_SaftTypeValue.ToString();
                    }

                    if (operation.operationId == _SAFT_Get && param.name == _SAFT_Get_TransmissionStatus && param.@default == null)
                    {
                        param.@default = _SAFT_Get_TransmissionStatusValue.ToString();
                    }

                    if (operation.operationId == _SAFT_Get && param.name == _SAFT_Get_SaftSimplified && param.@default == null)
                    {
                        param.@default = true;
                    }

                }

            }


        }
    }
}
