/*
 * Wraps a list of string rows as a table whose first row holds the column names and every later
 * row holds one record's values. The indexer and DataCount both skip that header row, and an empty
 * list gives a DataCount of -1.
 */
using System.Collections.Generic;
using System.Linq;

namespace RevitUtils
{
    /// <summary>
    /// 族参数列表: 数组第一项所在包含参数列名称
    /// </summary>
    public class FamilyParametersTable
    {
        public List<string> Title
        {
            get
            {
                return paramTable[0].ToList();
            }
            set
            {
                paramTable[0] = value.ToArray();
            }
        }

        /// <summary>
        /// Index 0 reads row 1, the first data row. The result is a new list, so changing it leaves
        /// the table as it was.
        /// </summary>
        public List<string> this[int index]
        {
            get
            {
                return paramTable[index + 1].ToList();
            }
        }

        public int DataCount
        {
            get { return paramTable.Count - 1; }
        }

        private List<string[]> paramTable = new List<string[]>();

        public FamilyParametersTable(List<string[]> paramTable)
        {
            this.paramTable = paramTable;
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
