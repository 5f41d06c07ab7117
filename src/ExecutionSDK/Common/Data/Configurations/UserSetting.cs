using System;
using System.Collections.Generic;

namespace Zensaro.Common.Data.Configurations
{
    /// <summary>
    /// The user's settings of one array type and workflow script.
    /// </summary>
    public class UserSetting
    {
        /// <summary>
        /// The array type.
        /// </summary>
        public string ArrayType { get; set; }

        /// <summary>
        /// The workflow script.
        /// </summary>
        public string WorkflowScript { get; set; }

        /// <summary>
        /// The analysis type.
        /// </summary>
        public string AnalysisType { get; set; }

        /// <summary>
        /// When the workflow was submitted.
        /// </summary>
        public DateTime SubmitTime { get; set; }

        /// <summary>
        /// The key/value settings.
        /// </summary>
        public List<KeyValuePair<string, string>> Settings { get; set; }
    }
}
