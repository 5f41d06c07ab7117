/*
 * Gives each test a temporary folder, removed when it is disposed, with a library that already
 * holds the default annotation file. Root is a new temp subdirectory, and Library, the workflow,
 * log and settings paths all sit beneath it. Input returns parameters that point into this folder,
 * Write creates files along with their folders, and SavedSettings reads back the user settings
 * XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Zensaro.Common.Data.Configurations;

namespace ExecutionSDK.Tests
{
    /// <summary>
    /// A temporary folder with a library holding the annotation file, and the input parameters that point at it.
    /// </summary>
    public sealed class TestFolder : IDisposable
    {
        /// <summary>
        /// The property initializer runs before the constructor body, so Root already exists when
        /// anno.db is written.
        /// </summary>
        public string Root { get; } = Directory.CreateTempSubdirectory("wcm").FullName;

        public string Library
        {
            get { return Path.Combine(Root, "library"); }
        }

        public TestFolder()
        {
            // This file is what the default AnnotationFile "anno.db" from Input resolves to.
            Write(Path.Combine(Library, "anno.db"), "annotation");
        }

        public CytoInputParameters Input(string workflowScript)
        {
            // Each call returns a new object; WorkflowScript is stored as given, either a bare
            // name or a full path.
            return new CytoInputParameters()
            {
                LibraryPath = Library,
                WorkflowFolder = Path.Combine(Root, "workflow"),
                LogPath = Path.Combine(Root, "log"),
                WorkflowScript = workflowScript,
                AnnotationFile = "anno.db",
                ArrayType = "CytoScanHD",
                AnalysisType = "Single",
                RefModelFile = "ref.REF_MODEL",
                UserSettingsFile = Path.Combine(Root, "settings", "UserSettings.xml")
            };
        }

        public string Write(string path, string text)
        {
            // Creates any missing parent folders first; the path is returned so callers can use
            // the written file in the same expression.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// The saved user settings: workflow script to the key/value settings.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> SavedSettings(CytoInputParameters input)
        {
            // Expects a root holding UserSetting elements with a WorkflowScript attribute and
            // Setting children with Key and Value; ToDictionary throws if two entries share a
            // script or a key.
            return XDocument.Load(input.UserSettingsFile).Root.Elements("UserSetting").ToDictionary(
                e => (string)e.Attribute("WorkflowScript"),
                e => e.Elements("Setting").ToDictionary(s => (string)s.Attribute("Key"), s => (string)s.Attribute("Value")));
        }

        public void Dispose()
        {
            // Deletes the folder recursively, taking every file the test wrote with it.
            Directory.Delete(Root, true);
        }
    }
}
