using System.Collections.Generic;
using Zensaro.Common.Data.Configurations;

namespace Zensaro.Common.Interfaces.Data
{
    /// <summary>
    /// The workflow input parameters that the execution engine hands to a workflow creation manager.
    /// </summary>
    public interface IWorkflowInputParameters
    {
        /// <summary>
        /// The folder of the library files.
        /// </summary>
        string LibraryPath { get; }

        /// <summary>
        /// The folder of the workflow.
        /// </summary>
        string WorkflowFolder { get; }

        /// <summary>
        /// The folder of the log files.
        /// </summary>
        string LogPath { get; }

        /// <summary>
        /// The workflow script.
        /// </summary>
        string WorkflowScript { get; }

        /// <summary>
        /// The annotation file name in the library folder.
        /// </summary>
        string AnnotationFile { get; }

        /// <summary>
        /// The array type.
        /// </summary>
        string ArrayType { get; }

        /// <summary>
        /// The analysis type.
        /// </summary>
        string AnalysisType { get; }

        /// <summary>
        /// The named parameter values.
        /// </summary>
        Dictionary<string, string> ParamValues { get; }

        /// <summary>
        /// The input table.
        /// </summary>
        InputTable Table { get; }

        /// <summary>
        /// The jobs to run before the workflow, if any.
        /// </summary>
        List<JobItem> PreWorkflowJobs { get; }
    }
}
