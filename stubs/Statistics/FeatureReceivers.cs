// Stand-in for the analytics add-on's farm feature receiver; only the program's dead code names it, so it is a declaration.
using Microsoft.SharePoint;

namespace MAPILab.SharePoint.Statistics.FeatureReceivers
{
    public class MLStatFarmFeatureReceiver : SPFeatureReceiver
    {
    }
}
