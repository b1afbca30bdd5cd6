/*
 * Checks core model factories. A custom-field date value must be formatted the same way whatever
 * the current culture. The static Create...Results methods turn an HTTP status and a JSON reply
 * string into a result, and the tests check its Model, Success and Message. Each reply is minimal
 * hand-written JSON holding only what its case needs.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using CALVINO.Core.Models;
using Xunit;

namespace CALVINO.Tests
{
    public class ModelTests
    {
        [Fact]
        public void Custom_field_dates_go_as_dd_MM_yyyy_whatever_the_culture()
        {
            // The culture is saved so that finally can restore it; otherwise the dotted separator
            // would leak into later tests on the same thread.
            var culture = CultureInfo.CurrentCulture;
            var dotted = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            // With "." as separator, a format using the culture's "/" would give 02.01.2020 for 2
            // Jan 2020. The expected 02/01/2020 shows that the slashes are literal and the day
            // comes first.
            dotted.DateTimeFormat.DateSeparator = ".";
            CultureInfo.CurrentCulture = dotted;
            try
            {
                Assert.Equal("02/01/2020", new CreateCustomFieldData(Guid.Empty, Guid.Empty, new DateTime(2020, 1, 2)).Value);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Inbox_items_without_Fields_keep_size_status_and_organisation()
        {
            // The item has no Fields array, so Size, Status and Organisation must be read from
            // top-level properties; OwnerOrganisationName maps to Organisation.
            var reply = @"{ ""OperationResults"": [ { ""Success"": true } ], ""Items"": [ { ""ItemType"": ""DOCUMENT"", ""ID"": """ + Guid.NewGuid() +
                @""", ""Name"": ""Plan"", ""DateModified"": ""2024-03-10T08:00:00"", ""Size"": ""12"", ""Status"": ""For review"", ""OwnerOrganisationName"": ""Northwind"" } ] }";
            var item = EntitySummaryBase.CreateInboxModelResults(HttpStatusCode.OK, reply).Model.Single();
            Assert.Equal(("12", "For review", "Northwind"), (item.Size, item.Status, item.Organisation));
        }

        [Fact]
        public void Search_row_with_a_null_extension_leaves_it_empty()
        {
            // Extension has a JSON null value, which must come through as a null property.
            var reply = @"{ ""OperationResults"": [ { ""Success"": true } ], ""QueryListResponseInfo"": { ""Rows"": [ { ""Fields"": [
                { ""Name"": ""Name"", ""Value"": ""Drawings"" }, { ""Name"": ""Extension"", ""Value"": null } ] } ] } }";
            Assert.Null(SearchResultModel.CreateSearchResultModelResults(HttpStatusCode.OK, reply).Model.Single().Extension);
        }

        [Fact]
        public void Grouped_custom_fields_reply_reporting_a_failure_stays_a_failure()
        {
            // The HTTP status is 200, but OperationResults reports a failure and
            // QueryListResponseInfo is an empty array. The result must take Success and Message
            // from OperationResults.
            var reply = @"{ ""OperationResults"": [ { ""Success"": false, ""Message"": ""No rights"" } ], ""QueryListResponseInfo"": [] }";
            var result = CustomFieldModel.CreateGroupedCustomFieldModelResults(HttpStatusCode.OK, reply);
            Assert.Equal((false, "No rights"), (result.Success, result.Message));
        }
    }
}
