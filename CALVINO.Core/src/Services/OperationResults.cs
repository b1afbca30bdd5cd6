using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace CALVINO.Core.Services
{
    /// <summary>
    /// Outcome of a server call, read from the status entry of the reply's "OperationResults":
    /// { "Success": bool, "Message": string, "ObjectID": guid, "ObjectChildID": guid }.
    /// The entry may be handed over as an object, as the array holding it, or as null (an empty
    /// array), which counts as a failure.
    /// </summary>
    public class OperationResults
    {
        public OperationResults()
        {
        }

        public OperationResults(HttpStatusCode statusCode, JToken opToken)
        {
            var array = opToken as JArray;
            if (array != null)
            {
                opToken = array.FirstOrDefault();
            }

            var op = opToken as JObject;
            if (op == null)
            {
                return;
            }

            // The status entry decides, but only on a reply the server did not report as failed.
            Success = (int)statusCode >= 200 && (int)statusCode < 300 && op.Value<bool>("Success");
            Message = op.Value<string>("Message");
            ObjectID = ParseID(op.Value<string>("ObjectID"));
            ObjectChildID = ParseID(op.Value<string>("ObjectChildID"));
        }

        public bool Success { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// The entity the call created or changed; null when the reply names none.
        /// </summary>
        public Guid? ObjectID { get; set; }

        /// <summary>
        /// The child entity (revision, post) the call created; null when the reply names none.
        /// </summary>
        public Guid? ObjectChildID { get; set; }

        private static Guid? ParseID(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            return Guid.Parse(value);
        }
    }

    /// <summary>
    /// Outcome of a server call together with the model the parser read from the reply; Model is
    /// set only by the parsers, after Success.
    /// </summary>
    public class OperationResults<T> : OperationResults
    {
        public OperationResults()
        {
        }

        public OperationResults(HttpStatusCode statusCode, JToken opToken) : base(statusCode, opToken)
        {
        }

        public T Model { get; set; }
    }

    /// <summary>
    /// Result of a search or inbox query.
    /// </summary>
    public class SearchOperationResults<T> : OperationResults<T>
    {
        public SearchOperationResults()
        {
        }

        public SearchOperationResults(HttpStatusCode statusCode, JToken opToken) : base(statusCode, opToken)
        {
        }
    }
}
