/*
 * Holds a site's id, URL and whether a feature is present, plus an access flag. The flag starts as
 * granted and can only be switched off through SetUnauthorized; ToString shows the URL and marks
 * sites that were denied.
 */
using System;

namespace DradeNo
{
    public class SiteFeatureStatus
    {

        private Guid siteId;
        private bool hasRights;
        private bool hasFeature;
        private string url;

        public SiteFeatureStatus(Guid siteId, bool hasFeature, string url)
        {
            this.siteId = siteId;
            this.hasFeature = hasFeature;

            // Every new status counts as accessible until SetUnauthorized is called; nothing turns
            // it back on.
            this.hasRights = true;

            this.url = url;
        }

        public Guid SiteId
        {
            get
            {
                return siteId;
            }
        }

        public bool HasFeature
        {
            get
            {
                return hasFeature;
            }
        }

        public string Url
        {
            get
            {
                return url;
            }
        }

        public void SetUnauthorized()
        {
            hasRights = false;
        }

        public override string ToString()
        {
            string output = string.Empty;
            try
            {
                // An accessible site gives the URL followed by a trailing space, because the
                // second placeholder is then empty.
                output = string.Format("{0} {1}", Url, hasRights ? "" : "(Unauthorized)");
            }
            catch
            {
                // Returned only if formatting throws.
                output = "Unaccessible";
            }
            return output;
        }
    }
}
