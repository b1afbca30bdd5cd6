/*
 * Turns the query response for one container into typed lists of documents, discussions and tasks,
 * plus attachment summaries for dynamic virtual containers. Enumerating the model merges the first
 * three lists in sort order. The static factory parses the raw response text, builds the operation
 * result, and runs the constructor on the QueryListResponseInfo section only when that result
 * reports success. Enumeration always goes through Children.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
    public class ContainerContentsModel : IEnumerable<IEntitySummary>
    {
        public Guid ID { get; set; }
        public ContainerContentsModel()
        {
        }

        public ContainerContentsModel(Guid containerID, ContainerType containerType, JToken json)
        {
            var documents = new ObservableCollection<DocumentSummaryModel>();
            var discussions = new ObservableCollection<DiscussionSummaryModel>();
            var tasks = new ObservableCollection<TaskSummaryModel>();
            var attachments = new ObservableCollection<AttachmentSummaryModel>();

            int index = 0;
            // Each row is classified by its ItemType field. Rows whose type is none of the three
            // handled types are left out of these lists but still advance index, so the index a
            // summary receives is its position in Rows. For example, a task in the third row gets
            // 2 even if the second row had an unknown type.
            foreach (var row in json["Rows"])
            {
                var type = EnumHelper.ParseEnumFromRawValue(JsonHelper.GetFieldValue<string>(row, "ItemType"), EntityType.Unknown);
                if (type == EntityType.Document)
                {
                    documents.Add(new DocumentSummaryModel(row, index));
                }
                else if (type == EntityType.Discussion)
                {
                    discussions.Add(new DiscussionSummaryModel(row, index));
                }
                else if (type == EntityType.Task)
                {
                    tasks.Add(new TaskSummaryModel(row, index));
                }

                // For the four dynamic virtual container types, every row becomes an attachment
                // summary tied to containerID, whatever its item type. For any other container
                // type, Attachments ends up empty.
                if (containerType == ContainerType.DirectDynamicVirtualContainer
                    || containerType == ContainerType.DynamicVirtualContainer
                    || containerType == ContainerType.PublicDynamicVirtualContainer
                    || containerType == ContainerType.PublicDirectDynamicVirtualContainer)
                {
                    attachments.Add(new AttachmentSummaryModel(containerID, row));
                }

                index++;
            }

            this.Documents = documents;
            this.Discussions = discussions;
            this.Tasks = tasks;
            this.ID = containerID;
            this.Attachments = attachments;
        }

        public IEnumerable<IEntitySummary> Children()
        {
            // Union keeps only distinct items under default equality, and Attachments are not
            // included. The merged sequence is sorted by SortOrder each time it is enumerated.
            var children = Documents.Select(doc => doc as IEntitySummary).Union(Discussions.Select(disc => disc as IEntitySummary).Union(Tasks.Select(task => task as IEntitySummary)));
            return children.OrderBy(x => x.SortOrder);
        }

        public IEnumerable<DocumentSummaryModel> Documents { get; set; }
        public IEnumerable<DiscussionSummaryModel> Discussions { get; set; }
        public IEnumerable<TaskSummaryModel> Tasks { get; set; }

        public IEnumerable<AttachmentSummaryModel> Attachments { get; set; }

        public static OperationResults<ContainerContentsModel> CreateContainerContentsModelResults(HttpStatusCode statusCode, Guid containerID, ContainerType containerType, string data)
        {
            JObject jObject = JObject.Parse(data);
            var operationResult = jObject["OperationResults"].FirstOrDefault();
            var operations = new OperationResults<ContainerContentsModel>(statusCode, operationResult);

            if (operations.Success)
            {
                var children = jObject["QueryListResponseInfo"];
                var containerContents = new ContainerContentsModel(containerID, containerType, children);
                operations.Model = containerContents;
            }

            return operations;
        }

        public IEnumerator<IEntitySummary> GetEnumerator()
        {
            return Children().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Children().GetEnumerator();
        }
    }
}
