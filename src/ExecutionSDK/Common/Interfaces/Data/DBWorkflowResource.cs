namespace Zensaro.Common.Interfaces.Data
{
    /// <summary>
    /// The names used to configure the workflow-script database access.
    /// </summary>
    public static class DBWorkflowResource
    {
        /// <summary>
        /// The configuration name of the database file.
        /// </summary>
        public const string DBNVColumnName = "DBName";
    }
}
