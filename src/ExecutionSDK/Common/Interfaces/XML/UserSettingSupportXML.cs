using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Zensaro.Common.Data.Configurations;
using Zensaro.Common.Interfaces.Data;

namespace Zensaro.Common.Interfaces.XML
{
    /// <summary>
    /// Saves the user's settings into an XML file: one UserSetting element for each array type and workflow script.
    /// </summary>
    public class UserSettingSupportXML : IUserSettingSupport, IConfigurationCommon
    {
        /// <summary>
        /// The path of the XML file.
        /// </summary>
        public string ConfigurationFile { get; set; }

        /// <summary>
        /// Save the setting, replacing an earlier one of the same array type and workflow script.
        /// </summary>
        /// <param name="setting">the user setting</param>
        public void SetParameters(UserSetting setting)
        {
            // A null array type or workflow script is stored as empty, so the match below and the
            // new attributes compare the same values.
            string arrayType = setting.ArrayType ?? string.Empty;
            string workflowScript = setting.WorkflowScript ?? string.Empty;
            // A missing file starts a new document with an empty UserSettings root.
            XDocument doc = File.Exists(ConfigurationFile) ? XDocument.Load(ConfigurationFile) : new XDocument(new XElement("UserSettings"));
            // Every element with the same array type and script is removed, so at most one is kept
            // for each pair; other pairs stay as they are.
            doc.Root.Elements("UserSetting")
                .Where(e => (string)e.Attribute("ArrayType") == arrayType && (string)e.Attribute("WorkflowScript") == workflowScript)
                .Remove();

            XElement element = new XElement("UserSetting",
                new XAttribute("ArrayType", arrayType),
                new XAttribute("WorkflowScript", workflowScript),
                new XAttribute("AnalysisType", setting.AnalysisType ?? string.Empty),
                new XAttribute("SubmitTime", setting.SubmitTime));
            foreach (KeyValuePair<string, string> item in setting.Settings)
            {
                element.Add(new XElement("Setting", new XAttribute("Key", item.Key), new XAttribute("Value", item.Value)));
            }
            doc.Root.Add(element);

            // The folder is created first, so the first save works even when the settings folder
            // does not exist yet.
            string folder = Path.GetDirectoryName(Path.GetFullPath(ConfigurationFile));
            Directory.CreateDirectory(folder);
            doc.Save(ConfigurationFile);
        }

        /// <summary>
        /// Nothing is held open between calls.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
