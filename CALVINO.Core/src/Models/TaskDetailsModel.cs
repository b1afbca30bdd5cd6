using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
    /// <summary>
    /// All task fields are read by PostContainerDetailsBase; this type only fixes the entity type.
    /// </summary>
    public class TaskDetailsModel : PostContainerDetailsBase, ITask
    {
        public override EntityType EntityType { get { return EntityType.Task; } }

        public TaskDetailsModel()
        {

        }

        public TaskDetailsModel(JToken json) : base(json) { }

        public static OperationResults<TaskDetailsModel> CreateTaskDetailsModelResults(HttpStatusCode statusCode, string data)
        {
            var json = JObject.Parse(data);
            var result = json["OperationResults"].FirstOrDefault();

            var operationResults = new OperationResults<TaskDetailsModel>(statusCode, result);

            if (operationResults.Success)
            {
                // Only the first task in the reply is used.
                var items = json["Tasks"].FirstOrDefault();
                operationResults.Model = new TaskDetailsModel(items);
            }

            return operationResults;
        }
    }
}
