/*
 * Holds discussion post details whose fields are all read by the PostDetailsBase constructor; this
 * class only fixes the entity type and supplies a factory. The factory parses the reply and builds
 * the result from the first OperationResults entry. Only when that entry reports success does it
 * build the model from the first DiscussionPosts element.
 */
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
    public class DiscussionPostDetailsModel : PostDetailsBase, IDiscussionPost
    {
        public override EntityType EntityType { get { return EntityType.DiscussionPost; } }

        public DiscussionPostDetailsModel()
        {
        }

        public DiscussionPostDetailsModel(JToken json) : base(json) { }

        //Static methods
        public static OperationResults<DiscussionPostDetailsModel> CreateDiscussionPostDetailsModelResults(HttpStatusCode statusCode, string data)
        {
            var json = JObject.Parse(data);
            var result = json["OperationResults"].FirstOrDefault();

            var operationResults = new OperationResults<DiscussionPostDetailsModel>(statusCode, result);

            if (operationResults.Success)
            {
                var items = json["DiscussionPosts"].FirstOrDefault();
                operationResults.Model = new DiscussionPostDetailsModel(items);
            }

            return operationResults;
        }
    }
}
