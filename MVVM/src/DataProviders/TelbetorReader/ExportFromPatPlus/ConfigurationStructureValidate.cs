/*
 * Checks a configuration SQLite file for the ContactPersons, Inspectors and Meters tables in the
 * same sequence as the client check: reset the shared flag, open the connection, check each table,
 * dispose, and return the flag from the base class.
 */
using System;
using Helpers;
using System.Data.SQLite;

namespace MVVM.DataProviders.TelbetorReader.ExportFromPatPlus
{
    public class ConfigurationStructureValidate : PatPlusFilesStructureValidate
    {
        public ConfigurationStructureValidate(string clientFile) : base(clientFile) { }
        public override bool IsStructureValid()
        {
            try
            {

                // The flag is reset first because it lives on the instance, and an earlier run may
                // have cleared it.
                _result = true;
                _sqliteConnection = EstablishConnectionWithClientFile(_clientFile);

                CheckIfTableExists("ContactPersons");
                CheckIfTableExists("Inspectors");
                CheckIfTableExists("Meters");
                
                DisposeConnection(_sqliteConnection);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "", true);
            }
            return base.IsStructureValid();
        }
    }
}
