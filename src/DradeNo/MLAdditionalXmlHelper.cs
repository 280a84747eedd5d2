/*
 * Reads the assembly's embedded XML resource and turns its elements into lookup tables. Each
 * public method reads the whole resource from the start and collects one element name: MLSecurity
 * for policies, MLJob for jobs. Each entry maps the element's type attribute to its name
 * attribute. A repeated type makes Dictionary.Add throw, so each type may appear only once per
 * element name.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace DradeNo {
    class MLAdditionalXmlHelper {
        /// <summary>
        /// The resource name is the assembly's simple name plus a suffix, so an assembly named X
        /// looks for "X.Additional.xml".
        /// </summary>
        private static string AdditionalXml {
            get {
                return Assembly.GetExecutingAssembly().GetName().Name + ".Additional.xml";
            }
        }
        public static Dictionary<string, string> GetPoliciesNames() {
            Dictionary<string, string> myDictionary = new Dictionary<string, string>();
            using (XmlReader xmlReader = XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(AdditionalXml))) {
                while (xmlReader.Read()) {
                    if (xmlReader.Name == "MLSecurity") {
                        myDictionary.Add(xmlReader.GetAttribute("type"), xmlReader.GetAttribute("name"));
                    }
                }
            }
            return myDictionary;
        }
        public static Dictionary<string, string> GetAllMLJobs() {
            Dictionary<string, string> myDictionary = new Dictionary<string, string>();
            using (XmlReader xmlReader = XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(AdditionalXml))) {
                while (xmlReader.Read()) {
                    if (xmlReader.Name == "MLJob") {
                        myDictionary.Add(xmlReader.GetAttribute("type"), xmlReader.GetAttribute("name"));
                    }
                }
            }
            return myDictionary;
        }
    }
}
