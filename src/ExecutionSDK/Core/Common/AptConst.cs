namespace Zensaro.Core.Common
{
    /// <summary>
    /// The names of the APT metadata.
    /// </summary>
    public static class AptConst
    {
        /// <summary>The metadata name of the genomic annotation file.</summary>
        public const string ANNO_UNIV_FILE = "anno-univ-file";

        /// <summary>The metadata name of the HV regions file.</summary>
        public const string HV_REGION_FILE = "hv_region_file";
    }
}
