/*
 * Represents a document row in summary lists, built by EntitySummaryBase, and adds a favourite
 * flag and two display strings.
 */
using System;
using Newtonsoft.Json.Linq;
using CALVINO.Core.Interfaces;
using CALVINO.Core.Services;

namespace CALVINO.Core.Models
{
    public class DocumentSummaryModel : EntitySummaryBase, IDocument
    {
        public DocumentSummaryModel()
        {

        }

        public DocumentSummaryModel(JToken json, int sortOrder) : base(json, sortOrder) { }

        public bool Favourited { get; set; }

        public string FavouriteText
        {
            get
            {
                // The text names the action a toggle would take, so a favourited document shows
                // "Unfavorite".
                return Favourited ? "Unfavorite" : "Favorite";
            }
        }

        public string UserDefinedFileName
        {
            get
            {
                // Appends the trimmed extension after a dot: Name "Plan" with Extension " pdf"
                // gives "Plan.pdf". An empty extension leaves Name alone.
                return Name + (!string.IsNullOrEmpty(Extension) ? "." + Extension.Trim() : string.Empty);
            }
        }

        public override EntityType EntityType { get { return EntityType.Document; } }
    }
}
