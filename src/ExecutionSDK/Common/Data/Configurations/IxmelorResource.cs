namespace Zensaro.Common.Data.Configurations
{
    /// <summary>
    /// The key strings and formats shared by the workflow creation managers.
    /// </summary>
    public static class IxmelorResource
    {
        /// <summary>The user setting key of the reference model file.</summary>
        public const string UserSettingReferenceModelFileKey = "ReferenceModelFile";

        /// <summary>The user setting key of the analysis type.</summary>
        public const string UserSettingAnalysisTypeKey = "AnalysisType";

        /// <summary>The user setting key of the allele frequency file.</summary>
        public const string UserSettingsAlleleFreqFileKey = "AlleleFrequencyFile";

        /// <summary>The user setting key of the cyto regions file.</summary>
        public const string UserSettingCytoRegionsFileKey = "CytoRegionsFile";

        /// <summary>The user setting key of the overlap map file.</summary>
        public const string UserSettingOverlapMapFileKey = "OverlapMapFile";

        /// <summary>The workflow parameter key of the browser annotation file.</summary>
        public const string WFBrowserAnnotationFileKey = "BrowserAnnotationFile";

        /// <summary>The log format of an exception: method, message, source and stack trace.</summary>
        public const string LogFormat = "{0}: {1} (source: {2}) {3}";
    }
}
