using System;

namespace DradeNo.Forms
{
    /// <summary>
    /// A site collection as the statistics database or the farm knows it.
    /// </summary>
    public class MLSiteDescription
    {
        public Guid SiteId { get; set; }

        public string SiteUrl { get; set; }

        public Guid WebAppId { get; set; }

        public override string ToString()
        {
            return this.SiteUrl;
        }
    }
}
