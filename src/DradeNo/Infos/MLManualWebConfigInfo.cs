/*
 * Holds a web application name, zone name and path as strings.
 */
namespace DradeNo.Infos
{
    class MLManualWebConfigInfo
    {
        public string WebAppName { get; set; }
        public string ZoneName { get; set; }
        public string Path { get; set; }
    }
}
