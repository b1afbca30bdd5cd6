/*
 * Holds discussion details built from a service reply. The base class reads the shared container
 * fields from the token, and this constructor adds the discussion's posts as summary models. The
 * static factory parses the reply and, only on success, builds the model from the first
 * Discussions element.
 */
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
    public class DiscussionDetailsModel : PostContainerDetailsBase, IDiscussion
    {
        /// <summary>
        /// Reports Discussion as its entity type.
        /// </summary>
        public override EntityType EntityType { get { return EntityType.Discussion; } }

        public DiscussionDetailsModel()
        {

        }

        public DiscussionDetailsModel(JToken json) : base(json)
        {
            // Each DiscussionPosts entry becomes a DiscussionPostSummaryModel, cast to IPost so
            // the list holds IPost items.
            Posts = json["DiscussionPosts"].Select(x => new DiscussionPostSummaryModel(x)).Cast<IPost>().ToList();
        }

        public static OperationResults<DiscussionDetailsModel> CreateDiscussionDetailsModelResults(HttpStatusCode statusCode, string data)
        {
            var json = JObject.Parse(data);
            var result = json["OperationResults"].FirstOrDefault();

            var operationResults = new OperationResults<DiscussionDetailsModel>(statusCode, result);

            if (operationResults.Success)
            {
                var items = json["Discussions"].FirstOrDefault();
                operationResults.Model = new DiscussionDetailsModel(items);
            }

            return operationResults;
        }
    }
}
