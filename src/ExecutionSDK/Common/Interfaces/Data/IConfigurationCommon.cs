namespace Zensaro.Common.Interfaces.Data
{
    /// <summary>
    /// A store kept in a configuration file.
    /// </summary>
    public interface IConfigurationCommon
    {
        /// <summary>
        /// The path of the configuration file.
        /// </summary>
        string ConfigurationFile { get; set; }
    }
}
