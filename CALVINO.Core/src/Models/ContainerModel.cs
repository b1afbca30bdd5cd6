/*
 * Builds container records from two JSON shapes and exposes permission checks over the parsed
 * permission list. Regular listings supply a flat object with one property per field. The
 * non-search branch of the constructor reads that shape and refines the container type through
 * GetContainerType. Search results supply an array of objects, each holding a Name and a Value,
 * which the search branch matches field by field. The two static factories parse the response text
 * and wrap the first OperationResults entry. Only on success do they fill Model: one with the
 * first search hit, the other with every listed container.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
    public class ContainerModel : IContainer
    {
        public ContainerModel() { }

        /// <summary>
        /// Defaults to the flat, non-search format.
        /// </summary>
        public ContainerModel(JToken json) : this(json, false) { }

        public ContainerModel(JToken json, bool fromSearch)
        {
            // In the flat format, ID and ParentContainerID pass through Guid.Parse and
            // ProfilePermissions through Replace. A missing or null value for any of them
            // therefore throws rather than leaving a default.
            if (!fromSearch)
            {
                // The parent type is parsed as given, without the public refinement applied to the
                // container's own type.
                ContainerType parentContainerType = EnumHelper.ParseEnumFromRawValue(json.Value<string>("ParentContainerType"), ContainerType.Unknown);
                // Also sets IsPublic and IsVCPublic as a side effect. The search branch never does
                // this, so both flags stay false for search results.
                ContainerType containerType = GetContainerType(json);

                this.ID = Guid.Parse(json.Value<string>("ID"));
                this.Name = json.Value<string>("Name");
                this.AutoName = json.Value<string>("AutoName");
                this.DateCreated = json.Value<DateTime>("DateCreated");
                this.Description = json.Value<string>("Description");
                this.FullPath = json.Value<string>("FullPath");
                this.HasChildNodes = json.Value<bool>("HasChildNodes");
                // Unlike its neighbours, this field is read through JsonHelper.Value with an
                // explicit default of false.
                this.IsAutoNameEditable = JsonHelper.Value(json, "IsAutoNameEditable", false);
                this.IsAutoNamingApplicable = json.Value<bool>("IsAutoNamingApplicable");
                this.IsAutoNamingEnabled = json.Value<bool>("IsAutoNamingEnabled");
                this.Level = json.Value<int>("Level");
                // Spaces are removed before splitting on commas, so "a, b,c" becomes
                // ["a","b","c"]. An empty string yields one empty entry.
                this.ProfilePermissions = new List<string>(json.Value<string>("ProfilePermissions").Replace(" ", "").Split(','));
                this.ParentContainerID = Guid.Parse(json.Value<string>("ParentContainerID"));
                this.TimeStamp = json.Value<DateTime>("TimeStamp");

                this.ParentContainerType = parentContainerType;
                this.ContainerType = containerType;
            }
            else
            {
                // Each element is expected to be an object with Name and Value. Each lookup scans
                // the whole array and takes the first match, and an absent field leaves its
                // property at its default.
                var jProperty = json.AsEnumerable<JToken>();

                var id = jProperty.Where((JToken x) => x.Value<string>("Name") == "ID").FirstOrDefault();
                var name = jProperty.Where((JToken x) => x.Value<string>("Name") == "Name").FirstOrDefault();
                var autoname = jProperty.Where((JToken x) => x.Value<string>("Name") == "AutoName").FirstOrDefault();
                var description = jProperty.Where((JToken x) => x.Value<string>("Name") == "Description").FirstOrDefault();
                var dateCreated = jProperty.Where((JToken x) => x.Value<string>("Name") == "DateCreated").FirstOrDefault();
                var fullPath = jProperty.Where((JToken x) => x.Value<string>("Name") == "FullPath").FirstOrDefault();
                var hasChildNodes = jProperty.Where((JToken x) => x.Value<string>("Name") == "HasChildNodes").FirstOrDefault();
                var level = jProperty.Where((JToken x) => x.Value<string>("Name") == "Level").FirstOrDefault();
                var itemType = jProperty.Where((JToken x) => x.Value<string>("Name") == "ItemType").FirstOrDefault();
                var profilePermissions = jProperty.Where((JToken x) => x.Value<string>("Name") == "ProfilePermissions").FirstOrDefault();
                var parentContainerID = jProperty.Where((JToken x) => x.Value<string>("Name") == "ParentContainerID").FirstOrDefault();
                var timestamp = jProperty.Where((JToken x) => x.Value<string>("Name") == "TimeStamp").FirstOrDefault();
                var parentContainerType = jProperty.Where((JToken x) => x.Value<string>("Name") == "ParentContainerType").FirstOrDefault();
                var parentID = jProperty.Where((JToken x) => x.Value<string>("Name") == "ParentId").FirstOrDefault();
                var isFavourite = jProperty.Where((JToken x) => x.Value<string>("Name") == "IsFavourite").FirstOrDefault();

                if (itemType != null)
                {
                    // ParseEnumFromRawValue is called with Unknown as the fallback.
                    this.ContainerType = EnumHelper.ParseEnumFromRawValue(itemType.Value<string>("Value"), ContainerType.Unknown);
                }

                if (parentContainerType != null)
                {
                    this.ParentContainerType = EnumHelper.ParseEnumFromRawValue(parentContainerType.Value<string>("Value"), ContainerType.Unknown);
                }

                if (name != null) this.Name = name.Value<string>("Value");
                if (dateCreated != null) this.DateCreated = dateCreated.Value<DateTime>("Value");
                if (id != null) this.ID = Guid.Parse(id.Value<string>("Value"));
                if (description != null) this.Description = description.Value<string>("Value");
                if (autoname != null) this.AutoName = autoname.Value<string>("Value");
                if (fullPath != null) this.FullPath = fullPath.Value<string>("Value");
                if (hasChildNodes != null) this.HasChildNodes = hasChildNodes.Value<bool>("Value");
                if (level != null) this.Level = level.Value<int>("Value");

                // Same normalisation as in the flat format. Without this field, ProfilePermissions
                // stays null.
                if (profilePermissions != null) this.ProfilePermissions = profilePermissions.Value<string>("Value").Replace(" ", "").Split(',');
                if (parentContainerID != null) this.ParentContainerID = Guid.Parse(parentContainerID.Value<string>("Value"));
                if (timestamp != null) this.TimeStamp = timestamp.Value<DateTime>("Value");

                // Applied after ParentContainerID, so when both fields are present ParentId wins.
                if (parentID != null) this.ParentContainerID = Guid.Parse(parentID.Value<string>("Value"));

                // Read as nullable, so IsFavourite stays null when the field is absent or its
                // value is null.
                if (isFavourite != null) this.IsFavourite = isFavourite.Value<bool?>("Value");

            }
        }

        public string AutoName { get; set; }
        public DateTime DateCreated { get; set; }
        public string Description { get; set; }
        public string FullPath { get; set; }
        public bool HasChildNodes { get; set; }
        public bool IsAutoNameEditable { get; set; }
        public bool IsAutoNamingApplicable { get; set; }
        public bool IsAutoNamingEnabled { get; set; }
        public int Level { get; set; }
        public Guid ParentContainerID { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Name { get; set; }
        public Guid ID { get; set; }

        public int? ChildCount { get; set; }
        public ContainerType ContainerType { get; set; }
        public bool IsPublic { get; set; }
        public bool IsVCPublic { get; set; }
        public ContainerType ParentContainerType { get; set; }
        public IEnumerable<string> ProfilePermissions { get; set; }
        public bool? IsFavourite { get; set; }

        /// <summary>
        /// The four Can* checks look for an exact, case-sensitive entry in ProfilePermissions,
        /// which must be non-null. The flat constructor always sets it; the search constructor sets
        /// it only when the field exists.
        /// </summary>
        public bool CanSee()
        {
            return ProfilePermissions.Contains(Permissions.SEE);
        }

        public bool CanSeeContent()
        {
            return ProfilePermissions.Contains(Permissions.SEE_CONTENT);
        }

        public bool CanReviseContent()
        {
            return ProfilePermissions.Contains(Permissions.REVISE);
        }

        public bool CanAddContent()
        {
            return ProfilePermissions.Contains(Permissions.ADD_CHILD);
        }

        /// <summary>
        /// Explicit interface member: every ContainerModel reports Container, whatever its
        /// ContainerType.
        /// </summary>
        EntityType IEntity.EntityType { get { return EntityType.Container; } }

        /// <summary>
        /// Starts from the parsed ItemType and replaces it from the IsPublic and IsVCPublic flags
        /// only when it is one of the four dynamic virtual kinds. Both flags true gives
        /// PublicDirectDynamicVirtualContainer, only IsVCPublic gives
        /// DirectDynamicVirtualContainer, and only IsPublic gives PublicDynamicVirtualContainer.
        /// Neither flag keeps the parsed kind, so a row parsed as PublicDynamicVirtualContainer
        /// with both flags false stays that kind. Any other type is returned unchanged, and the
        /// flags are not read.
        /// </summary>
        private ContainerType GetContainerType(JToken json)
        {
            ContainerType type = EnumHelper.ParseEnumFromRawValue(json.Value<string>("ItemType"), ContainerType.Unknown);
            switch (type)
            {
                case ContainerType.DynamicVirtualContainer:
                case ContainerType.DirectDynamicVirtualContainer:
                case ContainerType.PublicDynamicVirtualContainer:
                case ContainerType.PublicDirectDynamicVirtualContainer:
                    {
                        IsPublic = json.Value<bool>("IsPublic");
                        IsVCPublic = json.Value<bool>("IsVCPublic");

                        if (IsVCPublic && IsPublic)
                        {
                            type = ContainerType.PublicDirectDynamicVirtualContainer;
                        }
                        else if (IsVCPublic)
                        {
                            type = ContainerType.DirectDynamicVirtualContainer;
                        }
                        else if (IsPublic)
                        {
                            type = ContainerType.PublicDynamicVirtualContainer;
                        }

                    }
                    break;
            }

            return type;
        }

        /// <summary>
        /// Each row's Fields array is parsed in search format, but only the first resulting
        /// container becomes Model. With no rows, Model is null.
        /// </summary>
        public static OperationResults<ContainerModel> CreateSearchContainerModelFromSearchResults(HttpStatusCode statusCode, string data)
        {
            JObject jObject = JObject.Parse(data);
            var operationResult = jObject["OperationResults"].FirstOrDefault();
            var operations = new OperationResults<ContainerModel>(statusCode, operationResult);

            if (operations.Success)
            {
                var items = new List<ContainerModel>();

                if (jObject["QueryListResponseInfo"] != null)
                {
                    var queryListResults = jObject["QueryListResponseInfo"];

                    if (queryListResults["Rows"] != null)
                    {

                        var result = queryListResults["Rows"];

                        foreach (var res in result)
                        {

                            var fields = res["Fields"];

                            items.Add(new ContainerModel(fields, fromSearch: true));
                        }
                    }
                }
                operations.Model = items.FirstOrDefault();
            }

            return operations;
        }

        /// <summary>
        /// Reads Rows under QueryListResponseInfo when that section exists, and otherwise the
        /// top-level ChildNodes array, both in flat format. A QueryListResponseInfo without Rows
        /// gives an empty collection.
        /// </summary>
        public static OperationResults<IEnumerable<ContainerModel>> CreateContainerModelResults(HttpStatusCode statusCode, string data)
        {
            JObject jObject = JObject.Parse(data);
            var operationResult = jObject["OperationResults"].FirstOrDefault();
            var operations = new OperationResults<IEnumerable<ContainerModel>>(statusCode, operationResult);

            if (operations.Success)
            {
                var items = new ObservableCollection<ContainerModel>();
                if (jObject["QueryListResponseInfo"] != null)
                {
                    var queryListResults = jObject["QueryListResponseInfo"];

                    if (queryListResults["Rows"] != null)
                    {

                        var result = queryListResults["Rows"];

                        foreach (var res in result)
                        {
                            items.Add(new ContainerModel(res));
                        }
                    }
                }
                else
                {
                    var result = jObject["ChildNodes"];
                    foreach (var res in result)
                    {
                        items.Add(new ContainerModel(res));
                    }
                }

                operations.Model = items;
            }

            return operations;
        }

        /// <summary>
        /// Produces "{ContainerType} {Name} ({ID})", using the enum member name.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} {1} ({2})", this.ContainerType, this.Name, this.ID);
        }
    }
}
