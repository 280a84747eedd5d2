/*
 * Wraps a feature reference together with the GUIDs of the database and web application it was
 * found in, so a checked-list entry can show the reference and still keep its location.
 */
using MAPILab.SharePoint.CleanMissingDependencies.ItemReferences;
using System;

namespace DradeNo
{
    public class CheckedListItemFeatureReference{
        public FeatureReference featureReference;
        public CheckedListItemFeatureReference(FeatureReference featureReference, Guid dbId, Guid webAppId)
        {
            this.featureReference = featureReference;
            DataBaseId = dbId;
            WebApplicationId = webAppId;
        }

        public override string ToString()
        {
            // The display text comes only from the wrapped reference; neither GUID appears in it.
            return featureReference.ToString() ;
        }

        public Guid DataBaseId { get; set; }

        public Guid WebApplicationId { get; set; }
    }
}
