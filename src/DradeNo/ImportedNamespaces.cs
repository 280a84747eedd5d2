// The two namespaces that MLCustomReportsInfo.cs imports besides the ones every other file uses; they hold no type.
namespace MAPILab.SfenmeBex.Statistics.Administration
{
}

namespace MAPILab.SfenmeBex.Statistics.Reports.Helpers
{
}
