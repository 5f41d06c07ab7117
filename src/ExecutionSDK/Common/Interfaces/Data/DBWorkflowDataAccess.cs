using System.Collections.Generic;
using System.Collections.Specialized;
using Microsoft.Data.Sqlite;

namespace Zensaro.Common.Interfaces.Data
{
    /// <summary>
    /// Reads the workflow-script database, an SQLite file whose schema is WorkflowScript.sql.
    /// </summary>
    public class DBWorkflowDataAccess
    {
        private string _connectionString;

        /// <summary>
        /// True once the database was opened.
        /// </summary>
        public bool Initialized { get; private set; }

        /// <summary>
        /// Open the database named under DBWorkflowResource.DBNVColumnName; throws when the file can't be opened as one.
        /// </summary>
        /// <param name="cfg">the configuration</param>
        public void Initialize(NameValueCollection cfg)
        {
            string connectionString = new SqliteConnectionStringBuilder()
            {
                DataSource = cfg[DBWorkflowResource.DBNVColumnName],
                Mode = SqliteOpenMode.ReadOnly
            }.ToString();
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = "SELECT count(*) FROM sqlite_master";
                command.ExecuteScalar();
            }
            _connectionString = connectionString;
            Initialized = true;
        }

        /// <summary>
        /// Read the support files: file type to file name.
        /// </summary>
        /// <param name="files">filled with the support files</param>
        /// <returns>true if they could be read</returns>
        public bool GetSupportFiles(ref Dictionary<string, string> files)
        {
            try
            {
                using (SqliteConnection connection = new SqliteConnection(_connectionString))
                {
                    connection.Open();
                    SqliteCommand command = connection.CreateCommand();
                    command.CommandText = "SELECT FileType, FileName FROM SupportFiles";
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            files[reader.GetString(0)] = reader.GetString(1);
                        }
                    }
                }
                return true;
            }
            catch (SqliteException)
            {
                return false;
            }
        }
    }
}
