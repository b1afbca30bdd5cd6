// Stand-in for the CALVINO server: its data (data/calvino.json and the files it names), answered in
// the reply shapes the CALVINO.Core parsers read. What clients create or upload is kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace CalvinoServer
{
    internal sealed class Account
    {
        public string Username, Password, LoginID, ProfileID, ClientId;
    }

    internal sealed class DataStore
    {
        public static readonly Guid SystemRoot = Guid.Parse("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF");
        public readonly object Sync = new object();
        public readonly Account Account;
        private readonly JsonObject _data;
        private readonly Dictionary<Guid, byte[]> _files = new Dictionary<Guid, byte[]>();

        public DataStore(string dataDir)
        {
            _data = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "calvino.json"))).AsObject();
            var a = _data["Account"];
            Account = new Account
            {
                Username = (string)a["Username"], Password = (string)a["Password"], LoginID = (string)a["LoginID"],
                ProfileID = (string)a["ProfileID"], ClientId = (string)a["ClientId"]
            };
            foreach (var f in Arr("Files"))
                _files[Id(f)] = File.ReadAllBytes(Path.Combine(dataDir, (string)f["Path"]));
        }

        public Guid ProfileID => Guid.Parse(Account.ProfileID);

        // ---- helpers -------------------------------------------------------------------------

        private JsonArray Arr(string name) => _data[name].AsArray();
        private static Guid Id(JsonNode n, string key = "ID") => Guid.Parse((string)n[key]);
        private static bool Has(JsonNode n, string key, Guid id) => n[key] is JsonArray a && a.Any(x => Guid.Parse((string)x) == id);
        private JsonObject Find(string arr, Guid id) => Arr(arr).FirstOrDefault(x => Id(x) == id)?.AsObject();
        private static JsonNode Copy(JsonNode n) => n?.DeepClone();
        private static string Now() => DateTime.Now.ToString("s");

        public static JsonObject Op(bool success, string message = null, Guid? objectID = null, Guid? childID = null) =>
            new JsonObject
            {
                ["OperationResults"] = new JsonArray(new JsonObject
                {
                    ["Success"] = success, ["Message"] = message ?? (success ? "OK" : "Failed"),
                    ["ObjectID"] = objectID?.ToString(), ["ObjectChildID"] = childID?.ToString()
                })
            };

        private static JsonObject With(JsonObject reply, string key, JsonNode value) { reply[key] = value; return reply; }

        private static JsonObject FieldsRow(JsonObject flat) =>
            new JsonObject { ["Fields"] = new JsonArray(flat.Select(p => (JsonNode)new JsonObject { ["Name"] = p.Key, ["Value"] = Copy(p.Value) }).ToArray()) };

        private static JsonObject Rows(IEnumerable<JsonObject> rows) =>
            new JsonObject { ["Rows"] = new JsonArray(rows.Select(r => (JsonNode)r).ToArray()) };

        public string UserName(Guid id) => (string)Find("Users", id)?["Name"];
        public string UserEmail(Guid id) => (string)Find("Users", id)?["Email"];
        private JsonObject User(Guid id) => new JsonObject { ["ID"] = id.ToString(), ["Name"] = UserName(id) };
        private JsonArray Users(JsonNode ids) => new JsonArray(ids.AsArray().Select(x => (JsonNode)User(Guid.Parse((string)x))).ToArray());

        // ---- containers ------------------------------------------------------------------------

        /// <summary>The container and its parents up to the enterprise, nearest first.</summary>
        private List<JsonObject> Ancestors(Guid id)
        {
            var list = new List<JsonObject>();
            for (var c = Find("Containers", id); c != null; c = Find("Containers", Id(c, "ParentContainerID")))
                list.Add(c);
            return list;
        }

        private bool InContext(JsonNode item, Guid containerID) => Ancestors(containerID).Any(c => Id(c) == Id(item, "ContextID"));

        private bool IsUnder(Guid containerID, Guid ancestorID) => ancestorID == SystemRoot || Ancestors(containerID).Any(c => Id(c) == ancestorID);

        private string FullPath(Guid id) => string.Join("/", Ancestors(id).Select(c => (string)c["Name"]).Reverse());

        private JsonObject ContainerJson(JsonObject c)
        {
            var id = Id(c);
            var parent = Find("Containers", Id(c, "ParentContainerID"));
            var json = new JsonObject
            {
                ["ID"] = id.ToString(), ["ParentContainerID"] = (string)c["ParentContainerID"], ["ItemType"] = (string)c["ItemType"],
                ["ParentContainerType"] = parent == null ? "SYSTEMROOT" : (string)parent["ItemType"],
                ["Name"] = (string)c["Name"], ["AutoName"] = (string)c["Name"], ["Description"] = (string)c["Description"],
                ["DateCreated"] = (string)c["DateCreated"], ["TimeStamp"] = (string)c["DateCreated"], ["FullPath"] = FullPath(id),
                ["Level"] = Ancestors(id).Count - 1, ["HasChildNodes"] = Arr("Containers").Any(x => Id(x, "ParentContainerID") == id),
                ["IsAutoNamingApplicable"] = false, ["IsAutoNamingEnabled"] = false, ["ProfilePermissions"] = (string)c["ProfilePermissions"]
            };
            if (c["IsPublic"] != null) json["IsPublic"] = (bool)c["IsPublic"];
            if (c["IsVCPublic"] != null) json["IsVCPublic"] = (bool)c["IsVCPublic"];
            return json;
        }

        public JsonObject ContainerChildren(Guid containerID, bool recursive)
        {
            var children = Arr("Containers").Where(c => recursive ? Id(c) != containerID && IsUnder(Id(c), containerID) : Id(c, "ParentContainerID") == containerID);
            return With(Op(true), "ChildNodes", new JsonArray(children.Select(c => (JsonNode)ContainerJson(c.AsObject())).ToArray()));
        }

        public JsonObject ContainerSummary(Guid enterpriseID, Guid containerID)
        {
            var c = Find("Containers", containerID);
            var rows = c != null && IsUnder(containerID, enterpriseID) ? new[] { FieldsRow(ContainerJson(c)) } : new JsonObject[0];
            return With(Op(true), "QueryListResponseInfo", Rows(rows));
        }

        // ---- entity rows (contents, search, inbox) ----------------------------------------------

        private static JsonObject CurrentRevision(JsonNode doc) => doc["Revisions"].AsArray().Last().AsObject();

        private string Extension(Guid? fileID)
        {
            var f = fileID == null ? null : Find("Files", fileID.Value);
            var name = (string)f?["Name"] ?? "";
            return name.Contains('.') ? name.Substring(name.LastIndexOf('.') + 1) : "";
        }

        private static Guid? PrimaryFileID(JsonNode rev) => rev["PrimaryFileID"] == null ? (Guid?)null : Id(rev, "PrimaryFileID");

        private JsonObject DocumentRow(JsonNode doc)
        {
            var rev = CurrentRevision(doc);
            var fileID = PrimaryFileID(rev);
            var status = Find("Statuses", Id(rev, "StatusID"));
            return new JsonObject
            {
                ["ItemType"] = "DOCUMENT", ["ID"] = (string)doc["ID"], ["RevisionID"] = (string)rev["ID"], ["FileID"] = (fileID ?? Guid.Empty).ToString(),
                ["ParentId"] = (string)doc["ParentID"], ["ParentName"] = (string)Find("Containers", Id(doc, "ParentID"))?["Name"],
                ["Name"] = (string)doc["Name"], ["Description"] = (string)doc["Description"], ["Author"] = UserName(Id(rev, "AuthorID")),
                ["DateCreated"] = (string)doc["Revisions"][0]["DateCreated"], ["DateModified"] = (string)rev["DateCreated"],
                ["Extension"] = Extension(fileID), ["RevisionRef"] = (string)rev["Reference"],
                ["Size"] = fileID == null ? "0" : _files[fileID.Value].Length.ToString(), ["Status"] = (string)status?["Name"],
                ["OwnerOrganisationName"] = (string)doc["OwnerOrganisationName"], ["State"] = (string)rev["State"],
                ["IsARecipient"] = Has(rev, "Recipients", ProfileID), ["HasBeenRead"] = false, ["CurrentProfileHasRead"] = false
            };
        }

        private JsonObject PostContainerRow(JsonNode item, string itemType)
        {
            var posts = item["Posts"].AsArray();
            var row = new JsonObject
            {
                ["ItemType"] = itemType, ["ID"] = (string)item["ID"], ["RevisionID"] = posts.Count > 0 ? (string)posts.Last()["ID"] : Guid.Empty.ToString(),
                ["FileID"] = Guid.Empty.ToString(), ["ParentId"] = (string)item["ParentID"], ["ParentName"] = (string)Find("Containers", Id(item, "ParentID"))?["Name"],
                ["Name"] = (string)item["Name"], ["Description"] = (string)item["Description"], ["Author"] = UserName(Id(item, "CreatedByID")),
                ["DateCreated"] = (string)item["DateCreated"], ["DateModified"] = (string)item["DateModified"], ["State"] = (string)item["State"],
                ["IsARecipient"] = Has(item, "Recipients", ProfileID), ["HasBeenRead"] = false, ["CurrentProfileHasRead"] = false
            };
            if (!(bool)item["NoDueDate"]) row["DueDate"] = (string)item["DateDue"];
            if (item["AssignedToID"] != null) row["ActionTo"] = UserName(Id(item, "AssignedToID"));
            return row;
        }

        /// <summary>Documents, tasks and discussions (in that order), filtered by where they sit.</summary>
        private IEnumerable<JsonObject> EntityRows(Func<Guid, bool> inContainer, bool documents = true, bool tasks = true, bool discussions = true)
        {
            var docs = documents ? Arr("Documents").Where(d => inContainer(Id(d, "ParentID"))).Select(DocumentRow) : Enumerable.Empty<JsonObject>();
            var taskRows = tasks ? Arr("Tasks").Where(t => inContainer(Id(t, "ParentID"))).Select(t => PostContainerRow(t, "TASKITEM")) : Enumerable.Empty<JsonObject>();
            var discRows = discussions ? Arr("Discussions").Where(d => inContainer(Id(d, "ParentID"))).Select(d => PostContainerRow(d, "DISCUSSIONITEM")) : Enumerable.Empty<JsonObject>();
            return docs.Concat(taskRows).Concat(discRows).ToList();
        }

        /// <summary>fromIndex counts from 1; 0 also means the first row.</summary>
        public JsonObject ContainerContents(Guid containerID, int fromIndex)
        {
            var c = Find("Containers", containerID);
            if (c == null)
                return Op(false, "Container not found");
            IEnumerable<JsonObject> rows;
            if (c["Items"] is JsonArray items)
            {
                var ids = items.Select(x => Guid.Parse((string)x)).ToList();
                rows = Arr("Documents").Where(d => ids.Contains(Id(d))).Select(DocumentRow).ToList();
            }
            else
            {
                rows = EntityRows(parent => parent == containerID);
            }
            return With(Op(true), "QueryListResponseInfo", Rows(rows.Skip(Math.Max(fromIndex - 1, 0)).Select(FieldsRow)));
        }

        public JsonObject Search(Guid containerID, string query, bool documents, bool tasks, bool discussions, bool byName, bool byDescription)
        {
            query = query ?? "";
            bool Matches(JsonObject row) =>
                (byName && ((string)row["Name"] ?? "").Contains(query, StringComparison.OrdinalIgnoreCase))
                || (byDescription && ((string)row["Description"] ?? "").Contains(query, StringComparison.OrdinalIgnoreCase));
            var rows = EntityRows(parent => IsUnder(parent, containerID), documents, tasks, discussions).Where(Matches);
            return With(Op(true), "QueryListResponseInfo", Rows(rows.Select(FieldsRow)));
        }

        /// <summary>Items of one kind below the container that name the signed-in user as a recipient.</summary>
        public JsonObject Inbox(Guid containerID, string itemType, int fromIndex)
        {
            var rows = EntityRows(parent => IsUnder(parent, containerID), itemType == "DOCUMENT", itemType == "TASKITEM", itemType == "DISCUSSIONITEM")
                .Where(r => (bool)r["IsARecipient"]);
            return With(Op(true), "QueryListResponseInfo", Rows(rows.Skip(Math.Max(fromIndex - 1, 0)).Select(FieldsRow)));
        }

        // ---- context lists ------------------------------------------------------------------------

        private JsonArray InContextList(string arr, Guid containerID, Action<JsonObject> shape = null) =>
            new JsonArray(Arr(arr).Where(x => InContext(x, containerID)).Select(x =>
            {
                var o = Copy(x).AsObject();
                shape?.Invoke(o);
                return (JsonNode)o;
            }).ToArray());

        public JsonObject CustomFields(Guid containerID) =>
            With(Op(true), "CustomFieldsInContext", InContextList("CustomFields", containerID, o => { o["Value"] = (string)o["DefaultValue"]; o["IsSelected"] = false; }));

        public JsonObject Statuses(Guid containerID) => With(Op(true), "StatusItems", InContextList("Statuses", containerID));

        public JsonObject Keywords(Guid containerID) => With(Op(true), "KeywordItems", InContextList("Keywords", containerID, o => o["Selected"] = false));

        public JsonObject ContainerUsers(Guid containerID) =>
            With(Op(true), "UserItems", new JsonArray(Arr("Users").Where(u => InContext(u, containerID)).Select(u => (JsonNode)User(Id(u))).ToArray()));

        private JsonObject ContactJson(JsonNode c, bool details)
        {
            var o = new JsonObject
            {
                ["ID"] = (string)c["ID"], ["OrgID"] = (string)c["OrgID"], ["Name"] = (string)c["Name"], ["IsRevoked"] = (bool)c["IsRevoked"],
                ["OrgName"] = (string)Find("Organisations", Id(c, "OrgID"))?["OrgName"]
            };
            if (details)
            {
                o["Email"] = (string)c["Email"]; o["Telephone"] = (string)c["Telephone"]; o["JobTitle"] = (string)c["JobTitle"];
            }
            return o;
        }

        public JsonObject Contacts(Guid containerID) =>
            With(Op(true), "ContactItems", new JsonArray(Arr("Contacts").Where(c => InContext(c, containerID)).Select(c => (JsonNode)ContactJson(c, false)).ToArray()));

        public JsonObject ContactDetail(Guid containerID, Guid contactID)
        {
            var c = Find("Contacts", contactID);
            return c == null || !InContext(c, containerID) ? Op(false, "Contact not found") : With(Op(true), "ContactDetailItem", ContactJson(c, true));
        }

        public JsonObject Organisations(Guid containerID) =>
            With(Op(true), "OrganisationItems", InContextList("Organisations", containerID, o =>
            {
                foreach (var key in o.Select(p => p.Key).Except(new[] { "ID", "OrgName", "Industry" }).ToList()) o.Remove(key);
            }));

        public JsonObject OrganisationDetail(Guid containerID, Guid organisationID)
        {
            var o = Find("Organisations", organisationID);
            return o == null || !InContext(o, containerID) ? Op(false, "Organisation not found") : With(Op(true), "OrganisationItem", Copy(o));
        }

        // ---- documents -----------------------------------------------------------------------------

        private JsonObject StatusJson(Guid id) => Copy(Find("Statuses", id))?.AsObject();

        private JsonArray KeywordsJson(JsonNode item, Guid containerID) =>
            InContextList("Keywords", containerID, o => o["Selected"] = Has(item, "KeywordIDs", Id(o)));

        private JsonArray CustomFieldsJson(JsonNode item, Guid containerID) =>
            new JsonArray(item["CustomFields"].AsArray().Select(v =>
            {
                var o = Copy(Find("CustomFields", Id(v))).AsObject();
                o["Value"] = (string)v["Value"];
                o["IsSelected"] = true;
                return (JsonNode)o;
            }).ToArray());

        private JsonObject FileJson(Guid fileID, Guid revisionID, bool primary)
        {
            var f = Find("Files", fileID);
            return new JsonObject
            {
                ["ID"] = fileID.ToString(), ["ParentID"] = revisionID.ToString(), ["Name"] = (string)f["Name"], ["DateCreated"] = (string)f["DateCreated"],
                ["Extension"] = Extension(fileID), ["FileType"] = (int)f["FileType"], ["FileTypeInfoDescription"] = (string)f["FileTypeInfoDescription"],
                ["PrimaryFile"] = primary, ["SizeInBytes"] = _files[fileID].LongLength
            };
        }

        private JsonObject RevisionJson(JsonNode doc, JsonNode rev)
        {
            var containerID = Id(doc, "ParentID");
            var primary = PrimaryFileID(rev);
            var statuses = InContextList("Statuses", containerID);
            return new JsonObject
            {
                ["ID"] = (string)rev["ID"], ["ParentID"] = (string)doc["ID"], ["PrimaryFileID"] = (primary ?? Guid.Empty).ToString(),
                ["DefaultStatus"] = Copy(statuses.FirstOrDefault(s => (bool)s["IsDefault"]) ?? statuses.FirstOrDefault()),
                ["Status"] = StatusJson(Id(rev, "StatusID")), ["Author"] = User(Id(rev, "AuthorID")),
                ["DateCreated"] = (string)rev["DateCreated"], ["DateAuthored"] = (string)rev["DateCreated"], ["DateModified"] = (string)rev["DateCreated"],
                ["EmailRecipients"] = false, ["Notes"] = (string)rev["Notes"], ["Private"] = (bool)rev["Private"], ["Reference"] = (string)rev["Reference"],
                ["PercentComplete"] = (int)rev["PercentComplete"], ["State"] = (string)rev["State"], ["AvailableStatuses"] = statuses,
                ["Keywords"] = KeywordsJson(rev, containerID), ["CustomFields"] = CustomFieldsJson(rev, containerID),
                ["Files"] = new JsonArray(rev["FileIDs"].AsArray().Select(f => (JsonNode)FileJson(Guid.Parse((string)f), Id(rev), Guid.Parse((string)f) == primary)).ToArray()),
                ["InternalRecipients"] = Users(rev["Recipients"]), ["Workflows"] = Copy(rev["Workflows"]) ?? new JsonArray()
            };
        }

        public JsonObject DocumentDetail(Guid documentID)
        {
            var doc = Find("Documents", documentID);
            if (doc == null)
                return Op(false, "Document not found");
            var revs = doc["Revisions"].AsArray();
            var current = CurrentRevision(doc);
            var json = new JsonObject
            {
                ["ID"] = documentID.ToString(), ["Name"] = (string)doc["Name"], ["CreatedBy"] = User(Id(revs[0], "AuthorID")),
                ["ModifiedBy"] = User(Id(current, "AuthorID")), ["Owner"] = User(Id(doc, "OwnerID")), ["CurrentRevision"] = RevisionJson(doc, current),
                ["CurrentRevisionID"] = (string)current["ID"], ["Description"] = (string)doc["Description"],
                ["FullPath"] = FullPath(Id(doc, "ParentID")) + "/" + (string)doc["Name"], ["Notes"] = (string)doc["Notes"], ["Number"] = (string)doc["Number"],
                ["ParentID"] = (string)doc["ParentID"], ["Status"] = StatusJson(Id(current, "StatusID")),
                ["Revisions"] = new JsonArray(revs.Select(r => (JsonNode)new JsonObject { ["ID"] = (string)r["ID"], ["Reference"] = (string)r["Reference"], ["DateCreated"] = (string)r["DateCreated"] }).ToArray())
            };
            return With(Op(true), "DocumentInfos", new JsonArray(json));
        }

        private JsonNode Revision(JsonNode doc, Guid revisionID) => doc?["Revisions"].AsArray().FirstOrDefault(r => Id(r) == revisionID);

        public JsonObject RevisionDetail(Guid documentID, Guid revisionID)
        {
            var doc = Find("Documents", documentID);
            var rev = Revision(doc, revisionID);
            return rev == null ? Op(false, "Revision not found") : With(Op(true), "RevisionInfos", new JsonArray(RevisionJson(doc, rev)));
        }

        /// <summary>The bytes of a file the revision holds, or null.</summary>
        public byte[] RevisionFile(Guid documentID, Guid revisionID, Guid fileID)
        {
            var rev = Revision(Find("Documents", documentID), revisionID);
            return rev != null && Has(rev, "FileIDs", fileID) ? _files[fileID] : null;
        }

        /// <summary>
        /// Type 1: a document revision (header = document, item = revision), its primary file.
        /// Other types: a file attached to a post of the task or discussion named by the header.
        /// </summary>
        public byte[] AttachmentFile(Guid headerID, Guid headerItemID, int type)
        {
            if (type == 1)
            {
                var rev = Revision(Find("Documents", headerID), headerItemID);
                var primary = rev == null ? null : PrimaryFileID(rev);
                return primary == null ? null : _files[primary.Value];
            }
            var attached = Arr("Tasks").Concat(Arr("Discussions")).SelectMany(x => x["Posts"].AsArray()).SelectMany(p => p["Attachments"].AsArray())
                .Any(a => (int)a["Type"] == type && Id(a, "HeaderID") == headerID && Id(a, "HeaderItemID") == headerItemID);
            return attached && _files.TryGetValue(headerItemID, out var bytes) ? bytes : null;
        }

        private JsonObject NewRevision(string reference, JsonNode model)
        {
            var customFields = model["CustomFields"] as JsonArray ?? new JsonArray();
            return new JsonObject
            {
                ["ID"] = Guid.NewGuid().ToString(), ["Reference"] = reference, ["DateCreated"] = Now(),
                ["AuthorID"] = (string)model["Author"]?["ID"] ?? Account.ProfileID, ["StatusID"] = (string)model["Status"]?["ID"],
                ["Notes"] = (string)model["Notes"], ["Private"] = (bool?)model["Private"] ?? false, ["State"] = "OPEN", ["PercentComplete"] = 0,
                ["Recipients"] = IdList(model["Recipients"]), ["KeywordIDs"] = new JsonArray(),
                ["CustomFields"] = new JsonArray(customFields.Select(c => (JsonNode)new JsonObject { ["ID"] = (string)c["ID"], ["Value"] = (string)c["Value"] }).ToArray()),
                ["FileIDs"] = new JsonArray()
            };
        }

        private static JsonArray IdList(JsonNode linked) =>
            new JsonArray((linked as JsonArray ?? new JsonArray()).Select(x => (JsonNode)(string)x["ID"]).ToArray());

        private string CannotAdd(Guid containerID, JsonNode model)
        {
            var c = Find("Containers", containerID);
            if (c == null) return "Container not found";
            if (!((string)c["ProfilePermissions"]).Replace(" ", "").Split(',').Contains("ADD_CHILD")) return "You may not add items to " + (string)c["Name"];
            if (string.IsNullOrWhiteSpace((string)model["Name"])) return "A name is required";
            return null;
        }

        public JsonObject CreateDocument(Guid containerID, JsonNode model)
        {
            var error = CannotAdd(containerID, model);
            if (error != null)
                return Op(false, error);
            var rev = NewRevision("A", model);
            if (rev["StatusID"] == null)
                rev["StatusID"] = (string)InContextList("Statuses", containerID).FirstOrDefault(s => (bool)s["IsDefault"])?["ID"];
            var doc = new JsonObject
            {
                ["ID"] = Guid.NewGuid().ToString(), ["ParentID"] = containerID.ToString(), ["Name"] = (string)model["Name"], ["Number"] = "",
                ["Description"] = (string)model["Description"], ["Notes"] = (string)model["Notes"], ["OwnerID"] = Account.ProfileID,
                ["Revisions"] = new JsonArray(rev)
            };
            Arr("Documents").Add(doc);
            return Op(true, "Document created", Id(doc), Id(rev));
        }

        /// <summary>The new revision's reference follows the last one: A, B, ... (or 1, 2, ...).</summary>
        public JsonObject CreateRevision(Guid documentID, JsonNode model)
        {
            var doc = Find("Documents", documentID);
            if (doc == null)
                return Op(false, "Document not found");
            var last = CurrentRevision(doc);
            var lastRef = (string)last["Reference"];
            var reference = int.TryParse(lastRef, out var n) ? (n + 1).ToString() : lastRef.Substring(0, lastRef.Length - 1) + (char)(lastRef[lastRef.Length - 1] + 1);
            var rev = NewRevision(reference, model);
            if (rev["StatusID"] == null)
                rev["StatusID"] = (string)last["StatusID"];
            doc["Revisions"].AsArray().Add(rev);
            return Op(true, "Revision created", documentID, Id(rev));
        }

        private Guid AddFile(string fileName, byte[] content)
        {
            var id = Guid.NewGuid();
            var ext = Path.GetExtension(fileName ?? "").TrimStart('.').ToLowerInvariant();
            var (type, description) = ext == "pdf" ? (1, "PDF document") : ext == "png" || ext == "jpg" || ext == "jpeg" ? (2, "Image") : ext == "txt" ? (3, "Text file") : (0, "File");
            Arr("Files").Add(new JsonObject
            {
                ["ID"] = id.ToString(), ["Name"] = fileName, ["FileType"] = type, ["FileTypeInfoDescription"] = description, ["DateCreated"] = Now()
            });
            _files[id] = content;
            return id;
        }

        /// <summary>The first file uploaded to a revision becomes its primary file.</summary>
        public JsonObject UploadDocumentFile(string fileName, Guid documentID, Guid revisionID, byte[] content)
        {
            var rev = Revision(Find("Documents", documentID), revisionID);
            if (rev == null)
                return Op(false, "Revision not found");
            var fileID = AddFile(fileName, content);
            rev["FileIDs"].AsArray().Add(fileID.ToString());
            if (rev["PrimaryFileID"] == null)
                rev["PrimaryFileID"] = fileID.ToString();
            return Op(true, "File uploaded", documentID, revisionID);
        }

        // ---- tasks and discussions -----------------------------------------------------------------

        private static string ArrayName(string kind) => kind == "Task" ? "Tasks" : "Discussions";

        private JsonObject PostContainerJson(JsonNode item, string kind)
        {
            var containerID = Id(item, "ParentID");
            var posts = item["Posts"].AsArray();
            var json = new JsonObject
            {
                ["ID"] = (string)item["ID"], ["CreatedBy"] = UserName(Id(item, "CreatedByID")), ["CreatedByID"] = (string)item["CreatedByID"],
                ["CurrentThreadID"] = posts.Count > 0 ? (string)posts.Last()["ID"] : Guid.Empty.ToString(),
                ["DateCreated"] = (string)item["DateCreated"], ["DateDue"] = (string)item["DateDue"] ?? (string)item["DateCreated"],
                ["DateModified"] = (string)item["DateModified"], ["Description"] = (string)item["Description"],
                ["DisableForwarding"] = (bool)item["DisableForwarding"], ["FullPath"] = FullPath(containerID) + "/" + (string)item["Name"],
                ["Name"] = (string)item["Name"], ["NoDueDate"] = (bool)item["NoDueDate"], ["ParentID"] = containerID.ToString(),
                ["Priority"] = (string)item["Priority"], ["Private"] = (bool)item["Private"], ["ResponseRequired"] = (bool)item["ResponseRequired"],
                ["SendEmail"] = (bool)item["SendEmail"], ["InternalRecipients"] = Users(item["Recipients"]),
                ["Keywords"] = KeywordsJson(item, containerID), ["CustomFields"] = CustomFieldsJson(item, containerID)
            };
            if (kind == "Discussion")
                json["DiscussionPosts"] = new JsonArray(posts.Select(p => (JsonNode)new JsonObject
                {
                    ["ID"] = (string)p["ID"], ["PostedByID"] = (string)p["PostedByID"], ["PostedBy"] = UserName(Id(p, "PostedByID")),
                    ["Reference"] = (string)p["Reference"], ["DatePosted"] = (string)p["DatePosted"], ["HasAttachments"] = p["Attachments"].AsArray().Count > 0
                }).ToArray());
            return json;
        }

        public JsonObject PostContainerDetail(string kind, Guid id)
        {
            var item = Find(ArrayName(kind), id);
            return item == null ? Op(false, kind + " not found") : With(Op(true), kind + "s", new JsonArray(PostContainerJson(item, kind)));
        }

        private JsonObject AttachmentJson(JsonNode a, string fullPath)
        {
            var name = (string)a["Name"];
            var rev = (int)a["Type"] == 1 ? Revision(Find("Documents", Id(a, "HeaderID")), Id(a, "HeaderItemID")) : null;
            return new JsonObject
            {
                ["ID"] = (string)a["ID"], ["HeaderID"] = (string)a["HeaderID"], ["HeaderItemID"] = (string)a["HeaderItemID"], ["Name"] = name,
                ["Description"] = (string)a["Description"], ["FileExtension"] = Path.GetExtension(name).TrimStart('.'),
                ["FileLastModified"] = (string)a["FileLastModified"], ["FullPath"] = fullPath + "/" + name,
                ["RevisionReference"] = (string)rev?["Reference"], ["Type"] = (int)a["Type"]
            };
        }

        public JsonObject PostDetail(string kind, Guid parentID, Guid postID)
        {
            var item = Find(ArrayName(kind), parentID);
            var post = item?["Posts"].AsArray().FirstOrDefault(p => Id(p) == postID);
            if (post == null)
                return Op(false, "Post not found");
            var containerID = Id(item, "ParentID");
            var fullPath = FullPath(containerID) + "/" + (string)item["Name"];
            var json = new JsonObject
            {
                ["ID"] = postID.ToString(), ["ParentID"] = parentID.ToString(), ["Action"] = (string)post["Action"],
                ["ActionTo"] = item["AssignedToID"] == null ? null : UserName(Id(item, "AssignedToID")), ["Content"] = (string)post["Content"],
                ["DatePosted"] = (string)post["DatePosted"], ["PostedBy"] = User(Id(post, "PostedByID")), ["Reference"] = (string)post["Reference"],
                ["Attachments"] = new JsonArray(post["Attachments"].AsArray().Select(a => (JsonNode)AttachmentJson(a, fullPath)).ToArray()),
                ["Keywords"] = KeywordsJson(post, containerID)
            };
            return With(Op(true), kind + "Posts", new JsonArray(json));
        }

        private static JsonObject NewPost(int number, string content, string action) => new JsonObject
        {
            ["ID"] = Guid.NewGuid().ToString(), ["Reference"] = number.ToString(), ["Content"] = content, ["DatePosted"] = Now(),
            ["PostedByID"] = null, ["Action"] = action, ["KeywordIDs"] = new JsonArray(), ["Attachments"] = new JsonArray()
        };

        /// <summary>A new task or discussion holds its first post, made of the model's Content.</summary>
        public JsonObject CreatePostContainer(string kind, Guid containerID, JsonNode model)
        {
            var error = CannotAdd(containerID, model);
            if (error != null)
                return Op(false, error);
            var dateDue = (string)model["DateDue"];
            var post = NewPost(1, (string)model["Content"], kind == "Task" ? "ACTION" : "INFO");
            post["PostedByID"] = Account.ProfileID;
            var item = new JsonObject
            {
                ["ID"] = Guid.NewGuid().ToString(), ["ParentID"] = containerID.ToString(), ["Name"] = (string)model["Name"],
                ["Description"] = (string)model["Description"], ["CreatedByID"] = Account.ProfileID, ["DateCreated"] = Now(), ["DateModified"] = Now(),
                ["DateDue"] = dateDue, ["NoDueDate"] = dateDue == null, ["Priority"] = (string)model["Priority"] ?? "NORMAL",
                ["Private"] = (bool?)model["Private"] ?? false, ["ResponseRequired"] = (bool?)model["ResponseRequired"] ?? false,
                ["SendEmail"] = (bool?)model["SendEmail"] ?? false, ["DisableForwarding"] = (bool?)model["DisableForwarding"] ?? false,
                ["State"] = "OPEN", ["Recipients"] = IdList(model["Recipients"]), ["KeywordIDs"] = new JsonArray(),
                ["CustomFields"] = new JsonArray((model["CustomFields"] as JsonArray ?? new JsonArray()).Select(c => (JsonNode)new JsonObject { ["ID"] = (string)c["ID"], ["Value"] = (string)c["Value"] }).ToArray()),
                ["Posts"] = new JsonArray(post)
            };
            if ((string)model["AssignedTo"]?["ID"] is string assigned)
                item["AssignedToID"] = assigned;
            Arr(ArrayName(kind)).Add(item);
            return Op(true, kind + " created", Id(item));
        }

        public JsonObject CreatePost(string kind, Guid parentID, JsonNode model)
        {
            var item = Find(ArrayName(kind), parentID);
            if (item == null)
                return Op(false, kind + " not found");
            var posts = item["Posts"].AsArray();
            var post = NewPost(posts.Count + 1, (string)model["Content"], kind == "Task" ? "ACTION" : "INFO");
            post["PostedByID"] = Account.ProfileID;
            posts.Add(post);
            item["DateModified"] = Now();
            if ((string)model["AssignedTo"]?["ID"] is string assigned)
                item["AssignedToID"] = assigned;
            return Op(true, "Post created", parentID, Id(post));
        }

        /// <summary>The file is attached to the latest post of the task or discussion.</summary>
        public JsonObject UploadAttachment(string kind, string fileName, Guid parentID, byte[] content)
        {
            var item = Find(ArrayName(kind), parentID);
            var post = item?["Posts"].AsArray().LastOrDefault();
            if (post == null)
                return Op(false, kind + " not found");
            var fileID = AddFile(fileName, content);
            post["Attachments"].AsArray().Add(new JsonObject
            {
                ["ID"] = Guid.NewGuid().ToString(), ["Name"] = fileName, ["Description"] = fileName, ["Type"] = 2,
                ["HeaderID"] = parentID.ToString(), ["HeaderItemID"] = fileID.ToString(), ["FileLastModified"] = Now()
            });
            return Op(true, "File uploaded", parentID, fileID);
        }

        // ---- users -----------------------------------------------------------------------------------

        public JsonObject Profile(Guid profileID)
        {
            var u = Find("Users", profileID);
            return u == null ? Op(false, "Profile not found")
                : With(Op(true), "UserDetailProfile", new JsonObject { ["ProfileID"] = profileID.ToString(), ["Name"] = (string)u["Name"], ["Email"] = (string)u["Email"] });
        }
    }
}
