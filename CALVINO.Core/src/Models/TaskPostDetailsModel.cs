/*
 * Reads a task post from a server reply. The static factory parses the JSON and builds the status
 * result, and only on success fills Model from the first "TaskPosts" item, whose fields the
 * PostDetailsBase constructor reads.
 */
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
    public class TaskPostDetailsModel : PostDetailsBase
    {
        public override EntityType EntityType { get { return EntityType.TaskPost; } }

        public TaskPostDetailsModel()
        {
        }

        public TaskPostDetailsModel(JToken json) : base(json) { }

        public static OperationResults<TaskPostDetailsModel> CreateTaskPostDetailsModelResults(HttpStatusCode statusCode, string data)
        {
            var json = JObject.Parse(data);
            // An empty array gives null here, which OperationResults counts as a failure.
            var result = json["OperationResults"].FirstOrDefault();

            var operationResults = new OperationResults<TaskPostDetailsModel>(statusCode, result);

            // Model stays null on failure, so callers check Success before reading it.
            if (operationResults.Success)
            {
                // Only the first post in the reply is used.
                var items = json["TaskPosts"].FirstOrDefault();
                operationResults.Model = new TaskPostDetailsModel(items);
            }

            return operationResults;
        }
    }
}
