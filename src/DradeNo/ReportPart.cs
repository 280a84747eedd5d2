/*
 * Lists eight named report sections, from General through InstallationCheck.
 */
namespace DradeNo
{
    public enum ReportPart
    {
        General,
        Jobs,
        Missings,
        WebconfigModifications,
        Policies,
        SitesAndFeatures,
        UlsLogs,
        InstallationCheck
    }
}
