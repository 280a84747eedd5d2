/*
 * Wraps a web part reference together with the GUIDs of the database and web application it was
 * found in, so a checked-list entry can show the reference and still keep its location.
 */
using MAPILab.SharePoint.CleanMissingDependencies.ItemReferences;
using System;

namespace DradeNo
{
   public class CheckedListItemWebPartReference{
        public WebPartReference webPartReference;
        public CheckedListItemWebPartReference(WebPartReference webPartReference, Guid dbId, Guid webAppId)
        {
            this.webPartReference = webPartReference;
            DataBaseId = dbId;
            WebApplicationId = webAppId;
        }

        public override string ToString()
        {
            // The display text comes only from the wrapped reference; neither GUID appears in it.
            return webPartReference.ToString();
        }

        public Guid DataBaseId { get; set; }

        public Guid WebApplicationId { get; set; }
    }
}
