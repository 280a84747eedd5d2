// Stand-in for the add-on's references to missing features and web parts found in content databases.
using System;
using System.Collections.Generic;

namespace MAPILab.SharePoint.CleanMissingDependencies.ItemReferences
{
    /// <summary>An activated feature whose definition the farm lacks, and where it is activated.</summary>
    public class FeatureReference
    {
        public Guid m_id;

        public FeatureReference(Guid id)
        {
            m_id = id;
        }

        public List<string> Locations { get; } = new List<string>();

        public override string ToString() => string.Format("Feature {0} ({1})", m_id, string.Join(", ", Locations));
    }

    /// <summary>A web part whose type cannot be loaded, and the pages it is on.</summary>
    public class WebPartReference
    {
        public Guid m_id;

        public WebPartReference(Guid id, string typeName)
        {
            m_id = id;
            TypeName = typeName;
        }

        public string TypeName { get; }

        public List<string> Locations { get; } = new List<string>();

        public override string ToString() => string.Format("Web part {0} {1} ({2})", m_id, TypeName, string.Join(", ", Locations));
    }
}
