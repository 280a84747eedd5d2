namespace DradeNo.Forms
{
    /// <summary>
    /// One site of the statistics database (OldSite) and the farm site collection its statistics
    /// move to (NewSite); a NewSite with an empty SiteId leaves the old site unmapped.
    /// </summary>
    public class MLSiteAssociationResult
    {
        public MLSiteDescription OldSite { get; set; }

        public MLSiteDescription NewSite { get; set; }
    }
}
