using System;

namespace DradeNo.Infos
{
    /// <summary>
    /// Server, name and SQL login of one of the add-on's databases, as a saved configuration holds
    /// it. The property names are the element names of the saved file.
    /// </summary>
    [Serializable]
    public class MLDatabaseInfo
    {
        public string Name { get; set; }
        public string Server { get; set; }
        public string Usernmae { get; set; }
        public string Password { get; set; }
    }
}
