namespace Zensaro.Common.Data.Configurations
{
    /// <summary>
    /// A job to run before the workflow.
    /// </summary>
    public class JobItem
    {
        /// <summary>
        /// The library file that holds the job's command line.
        /// </summary>
        public string JobParams { get; set; }
    }
}
