using System.Data;
using System.Data.Common;

namespace PriviZo.quaroVel
{
    /// <summary>
    /// Fills a DataSet or DataTable straight from an open reader.
    /// </summary>
    public class LibDataAdapter : DbDataAdapter
    {
        public int FillFromReader(DataSet dataSet, DbDataReader reader)
        {
            return this.Fill(dataSet, "Table", reader, 0, 0);
        }

        public int FillFromReader(DataTable dataTable, DbDataReader reader)
        {
            return this.Fill(new DataTable[] { dataTable }, reader, 0, 0);
        }
    }
}
