/*
 * Tests the shape of responses. A query result sent without a serializer comes back as a JToken
 * array of rows. Each failure helper sets the expected status and puts the entity and message into
 * a JToken in Data, repeating the message in Message. Enum lookup returns either a typed list or a
 * JToken error.
 */
using System.Collections.Generic;
using System.Data;
using System.Net;
using Newtonsoft.Json.Linq;
using VelvaTo.Core.Controllers;
using VelvaTo.Core.Models;
using VelvaTo.Core.Utilities;
using Xunit;

namespace VelvaTo.Core.Tests
{
    public class SmartResponseTests
    {
        [Fact]
        public void OkWithoutSerializer_CarriesTheQueryResultAsJToken()
        {
            // The Query route passes a DataTable and casts Data to JToken after the table is disposed.
            SmartResponse response;
            using (var table = new DataTable())
            {
                table.Columns.Add("Name", typeof(string));
                // The apostrophe checks that the value comes through conversion unchanged.
                table.Rows.Add("a'b");
                response = new SmartResponse().OkWithoutSerializer(table);
            }

            Assert.Equal(HttpStatusCode.OK, response.Status);
            // Data is an array of row objects keyed by column name.
            Assert.Equal("a'b", (string)((JToken)response.Data)[0]["Name"]);
        }

        /// <summary>
        /// Each row holds a response, its expected status and its message. With an empty second
        /// argument, GetFailed takes the message from the third. Helpers given no message text,
        /// such as PostFailed and NotFound, give an empty string rather than null.
        /// </summary>
        public static IEnumerable<object[]> Failures => new[]
        {
            new object[] { new SmartResponse().GetFailed("ux_t", "boom"), HttpStatusCode.BadRequest, "boom" },
            new object[] { new SmartResponse().GetFailed("ux_t", "", "boom"), HttpStatusCode.BadRequest, "boom" },
            new object[] { new SmartResponse().PostFailed("ux_t"), HttpStatusCode.BadRequest, "" },
            new object[] { new SmartResponse().PostForbidden("ux_t", ""), HttpStatusCode.Forbidden, "" },
            new object[] { new SmartResponse().NotFound("ux_t", "7"), HttpStatusCode.NotFound, "" },
            new object[] { new SmartResponse().DeleteFailed("ux_t", "7", "boom"), HttpStatusCode.BadRequest, "boom" },
        };

        [Theory]
        [MemberData(nameof(Failures))]
        public void Failures_CarryTheEntityAndMessageAsJToken(SmartResponse response, HttpStatusCode status, string message)
        {
            // The Web controllers cast Data to JToken whenever the status is not OK.
            var data = (JToken)response.Data;
            Assert.Equal(status, response.Status);
            Assert.Equal("ux_t", (string)data["entity"]);
            Assert.Equal(message, (string)data["message"]);
            Assert.Equal(message, response.Message);
        }

        [Theory]
        [InlineData("DatabaseTypeUniversal", HttpStatusCode.OK)]
        [InlineData("NoSuchEnum", HttpStatusCode.NotFound)]
        public void GetEnums_GivesEnumListOrJTokenError(string enumName, HttpStatusCode status)
        {
            // The enum is looked up by assembly name and type name.
            var response = EnumController.GetEnums("VelvaTo.Core", enumName);

            Assert.Equal(status, response.Status);
            // On success, Data is a list whose first entry maps member names to values, with
            // SQLite being 0.
            if (status == HttpStatusCode.OK)
                Assert.Equal(0, ((List<ExternalEnum>)response.Data)[0].Values["SQLite"]);
            else
                Assert.IsAssignableFrom<JToken>(response.Data);
        }
    }
}
