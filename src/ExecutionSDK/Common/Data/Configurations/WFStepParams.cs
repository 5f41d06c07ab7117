using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Zensaro.Common.Data.Configurations
{
    /// <summary>
    /// The parameters of the workflow steps that a workflow creation manager fills.
    /// </summary>
    public class WFStepParams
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
        /// The name of the workflow script.
        /// </summary>
        public string WorkflowScriptName { get; set; }

        /// <summary>
        /// The folder of the results.
        /// </summary>
        public string OutputFolder { get; set; }

        /// <summary>
        /// The data source of the source files: column name and extension.
        /// </summary>
        public string SourceFilesDataSource { get; set; }

        /// <summary>
        /// The data source of the result files: column name and extension.
        /// </summary>
        public string ResultsFilesDataSource { get; set; }

        /// <summary>
        /// The APT analysis parameters.
        /// </summary>
        public Dictionary<string, string> AptAnalysisParams { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The workflow parameters.
        /// </summary>
        public Dictionary<string, string> WorkflowParams { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The metadata.
        /// </summary>
        public Dictionary<string, string> MetaData { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// The error message of a step.
        /// </summary>
        public string ErrorMsg { get; set; }

        /// <summary>
        /// The warnings of a step.
        /// </summary>
        public List<string> WarningMsg { get; set; } = new List<string>();

        /// <summary>
        /// The input table of the workflow.
        /// </summary>
        [JsonIgnore]
        public InputTable Table { get; set; }

        /// <summary>
        /// A copy whose dictionaries and lists are new.
        /// </summary>
        /// <returns>the copy</returns>
        public WFStepParams DeepCopy()
        {
            WFStepParams copy = (WFStepParams)MemberwiseClone();
            copy.AptAnalysisParams = new Dictionary<string, string>(AptAnalysisParams);
            copy.WorkflowParams = new Dictionary<string, string>(WorkflowParams);
            copy.MetaData = new Dictionary<string, string>(MetaData);
            copy.WarningMsg = new List<string>(WarningMsg);
            return copy;
        }
    }
}
