using System.Collections.Generic;

namespace Zensaro.Common.Data.Configurations
{
    /// <summary>
    /// The kind of value that an input column holds.
    /// </summary>
    public enum ColumnType
    {
        /// <summary>A source file name.</summary>
        SourceFileName,
        /// <summary>A result file name.</summary>
        ResultFileName
    }

    /// <summary>
    /// A column of the input table.
    /// </summary>
    public class InputColumn
    {
        /// <summary>
        /// The column name.
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// The kind of value that the column holds.
        /// </summary>
        public ColumnType ColumnType { get; set; }

        /// <summary>
        /// True if a row may have no value for the column.
        /// </summary>
        public bool IsOptional { get; set; }

        /// <summary>
        /// The file extensions of the column's values.
        /// </summary>
        public List<string> Extensions { get; set; } = new List<string>();
    }

    /// <summary>
    /// A row of the input table: the values by column name.
    /// </summary>
    public class InputRow : Dictionary<string, string>
    {
        /// <summary>
        /// The row's value for the column, or null when it has none.
        /// </summary>
        /// <param name="column">the column</param>
        public string this[InputColumn column]
        {
            get
            {
                string value;
                return TryGetValue(column.ColumnName, out value) ? value : null;
            }
        }
    }

    /// <summary>
    /// The input table of a workflow.
    /// </summary>
    public class InputTable
    {
        /// <summary>
        /// The columns.
        /// </summary>
        public List<InputColumn> Columns { get; set; } = new List<InputColumn>();

        /// <summary>
        /// The rows.
        /// </summary>
        public List<InputRow> Rows { get; set; } = new List<InputRow>();
    }
}
