/*
 * Turns a status-list response into StatusModel objects: CreateStatusModelResults wraps the first
 * OperationResults entry with the HTTP status and, on success, builds one model per StatusItems
 * element.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
	public class StatusModel
	{
		public StatusModel()
		{

		}
		public StatusModel(JToken json)
		{
			this.Name = json.Value<string>("Name");
			this.Description = json.Value<string>("Description");
			this.FullPath = json.Value<string>("FullPath");
			this.IsDefault = json.Value<bool>("IsDefault");
			// Guid.Parse throws on a missing or malformed ID or ContextID, which stops the whole
			// list from being built.
			this.ID = Guid.Parse(json.Value<string>("ID"));
			this.ContextID = Guid.Parse(json.Value<string>("ContextID"));
		}

		public Guid ID { get; set; }

		public Guid ContextID { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public string FullPath { get; set; }

		public bool IsDefault { get; set; }
	
		public static OperationResults<IEnumerable<StatusModel>> CreateStatusModelResults(HttpStatusCode statusCode, string data)
		{
			var json = JObject.Parse(data);
			var metaData = json["OperationResults"].FirstOrDefault();

			var results = new OperationResults<IEnumerable<StatusModel>>(statusCode, metaData);


			// On failure Model is not assigned here.
			if (results.Success)
			{
				var statusList = json["StatusItems"];

				List<StatusModel> models = new List<StatusModel>();

				foreach (var item in statusList)
				{
					models.Add(new StatusModel(item));
				}

				// An empty StatusItems array yields an empty list rather than no Model.
				results.Model = models;
			}
			return results;
		}
	}	
}
