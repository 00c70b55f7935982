/*
 * Checks a client SQLite file for the ElectricalResult, ElectricalTest, Test, Tree and TreeValue
 * tables, and for at least one Tree row of Type '1'. IsStructureValid resets the shared _result
 * flag to true, opens _sqliteConnection, runs the checks (each failure clears the flag), disposes
 * the connection and returns the flag through the base method. An exception is logged, and the
 * flag keeps whatever the checks before it set.
 */
using System;
using Helpers;
using System.Data.SQLite;

namespace MVVM.DataProviders.TelbetorReader.ExportFromPatPlus
{
    public class ClientStructureValidate : PatPlusFilesStructureValidate
    {
        public ClientStructureValidate(string clientFile) : base(clientFile) { }

        public override bool IsStructureValid()
        {
            try
            {
                _result = true;
                _sqliteConnection = EstablishConnectionWithClientFile(_clientFile);

                CheckIfTableExists("ElectricalResult");
                CheckIfTableExists("ElectricalTest");
                CheckIfTableExists("Test");
                // The Tree row check runs only when the table exists, because querying a missing
                // table would throw and skip the remaining checks and the dispose.
                if (CheckIfTableExists("Tree"))
                {
                    CheckIfTreeClientExist();
                }
                CheckIfTableExists("TreeValue");

                DisposeConnection(_sqliteConnection);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "", true);
            }

            return base.IsStructureValid();
        }

        /// <summary>
        /// Any returned row means a Type '1' entry is present, and the method returns true at once;
        /// with no rows it clears _result, so the whole file counts as invalid.
        /// </summary>
        private bool CheckIfTreeClientExist()
        {
            SQLiteCommand cmd = new SQLiteCommand(String.Format("SELECT Id FROM Tree WHERE Type='1';"), _sqliteConnection);
            SQLiteDataReader readerTableNameExist = cmd.ExecuteReader();
            while (readerTableNameExist.Read())
            {
                cmd.Dispose();
                return true;
            }
            cmd.Dispose();
            _result = false;
            return _result;
        }
    }
}
