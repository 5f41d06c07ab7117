using System.Collections.Generic;
using Zensaro.Common.Interfaces.Data;

namespace Zensaro.Common.Data.Configurations
{
    /// <summary>
    /// The workflow input parameters of the Cyto analyses.
    /// </summary>
    public class CytoInputParameters : IWorkflowInputParameters
    {
        /// <summary>
        /// The folder of the library files.
        /// </summary>
        public string LibraryPath { get; set; }

        /// <summary>
        /// The folder of the workflow.
        /// </summary>
        public string WorkflowFolder { get; set; }

        /// <summary>
        /// The folder of the log files.
        /// </summary>
        public string LogPath { get; set; }

        /// <summary>
        /// The workflow script.
        /// </summary>
        public string WorkflowScript { get; set; }

        /// <summary>
        /// The annotation file name in the library folder.
        /// </summary>
        public string AnnotationFile { get; set; }

        /// <summary>
        /// The array type.
        /// </summary>
        public string ArrayType { get; set; }

        /// <summary>
        /// The analysis type.
        /// </summary>
        public string AnalysisType { get; set; }

        /// <summary>
        /// The assay (target prep) type.
        /// </summary>
        public string AssayType { get; set; }

        /// <summary>
        /// The reference model file.
        /// </summary>
        public string RefModelFile { get; set; }

        /// <summary>
        /// The file where the user settings are saved.
        /// </summary>
        public string UserSettingsFile { get; set; }

        /// <summary>
        /// The named parameter values.
        /// </summary>
        public Dictionary<string, string> ParamValues { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The input table.
        /// </summary>
        public InputTable Table { get; set; } = new InputTable();

        /// <summary>
        /// The jobs to run before the workflow, if any.
        /// </summary>
        public List<JobItem> PreWorkflowJobs { get; set; } = new List<JobItem>();
    }
}
