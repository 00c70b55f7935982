/*
 * Opens an OLE DB connection to an Excel workbook through the Jet 4.0 provider as soon as it is
 * constructed, hands that open connection to callers, and closes and disposes it on request. The
 * connection cannot be used after CloseConnection.
 */
using System.Data.OleDb;

namespace MVVM.DataProviders.TelbetorReader.ImportFromXLS
{
    public class ExcelConnection
    {
        #region Members

        private OleDbConnection _connection;

        #endregion

        #region Constructor

        public ExcelConnection(string _path)
        {
            // HDR=YES makes the first sheet row the column names, and IMEX=1 reads columns that
            // mix types as text.
            string connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + _path + ";Extended Properties=" + "\"" + "Excel 8.0;HDR=YES; IMEX=1;TypeGuessRows=0;ImportMixedTypes=Text" + "\"";
            _connection = new OleDbConnection(connectionString);
            _connection.Open();
        }

        #endregion

        #region Public members

        public OleDbConnection GetConnection()
        {
            return _connection;
        }
        public void CloseConnection()
        {
            _connection.Close();
            _connection.Dispose();
        }
        #endregion
    }
}
