using Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace MVVM.DataProviders.TelbetorReader.ExportFromPatPlus
{
    /// <summary>
    /// Class used for exporting client from PAT+ to PAT ANALYZE format.
    /// </summary>
    public class ExportClient : DatabaseController
    {
        /// <summary>
        /// Global file path variable. in Array.
        /// </summary>
        private IEnumerable<string> _clientFilePaths;

        /// <summary>
        /// Global connection variable.
        /// </summary>
        private SQLiteConnection SQL;

        /// <summary>
        /// Client file name for first client, use to return to orginal name.
        /// </summary>
        private string _clientIdName;

        /// <summary>
        /// Notepad log.
        /// </summary>
        private Helpers.Notepad notepad = new Helpers.Notepad();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_clientFilePaths"> Path where client db files are </param>
        public ExportClient(IEnumerable<string> _clientFilePaths )
        {
            // Init must run first: it captures the global client name before ExportTables
            // overwrites DataTypes.Constants.ClientIdName for every exported file.
            Init(_clientFilePaths);

            // The whole export runs synchronously inside the constructor; failures within each
            // file's two try blocks are caught and logged there, so construction goes on to the
            // restore and log steps.
            ExportTables();

            // Puts back the global name saved by Init; without this step the name of the last new
            // file would stay in DataTypes.Constants.ClientIdName for the rest of the program.
            SetClientIdNameBack();

            // The log has gathered client names, renames, no-change lines and failures for all
            // files; it is saved and shown a single time, after the last path.
            notepad.SaveAndDisplay();
        }

        #region Initialization

        /// <summary>
        /// Init all passed variables
        /// </summary>
        /// <param name="clientFilePaths"> Path where client db files are </param>
        private void Init( IEnumerable<string> clientFilePaths )
        {
            // The sequence is kept as given; ExportTables reads it by index through Count() and
            // ElementAt(), which walk it again on every pass unless it is a list.
            _clientFilePaths = clientFilePaths;
            // Taken before CreateNewClient and GetClientName change the global name, so
            // SetClientIdNameBack has the value to restore.
            _clientIdName = DataTypes.Constants.ClientIdName;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Export all tables
        /// </summary>
        private void ExportTables()
        {
           
            // One pass per source path; a path that fails is logged and the loop moves on to the
            // next one.
            for( int i = 0; i < _clientFilePaths.Count(); i += 1 )
            {
                

                // Reset on every pass so the catch below can tell whether a connection was opened
                // before the failure.
                SQL = null;
                try
                {
                    // The returned connection is stored in the SQL field, which CreateNewClient,
                    // GetClientName, GetNewId and DisposeConnections all work on, so it has to be
                    // set before they run.
                    SQL = EstablishConnectionWithClientFile( _clientFilePaths.ElementAt( i ) );

                    // Create client file id name and connection.
                    CreateNewClient();
                }
                catch( Exception ex )
                {
                    // A failure before any connection exists skips the dispose. If the failure
                    // came from CreateNewClient, ClientIdName may already be blank or already name
                    // the new file; this path deletes no file, unlike the later catch.
                    if( SQL != null )
                    {
                        DisposeConnections();
                    }
                    // The error is only logged; nothing is written to the notepad for this path.
                    Helpers.Logger.LogError( ex );
                    // Skips the staging and import stage for this path, since SQL is not usable.
                    continue;
                }

                // Second stage, from the attach to the final drops; any exception here leads to
                // the catch that closes the connection and deletes the new file.
                try
                {
                    // Alias under which the new client file is attached to the source connection;
                    // GetNewId spells out the same alias in its query, so both must change
                    // together.
                    const string attachedClient = "attachedClient";

                    // While the new file is attached, unqualified names resolve to the source file
                    // first, so FROM Tree, Test, ElectricalTest, ElectricalResult and TreeValue
                    // read source rows while the staging tables are written through the alias.
                    // Single quotes in the attach path are doubled so the path stays one SQL
                    // string literal.
                    using ( var cmd = SQL.CreateCommand() )
                    {

                        // Pass all temporary tables data in to new client.
                        // ATTACH new client file
                        ExecuteNonQuery( cmd, "ATTACH  '" + Path.Combine( DataTypes.Constants.PathToPatAnalyzeClients, DataTypes.Constants.ClientIdName ).Replace( "'" , "''" ) + "' AS " +
                            attachedClient + ";" );

                        //Create tables.
                        ExecuteNonQuery( cmd, "CREATE TABLE IF NOT EXISTS "+ attachedClient + ".TreeTemporary"+
                            " (Id INTEGER PRIMARY KEY AUTOINCREMENT, ParentId INTEGER, Type INTEGER, Name TEXT, ShortName TEXT, "+
                            "TreeIndex INTEGER NULL, State INTEGER, TEMP_ID INTEGER, ShortNameNew TEXT )" );

                        // Insert data
                        ExecuteNonQuery( cmd, "INSERT OR REPLACE INTO " + attachedClient +
                            ".TreeTemporary (ParentId ,Type ,Name ,ShortName ,TreeIndex ,State, TEMP_ID) SELECT ParentId, Type ,Name , ShortName, 0, 0, Id FROM Tree" );

                        //Set Type to PAT ANALYZE format. 
                        ExecuteNonQuery( cmd, "Update " + attachedClient + ".TreeTemporary Set Type = 0 Where Type = 1" );
                        // Follows the update that turns type 1 into 0; that step has to come
                        // first, or rows this update and the next two turn into 1 would then
                        // become 0. TreeIndex and State were set to 0 and TEMP_ID to the source Id
                        // for every staged row.
                        ExecuteNonQuery( cmd, "Update " + attachedClient + ".TreeTemporary Set Type = 1 Where Type = 5" );
                        ExecuteNonQuery( cmd, "Update " + attachedClient + ".TreeTemporary Set Type = 1 Where Type = 4" );
                        ExecuteNonQuery( cmd, "Update " + attachedClient + ".TreeTemporary Set Type = 1 Where Type = 2" );
                        // Runs last so rows it turns into 2 are not caught by the 2-to-1 update
                        // above. Traced: source types 1, 2, 3, 4 and 5 end as 0, 1, 2, 1 and 1.
                        ExecuteNonQuery( cmd, "Update " + attachedClient + ".TreeTemporary Set Type = 2 Where Type = 3" );

                        // Staged rows of type 2 whose ShortName is longer than 14 characters get a
                        // replacement built from the first three characters of the Device resource
                        // string and the staged Id: a resource starting with Dev and Id 17 gives
                        // Dev17. Substring(0, 3) throws if the resource has fewer than three
                        // characters, which ends in the catch that deletes the new file. Rows of
                        // 14 characters or fewer keep ShortNameNew NULL.
                        ExecuteNonQuery( cmd, "Update " + attachedClient + ".TreeTemporary set ShortNameNew = '" + LangDictionary.Properties.Resource.Device.Substring( 0 , 3 ).Replace( "'" , "''" ) + 
                            "' || Id Where Type = 2 And length( ShortName ) > 14 " );
                        // Same rule for type 1 rows with the Object resource; both updates run
                        // after the type remap, so they match the new type numbers.
                        ExecuteNonQuery( cmd, "Update " + attachedClient + ".TreeTemporary set ShortNameNew = '" + LangDictionary.Properties.Resource.Object.Substring( 0 , 3 ).Replace( "'" , "''" ) + 
                            "' || Id Where Type = 1 And length( ShortName ) > 14 " );
                    }

                    // GetNewId queries through the attached alias, so these two calls must stay
                    // between the attach above and the detach below. Only renamed rows come back,
                    // because ShortNameNew is NULL for the rest and NULL != '' is never true.
                    var full_names = GetNewId( SQL , DataTypes.Enums.TREE_TYPES.FULL );
                    var central_units_names = GetNewId( SQL , DataTypes.Enums.TREE_TYPES.CENTRAL_UNIT );

                    // Add found entries to Log
                    if ( central_units_names.Any() )
                    {
                        // Each pair is the old ShortName and its replacement; as the replacement
                        // carries the staged Id, every returned pair differs.
                        for ( int a = 0; a < central_units_names.Count; a += 1 )
                        {
                            notepad.AddLine( central_units_names[a].Item1 , central_units_names[a].Item2 , DataTypes.Enums.TREE_TYPES.CENTRAL_UNIT );
                        }
                    }
                    // Add found entries to Log
                    if ( full_names.Any() )
                    {
                        // Renamed full entries are logged after the central units, each line
                        // tagged with its tree type.
                        for ( int a = 0; a < full_names.Count; a += 1 )
                        {
                            notepad.AddLine( full_names[a].Item1 , full_names[a].Item2 , DataTypes.Enums.TREE_TYPES.FULL );
                        }
                    }
                    // Add no changes entry to Log
                    if ( !central_units_names.Any() && !full_names.Any() )
                    {
                        // Only when neither query returned a pair does this client get one
                        // no-changes line.
                        notepad.AddNoChangesLine();
                    }

                    // Prepare values to import into PAT ANALYZE format.
                    // Update names that in PAT ANALYZE are limited to 14 characters.
                    using ( var cmd = SQL.CreateCommand() )
                    {
                        // Update short name for those that have more than 14 characters.
                        ExecuteNonQuery( cmd, "Update " + attachedClient + ".TreeTemporary set ShortName = ShortNameNew Where ShortNameNew != '' " );

                        // Prepare Test data.
                        ExecuteNonQuery( cmd, "CREATE TABLE IF NOT EXISTS " + attachedClient +
                            ".TempTest (NewId INTEGER PRIMARY KEY AUTOINCREMENT, Date DATETIME, Evaluation Text, TreeId INTEGER, "+
                            "OldId INTEGER, NewTreeId INTEGER, InspectorId INTEGER, Sequence Text, Description Text, MeterId INTEGER) " );

                        // Earlier in this block ShortName took the replacement for renamed rows
                        // only. Test rows with an empty or NULL Date are not staged. OldId keeps
                        // the source test Id for later lookups and NewId numbers staged tests in
                        // insert order; the Test insert and the electrical test remap in the new
                        // file rely on Test getting the same Ids as NewId.
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO " + attachedClient + 
                            ".TempTest ( Date , Evaluation , TreeId , OldId , NewTreeId , InspectorId , Sequence , Description , MeterId ) " +
                            "SELECT Date , Evaluation , TreeId , Id, null, InspectorId , Sequence, Description , MeterId FROM Test Where Date != ''" );

                        // Links each staged test to its staged tree through TEMP_ID, which holds
                        // the source Tree Id: a test whose TreeId was source Id 42 gets the
                        // TreeTemporary Id of the row with TEMP_ID 42. Tests whose tree is not
                        // found keep NULL and are left out by the later Test insert.
                        ExecuteNonQuery( cmd, "Update TempTest " +
                            "Set NewTreeId =  ( Select Id From TreeTemporary Where TEMP_ID = TempTest.TreeId ) " );

                        // Prepare ElectricalTest.
                        ExecuteNonQuery( cmd , "CREATE TABLE IF NOT EXISTS " + attachedClient +
                            ".ElectricalTestTemp (NewId INTEGER PRIMARY KEY AUTOINCREMENT, Type Text, TestId Integer, Date DATETIME, "+
                            "Evaluation TEXT, OldElectricalTestId Integer, OldTestId Integer)" );
                        // TestId is left empty here and is filled once the tests exist in the new
                        // file; OldTestId and OldElectricalTestId keep the source ids for that
                        // remap and for the ElectricalResult remap. Type still holds the source
                        // text names that UpdateValue later turns into numbers.
                        ExecuteNonQuery( cmd, "INSERT OR REPLACE INTO " + attachedClient +
                            ".ElectricalTestTemp ( Type , TestId , OldTestId, OldElectricalTestId, Date , Evaluation ) " +
                            "SELECT Type , '' , TestId , Id , Date , Evaluation FROM ElectricalTest" );

                        //Prepare ElectricalResult
                        ExecuteNonQuery( cmd , "CREATE TABLE IF NOT EXISTS " + attachedClient +
                            ".ElectricalResult (Id INTEGER PRIMARY KEY AUTOINCREMENT, Key Text, Value Text, ElectricalTestId Integer, OldElectricalTestId Integer)" );
                        // The staging table shares its name with the source table: the unqualified
                        // FROM reads the source copy, the qualified target writes the attached
                        // one. ElectricalTestId stays empty until electrical tests get new ids,
                        // and the source link is kept in OldElectricalTestId.
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO " + attachedClient +
                            ".ElectricalResult ( Key , Value , ElectricalTestId, OldElectricalTestId  ) SELECT Key , Value , '' , ElectricalTestId FROM ElectricalResult" );

                        //Prepare Tree value
                        ExecuteNonQuery( cmd, "CREATE TABLE IF NOT EXISTS " + attachedClient +
                            ".TreeValue (Id INTEGER PRIMARY KEY AUTOINCREMENT, Key Text, Value Text, TreeId INTEGER, TEMP_TREE_ID INTEGER) " );
                        // Same naming pattern as ElectricalResult; TEMP_TREE_ID is filled later
                        // with the tree Id of the new file.
                        ExecuteNonQuery( cmd, "INSERT OR REPLACE INTO " + attachedClient +
                            ".TreeValue (Key ,Value ,TreeId, TEMP_TREE_ID ) SELECT Key, Value , TreeId , null FROM TreeValue " );

                        //Prepare Temptree
                        ExecuteNonQuery( cmd , "CREATE TABLE IF NOT EXISTS " + attachedClient +
                        ".TEMPTREE (TempId INTEGER PRIMARY KEY AUTOINCREMENT, ParentId Integer, Id Integer)" );
                        // TEMPTREE gives each source Tree row a sequential TempId from a scan of
                        // Tree like the one that filled TreeTemporary; the parent remap later
                        // relies on TempId and TreeTemporary.Id lining up row for row.
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO " + attachedClient +
                            ".TEMPTREE ( ParentId , Id) SELECT ParentId , Id FROM Tree " );

                        // Detach
                        ExecuteNonQuery(cmd, "DETACH DATABASE '" + attachedClient + "';" );
                    }

                    // The source connection is closed before the new file is opened, so SQL holds
                    // one connection at a time. Here the path is joined with a backslash while the
                    // attach used Path.Combine; both have to name the same file.
                    DisposeConnections();
                    // PAT import database are prepared
                    // Now connect to the new client file and run this script
                    SQL = EstablishConnectionWithClientFile( DataTypes.Constants.PathToPatAnalyzeClients + "\\" + DataTypes.Constants.ClientIdName );

                    // From here unqualified names refer to the new file, where the staging and
                    // final tables now sit side by side. The first update turns each staged
                    // ParentId, still a source Tree Id, into the TempId of the parent's TEMPTREE
                    // row: source rows 10 and 11 (parent 10) staged as 1 and 2 leave row 2 with
                    // ParentId 1. A parent that is not found becomes NULL.
                    using ( var cmd = SQL.CreateCommand() )
                    {
                        //Assign ID's and then import all data

                        // Update temptree id
                        ExecuteNonQuery( cmd , "Update TreeTemporary Set ParentId = ( Select TempId From TEMPTREE Where TreeTemporary.ParentId = Id);" );

                        // Transfer data.
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO "+ 
                            "Tree ( ParentId , Type , Name , ShortName , TreeIndex , State ) "+
                            "Select " +
                            "ParentId , Type , Name , ShortName , TreeIndex , State " +
                            "FROM TreeTemporary " );

                        //Prepare values
                        ExecuteNonQuery( cmd , "Update TreeValue Set TEMP_TREE_ID = ( Select Id From TreeTemporary Where TreeTemporary.TEMP_ID =  TreeId);" );
                        // Electrical tests without a date of their own take the date of their
                        // staged test, matched by source test id. The TreeValue update before it
                        // gave each value the staged Id of its tree, used below as TreeId in
                        // TreeDetails; like NewTreeId, this relies on the Tree insert above
                        // assigning Ids in TreeTemporary order.
                        ExecuteNonQuery( cmd, "Update ElectricalTestTemp Set Date = ( Select Date From TempTest Where ElectricalTestTemp.OldTestId = OldId )  Where Date is null" );

                        // Tree Details
                        //Address
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_CLIENT_TYPES.ADDRESS.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'Address' And Value != '' And length( Value ) <= 187 " );
                        //City
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_CLIENT_TYPES.CITY.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'City'  And Value != '' And length( Value ) <= 50 " );
                        //ZIP
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_CLIENT_TYPES.POSTAL_CODE.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'ZipCode'  And Value != '' And length( Value ) <= 10 " );
                        //Phone
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_CLIENT_TYPES.PHONE_NUMBER.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'PhoneNumber'  And Value != '' And length( Value ) <= 50 " );
                        //EMAIL
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_CLIENT_TYPES.EMAIL.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'EmailAddress'  And Value != '' And length( Value ) <= 50 " );
                        // Manufacturer
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.MANUFACTURER.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'Producer'  And Value != ''  And length( Value ) <= 50 " );
                        // Cycle
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.CYCLE.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'Cycle'  And Value != '' And length( Value ) <= 2 And ( Value Between 1 and 99 )" );
                        // Year of production
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'Year of production'  And Value != ''  And length( Value ) <= 4  And ( Value Between 1900 and 2100 )" );
                        // Serial No.
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'Serial No.'  And Value != ''  And length( Value ) <= 57 " );
                        // Class of protection
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.CLASS.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'Class of protection'  And Value != '' And length( Value ) <= 3  "+
                            "And ( Value Between 1 and 3  or Value = 'I' or Value = 'II' or Value = 'III' ) " );
                        // Nominal current
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.NOMINAL_I.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'Nominal current'  And Value != '' And length( Value ) <= 10 " );
                        // Nominal voltage
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.VOLTAGE.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'Nominal voltage'  And Value != '' And length( Value ) <= 10 " );
                        // Nominal power
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.POWER.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'Nominal power'  And Value != '' And length( Value ) <= 10 " );
                        // Description
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.DESCRIPTION.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'Description'  And Value != '' And length( Value ) <= 50 " );
                        // Description 1
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.DESCRIPTION1.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'Description 1'  And Value != '' And length( Value ) <= 50 " );
                        // Description 2
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.DESCRIPTION2.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'Description 2'  And Value != '' And length( Value ) <= 50 " );
                        // Description 3
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.DESCRIPTION3.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'Description 3'  And Value != '' And length( Value ) <= 50 " );
                        // Model
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.MODEL.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'Model'  And Value != '' And length( Value ) <= 100 " );
                        //SequenceId
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( Key , Value , TreeId ) " +
                            "Select " +
                            "'" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.SEQUENCE_ID.ToString() + "' , Value , TEMP_TREE_ID " +
                            "FROM TreeValue " +
                            "Where Key = 'SequenceId'  And Value != '' And length( Value ) <= 3 " );

                        // End of Tree details.

                        // Test
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO Test ( TreeId , MeterId , InspectorId , Evaluation , Sequence , Description , TestDate )" +
                            "SELECT NewTreeId , MeterId , InspectorId , Evaluation , Sequence, Description , Date FROM TempTest " +
                            "Where Date != ''  and NewTreeId != ''" );

                        // Expiration date
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( TreeId, Key, Value ) "+
                            "Select "+
                            " Tree.Id , '" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.EXPIRATION_DATE.ToString() + "'"+
                            ", date(Test.TestDate , '+' || TreeDetails.Value|| ' months')"+
                            "From Tree "+
                            "Inner Join Test "+
                            "On Tree.Id = Test.TreeId "+
                            "Inner Join TreeDetails "+
                            "On TreeDetails.TreeId = Tree.Id "+
                            "Where Key = '" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.CYCLE.ToString() + "' And Value != '' "+
                            "Order By Test.TestDate DESC " );

                        // Stores the same computed date again under the NextTestDate key. Like the
                        // expiration insert before it, it joins each tree to every one of its
                        // tests and to its CYCLE detail, which had to pass the 1 to 99 filter, and
                        // date() adds the cycle as months: a cycle of 6 gives the modifier +6
                        // months. One row is produced per test; the DESC order only sets the order
                        // of insertion.
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO TreeDetails ( TreeId, Key, Value ) " +
                            "Select " +
                            " Tree.Id , '" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString() + "'" +
                            ", date(Test.TestDate , '+' || TreeDetails.Value|| ' months')" +
                            "From Tree " +
                            "Inner Join Test " +
                            "On Tree.Id = Test.TreeId " +
                            "Inner Join TreeDetails " +
                            "On TreeDetails.TreeId = Tree.Id " +
                            "Where Key = '" + DataTypes.Enums.TREE_DETAILS_DEVICE_TYPES.CYCLE.ToString() + "' And Value != '' " +
                            "Order By Test.TestDate DESC " );
                        // Electrical test
                        ExecuteNonQuery( cmd , "Update ElectricalTestTemp Set TestId = ( Select NewId From TempTest Where ElectricalTestTemp.OldTestId =  OldId);" );

                        // Value
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.RISO ).ToString() , "RISO" );
                        // The update above set each electrical test's TestId to the NewId of its
                        // staged test. Each UpdateValue call rewrites one source type name to the
                        // number of a VALUE_TYPES member, stored as text. All of them must run
                        // before the Value insert and before the Import methods that filter on
                        // a.Type, because those compare against the numbers.
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.IDELTA ).ToString() , "IDELTA" );
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.RPE ).ToString() , "RPE" );
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.IEC ).ToString() , "IEC" );
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.ISUB ).ToString() , "ISUB" );
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.IT ).ToString() , "IT" );
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.POWER ).ToString() , "POWER" );
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.IPE ).ToString() , "IPE" );
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.VISUALINSPECTION ).ToString() , "VISUALINSPECTION" );
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.ICLAMP ).ToString() , "ICLAMP" );
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.IEC_COMPLETE ).ToString() , "IEC_COMPLETE" );
                        // From here the source names differ from the member names: RISO_LNPE maps
                        // to RISO_NPE, RISO_LNS to RISO_NS and RISO_PES to RISO_SPE.
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.RISO_NPE ).ToString() , "RISO_LNPE" );
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.RISO_NS ).ToString() , "RISO_LNS" );
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.RISO_SPE ).ToString() , "RISO_PES" );
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.UP ).ToString() , "UP" );
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.RCD ).ToString() , "RCD" );
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.UR ).ToString() , "UR" );
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.IL ).ToString() , "IL" );
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.HV ).ToString() , "HV" );
                        // The source name U0 maps to the UOUT member.
                        UpdateValue( cmd , ( (int)DataTypes.Enums.VALUE_TYPES.UOUT ).ToString() , "U0" );


                        // Creates one Value row per staged electrical test in NewId order;
                        // ValueDetails rows use NewId as ValueId, so this relies on Value Ids
                        // being assigned in that same order. A type that no UpdateValue call
                        // matched is copied with its source text.
                        ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO " +
                            "Value ( TestId , Type  )" +
                            "SELECT TestId , Type FROM ElectricalTestTemp " );

                        //ValueDetails
                        ExecuteNonQuery( cmd, "Update ElectricalResult Set ElectricalTestId = ( Select NewId From ElectricalTestTemp Where ElectricalResult.OldElectricalTestId =  OldElectricalTestId );" );

                        // Each ElectricalResult row now carries the NewId of its electrical test,
                        // set just above, and every Import method writes that id as ValueId. Most
                        // of them map one source key to one ValueDetails key through
                        // InsertIntoValueDetails, with no filter on test type.
                        ImportClamp( cmd );
                        ImportIDelta( cmd );
                        ImportRPE( cmd );
                        ImportIt( cmd );
                        ImportRCD( cmd );
                        ImportRiso( cmd );
                        ImportISUB( cmd );
                        ImportPower( cmd );
                        ImportIPE( cmd );
                        // ImportIEC's verdict updates scan every ValueDetails row present at this
                        // point, so values written by the imports above are converted too, while
                        // rows from the imports below are not.
                        ImportIEC( cmd );
                        ImportHV( cmd );
                        ImportVisualInspection( cmd );
                        ImportRisoWithUnom( cmd );
                        ImportPATTime( cmd );
                        ImportTime( cmd );
                        ImportRisoLNPE( cmd );
                        ImportRisoPES( cmd );
                        ImportRisoLNS( cmd );
                        ImportUR( cmd );
                        ImportIL( cmd );
                        ImportUP( cmd );
                        ImportIPESmallMeter( cmd );
                        ImportRPESmallMeter( cmd );
                        ImportRISOSmallMeter( cmd );
                        ImportISUBSmallMeter( cmd );
                        ImportIDeltaSmallMeter( cmd );
                        ImportITSmallMeter( cmd );
                        ImportRCDSmallMeter( cmd );
                        // ImportDate and ImportVerdict have to come last: they add a date and a
                        // verdict only for electrical tests that already own at least one
                        // ValueDetails row.
                        ImportDate( cmd );
                        ImportVerdict( cmd );


                        // Staging tables are dropped only on success; on failure the whole new
                        // file is deleted instead.
                        ExecuteNonQuery( cmd , "DROP TABLE TEMPTREE" );
                        ExecuteNonQuery( cmd , "Drop Table TreeValue" );
                        ExecuteNonQuery( cmd , "Drop Table TreeTemporary" );
                        ExecuteNonQuery( cmd , "Drop Table ElectricalTestTemp" );
                        ExecuteNonQuery( cmd , "Drop Table TempTest" );
                        ExecuteNonQuery( cmd , "Drop Table ElectricalResult" );


                        // Closes the new file's connection; the next pass opens a fresh one.
                        DisposeConnections();
                    }
                }
                catch( Exception ex )
                {
                    // The connection is closed before the delete is tried. Deleting the file and
                    // logging the failure have their own try, so an error there is logged on its
                    // own and the original error is still logged last.
                    DisposeConnections();
                    try
                    {
                        // The path is rebuilt from the current ClientIdName, which still names
                        // this pass's new file.
                        if( File.Exists( DataTypes.Constants.PathToPatAnalyzeClients + "\\" + DataTypes.Constants.ClientIdName ) )
                        {
                            File.Delete( DataTypes.Constants.PathToPatAnalyzeClients + "\\" + DataTypes.Constants.ClientIdName );
                        }

                        notepad.ImportFailed( DataTypes.Constants.ClientIdName );
                    }
                    catch( Exception exx ) { Helpers.Logger.LogError( exx ); }

                    Helpers.Logger.LogError( ex );
                }
                
            }
        }

        /// <summary>
        /// Relies on UpdateValue having set the numeric type and on
        /// ElectricalResult.ElectricalTestId already holding NewId; both hold when it is called
        /// from ExportTables.
        /// </summary>
        private void ImportVisualInspection( SQLiteCommand cmd )
        {
            // replace works on substrings, so FAIL becomes 0 wherever it appears, and FAILED would
            // become 0ED. Only results that belong to visual inspection tests are changed.
            ExecuteNonQuery( cmd , "Update ElectricalResult Set Value = replace( Value, 'FAIL', '0' )" +
                " Where Exists (Select NewId From ElectricalTestTemp Where ElectricalResult.ElectricalTestId = NewId And Type =   '" +
                ( (int)DataTypes.Enums.VALUE_TYPES.VISUALINSPECTION ).ToString() + "')" );
            ExecuteNonQuery( cmd , "Update ElectricalResult Set Value = replace( Value, 'PASS', '1' )" +
                " Where Exists (Select NewId From ElectricalTestTemp Where ElectricalResult.ElectricalTestId = NewId And Type =   '" +
                ( (int)DataTypes.Enums.VALUE_TYPES.VISUALINSPECTION ).ToString() + "')" );


            // Each result gives its own row under VISUAL_INSPECTION_COMPLETE, its value built as
            // Key, the control character U+0001, Value and U+0002: Key K with Value 1 gives K,
            // U+0001, 1, U+0002. Results are not merged per test, so a test with three results
            // yields three rows.
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                                   "SELECT Distinct NewId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.VISUAL_INSPECTION_COMPLETE.ToString() + "' ," +
                                   " Key || '\u0001' || Value || '\u0002'" +
                                   "FROM ElectricalResult b  " +
                                   "Inner Join ElectricalTestTemp a " +
                                   "On  a.NewId = b.ElectricalTestId " +
                                   "Where a.Type = '" + ( (int)DataTypes.Enums.VALUE_TYPES.VISUALINSPECTION ).ToString() + "'" );
        }
        /// <summary>
        /// Maps four source keys: HV_IHV to HV_UOUT, HV_IHV_Limit to HV_UOUT_LIMIT, HV_Un to
        /// HV_UOUT_NOMINAL and HV_UHV_Max to HV_IHV_MAX.
        /// </summary>
        private void ImportHV( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.HV_UOUT.ToString() , "HV_IHV" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.HV_UOUT_LIMIT.ToString() , "HV_IHV_Limit" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.HV_UOUT_NOMINAL.ToString() , "HV_Un" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.HV_IHV_MAX.ToString() , "HV_UHV_Max" );
        }
        /// <summary>
        /// The result is copied from every row keyed IPE. The limit needs a join because the key
        /// LIMIT appears under every small meter test type; a.Type is compared with the number
        /// UpdateValue wrote.
        /// </summary>
        private void ImportIPESmallMeter( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_IPE_RESULT.ToString() , "IPE" );
            // DISTINCT drops exact duplicate (NewId, key, value) rows that the join could produce.
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                                   "SELECT Distinct NewId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_IPE_LIMIT.ToString() + "' , Value " +
                                   "FROM ElectricalResult b  " +
                                   "Inner Join ElectricalTestTemp a " +
                                   "On  a.NewId = b.ElectricalTestId " +
                                   "Where a.Type = '" + ( (int)DataTypes.Enums.VALUE_TYPES.IPE ).ToString() + "' And b.Key = 'LIMIT'" );
        }
        /// <summary>
        /// Same pattern as the other small meter imports: the UP value from every row with that
        /// key, the limit only from LIMIT rows of UP tests.
        /// </summary>
        private void ImportUP( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd, DataTypes.Enums.VALUE_DETAILS_TYPES.UP_UP.ToString() , "UP" );
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                       "SELECT Distinct NewId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.UP_UP_LIMIT.ToString() + "' , Value " +
                       "FROM ElectricalResult b  " +
                       "Inner Join ElectricalTestTemp a " +
                       "On  a.NewId = b.ElectricalTestId " +
                       "Where a.Type = '" + ( (int)DataTypes.Enums.VALUE_TYPES.UP ).ToString() + "' And b.Key = 'LIMIT'" );
        }
        /// <summary>
        /// IL value from every IL row; the limit only from LIMIT rows of IL tests.
        /// </summary>
        private void ImportIL( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.IL_IL.ToString() , "IL" );
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                       "SELECT Distinct NewId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.IL_IL_LIMIT.ToString() + "' , Value " +
                       "FROM ElectricalResult b  " +
                       "Inner Join ElectricalTestTemp a " +
                       "On  a.NewId = b.ElectricalTestId " +
                       "Where a.Type = '" + ( (int)DataTypes.Enums.VALUE_TYPES.IL ).ToString() + "' And b.Key = 'LIMIT'" );
        }
        /// <summary>
        /// The UR source key goes into UR_UOUT; its limit comes from LIMIT rows of UR tests.
        /// </summary>
        private void ImportUR( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.UR_UOUT.ToString() , "UR" );
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                       "SELECT Distinct NewId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.UR_UOUT_LIMIT.ToString() + "' , Value " +
                       "FROM ElectricalResult b  " +
                       "Inner Join ElectricalTestTemp a " +
                       "On  a.NewId = b.ElectricalTestId " +
                       "Where a.Type = '" + ( (int)DataTypes.Enums.VALUE_TYPES.UR ).ToString() + "' And b.Key = 'LIMIT'" );
        }
        /// <summary>
        /// RISO_LNS results go into RISO_NS_RESULT; the limit join filters on the RISO_NS type.
        /// </summary>
        private void ImportRisoLNS( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RISO_NS_RESULT.ToString() , "RISO_LNS" );
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                       "SELECT Distinct NewId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.RISO_NS_LIMIT.ToString() + "' , Value " +
                       "FROM ElectricalResult b  " +
                       "Inner Join ElectricalTestTemp a " +
                       "On  a.NewId = b.ElectricalTestId " +
                       "Where a.Type = '" + ( (int)DataTypes.Enums.VALUE_TYPES.RISO_NS ).ToString() + "' And b.Key = 'LIMIT'" );
        }
        /// <summary>
        /// RISO_PES results go into RISO_PE_RESULT, and the limit join filters on the RISO_SPE
        /// type, the member that UpdateValue gave to RISO_PES tests.
        /// </summary>
        private void ImportRisoPES( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RISO_PE_RESULT.ToString() , "RISO_PES" );
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                       "SELECT Distinct NewId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.RISO_PE_LIMIT.ToString() + "' , Value " +
                       "FROM ElectricalResult b  " +
                       "Inner Join ElectricalTestTemp a " +
                       "On  a.NewId = b.ElectricalTestId " +
                       "Where a.Type = '" + ( (int)DataTypes.Enums.VALUE_TYPES.RISO_SPE ).ToString() + "' And b.Key = 'LIMIT'" );
        }
        /// <summary>
        /// RISO_LNPE results go into RISO_NPE_RESULT; the limit join filters on the RISO_NPE type.
        /// </summary>
        private void ImportRisoLNPE( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RISO_NPE_RESULT.ToString() , "RISO_LNPE" );
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                       "SELECT Distinct NewId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.RISO_NPE_LIMIT.ToString() + "' , Value " +
                       "FROM ElectricalResult b  " +
                       "Inner Join ElectricalTestTemp a " +
                       "On  a.NewId = b.ElectricalTestId " +
                       "Where a.Type = '" + ( (int)DataTypes.Enums.VALUE_TYPES.RISO_NPE ).ToString() + "' And b.Key = 'LIMIT'" );
        }
        /// <summary>
        /// Every row keyed Time, of any test type, becomes an OWN_TIME detail.
        /// </summary>
        private void ImportTime( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.OWN_TIME.ToString() , "Time" );
        }
        /// <summary>
        /// The RPE result from every RPE row; the limit only from LIMIT rows of RPE tests.
        /// </summary>
        private void ImportRPESmallMeter( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_RPE_RESULT.ToString() , "RPE" );
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                       "SELECT Distinct NewId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_RPE_LIMIT.ToString() + "' , Value " +
                       "FROM ElectricalResult b  " +
                       "Inner Join ElectricalTestTemp a " +
                       "On  a.NewId = b.ElectricalTestId " +
                       "Where a.Type = '" + ( (int)DataTypes.Enums.VALUE_TYPES.RPE ).ToString() + "' And b.Key = 'LIMIT'" );
        }
        /// <summary>
        /// Besides result and limit, the small meter insulation test also carries voltage and
        /// current, copied from the UISO and IISO keys of any test.
        /// </summary>
        private void ImportRISOSmallMeter( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_RISO_RESULT.ToString() , "RISO" );
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                       "SELECT Distinct NewId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_RISO_LIMIT.ToString() + "' , Value " +
                       "FROM ElectricalResult b  " +
                       "Inner Join ElectricalTestTemp a " +
                       "On  a.NewId = b.ElectricalTestId " +
                       "Where a.Type = '" + ( (int)DataTypes.Enums.VALUE_TYPES.RISO ).ToString() + "' And b.Key = 'LIMIT'" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_RISO_VOLTAGE.ToString() , "UISO" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_RISO_CURRENT.ToString() , "IISO" );
        }
        /// <summary>
        /// The ISUB result from every ISUB row; the limit only from LIMIT rows of ISUB tests.
        /// </summary>
        private void ImportISUBSmallMeter( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_ISUB_RESULT.ToString() , "ISUB" );
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                       "SELECT Distinct NewId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_ISUB_LIMIT.ToString() + "' , Value " +
                       "FROM ElectricalResult b  " +
                       "Inner Join ElectricalTestTemp a " +
                       "On  a.NewId = b.ElectricalTestId " +
                       "Where a.Type = '" + ( (int)DataTypes.Enums.VALUE_TYPES.ISUB ).ToString() + "' And b.Key = 'LIMIT'" );

        }
        /// <summary>
        /// The IDELTA result from every IDELTA row; the limit only from LIMIT rows of IDELTA tests.
        /// </summary>
        private void ImportIDeltaSmallMeter( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_IDELTA_RESULT.ToString() , "IDELTA" );
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                       "SELECT Distinct NewId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_IDELTA_LIMIT.ToString() + "' , Value " +
                       "FROM ElectricalResult b  " +
                       "Inner Join ElectricalTestTemp a " +
                       "On  a.NewId = b.ElectricalTestId " +
                       "Where a.Type = '" + ( (int)DataTypes.Enums.VALUE_TYPES.IDELTA ).ToString() + "' And b.Key = 'LIMIT'" );
        }
        /// <summary>
        /// Unlike the other small meter limits, this one reads rows keyed LIM, not LIMIT, from IT
        /// tests.
        /// </summary>
        private void ImportITSmallMeter( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_IT_RESULT.ToString() , "IT" );
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                       "SELECT Distinct NewId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_IT_LIMIT.ToString() + "' , Value " +
                       "FROM ElectricalResult b  " +
                       "Inner Join ElectricalTestTemp a " +
                       "On  a.NewId = b.ElectricalTestId " +
                       "Where a.Type = '" + ( (int)DataTypes.Enums.VALUE_TYPES.IT ).ToString() + "' And b.Key = 'LIM'" );
        }
        /// <summary>
        /// Sorts each TIMEn value, n from 1 to 4, into one of four keys by the test's PHASEn (0° or
        /// 180°) and x5n (1x or 5x) entries. A test with PHASE2 = 180° and x52 = 5x copies its
        /// TIME2 value to SMALLMETER_RCD_TIME_NEGATIVE. No test type filter is applied, and the
        /// degree sign is part of the compared text.
        /// </summary>
        private void ImportRCDSmallMeter( SQLiteCommand cmd )
        {
            // n runs from 1 to 4 inclusive, the suffixes of the PHASE, x5 and TIME keys.
            for( int i = 1; i <= 4; i += 1 )
            {
                // Each "ElectricalTestId IN (Select ...)" matches every electrical test that has
                // the matching PHASEn or x5n entry.
                ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                     "SELECT  ElectricalTestId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_RCD_IISO_POSITIVE.ToString() + "' , Value " +
                     "FROM ElectricalResult Where ElectricalTestId IN (Select ElectricalTestId From ElectricalResult Where Key = 'PHASE" + i.ToString() + 
                     "' And Value = '0°') And ElectricalTestId IN (Select ElectricalTestId From ElectricalResult Where Key = 'x5" + i.ToString() +
                     "' And Value = '1x') And Key = 'TIME" + i.ToString() + "'" );

                // 180° with 1x goes to the negative IISO key.
                ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                     "SELECT  ElectricalTestId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_RCD_IISO_NEGATIVE.ToString() + "' , Value " +
                     "FROM ElectricalResult Where ElectricalTestId IN (Select ElectricalTestId From ElectricalResult Where Key = 'PHASE" + i.ToString() +
                         "' And Value = '180°') And ElectricalTestId IN (Select ElectricalTestId From ElectricalResult Where Key = 'x5" + i.ToString() +
                         "' And Value = '1x') And Key = 'TIME" + i.ToString() + "'" );

                // With 5x the TIME value goes to the TIME keys, with 1x to the IISO keys; a
                // setting other than 1x or 5x, or a phase other than 0° or 180°, copies nothing.
                ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                     "SELECT  ElectricalTestId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_RCD_TIME_POSITIVE.ToString() + "' , Value " +
                     "FROM ElectricalResult Where ElectricalTestId IN (Select ElectricalTestId From ElectricalResult Where Key = 'PHASE" + i.ToString() +
                         "' And Value = '0°') And ElectricalTestId IN (Select ElectricalTestId From ElectricalResult Where Key = 'x5" + i.ToString() +
                         "' And Value = '5x') And Key = 'TIME" + i.ToString() + "'" );

                // 180° with 5x goes to the negative TIME key.
                ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                     "SELECT  ElectricalTestId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.SMALLMETER_RCD_TIME_NEGATIVE.ToString() + "' , Value " +
                     "FROM ElectricalResult Where ElectricalTestId IN (Select ElectricalTestId From ElectricalResult Where Key = 'PHASE" + i.ToString() +
                         "' And Value = '180°') And ElectricalTestId IN (Select ElectricalTestId From ElectricalResult Where Key = 'x5" + i.ToString() +
                         "' And Value = '5x') And Key = 'TIME" + i.ToString() + "'" );
            }

        }
        /// <summary>
        /// Rows keyed Clamp, from any test, become ICLAMP details.
        /// </summary>
        private void ImportClamp( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.ICLAMP.ToString() , "Clamp" );
        }
        /// <summary>
        /// Value and limit of the residual current test are copied key for key.
        /// </summary>
        private void ImportIDelta( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.IDELTA_IDELTA.ToString() , "Idelta_Idelta" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.IDELTA_IDELTA_LIMIT.ToString() , "Idelta_Idelta_Limit" );
        }
        /// <summary>
        /// Four keys of the protective earth test are copied; the test method key is read under the
        /// source spelling RPE_TestMetod.
        /// </summary>
        private void ImportRPE( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RPE_RPE.ToString() , "RPE_RPE" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RPE_RPE_LIMIT.ToString() , "RPE_RPE_Limit"  );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RPE_IN.ToString() , "RPE_In"  );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RPE_TEST_METHOD.ToString() , "RPE_TestMetod" );
        }
        /// <summary>
        /// Value and limit of the It test are copied key for key.
        /// </summary>
        private void ImportIt( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.IT_IT.ToString() , "It_It"  );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.IT_IT_LIMIT.ToString() , "It_It_Limit" );
        }
        /// <summary>
        /// Twelve source keys are copied: positive and negative current, positive and negative
        /// times at 0.5x, 1x, 2x and 5x, the method (source spelling RCD_Metod) and the rated
        /// current.
        /// </summary>
        private void ImportRCD( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RCD_IISO_NEGATIVE.ToString() , "RCD_IaSinNegative"  );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RCD_IISO_POSITIVE.ToString() , "RCD_IaSinPositive" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RCD_TIME_POSITIVE_05X.ToString() , "RCD_taSinPositive05x" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RCD_TIME_NEGATIVE_05X.ToString() , "RCD_taSinNegative05x" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RCD_TIME_POSITIVE_1X.ToString() , "RCD_taSinPositive1x" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RCD_TIME_NEGATIVE_1X.ToString() , "RCD_taSinNegative1x" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RCD_TIME_POSITIVE_2X.ToString() , "RCD_taSinPositive2x" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RCD_TIME_NEGATIVE_2X.ToString() , "RCD_taSinNegative2x" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RCD_TIME_POSITIVE_5X.ToString() , "RCD_taSinPositive5x" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RCD_TIME_NEGATIVE_5X.ToString() , "RCD_taSinNegative5x" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RCD_METHOD_A.ToString() , "RCD_Metod" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RCD_IDN.ToString() , "RCD_Idn" );
        }
        /// <summary>
        /// Five insulation keys: result, limit, nominal voltage, test voltage and test current.
        /// </summary>
        private void ImportRiso( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RISO_RISO.ToString() , "RISO_RISO" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RISO_RISO_LIMIT.ToString() , "RISO_RISO_Limit"   );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RISO_UNOM.ToString() , "RISO_Un"  );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RISO_UISO.ToString() , "RISO_UISO"  );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.RISO_IISO.ToString() , "RISO_IISO" );
        }
        /// <summary>
        /// Value and limit of the substitute leakage test are copied key for key.
        /// </summary>
        private void ImportISUB( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.ISUB_ISUB.ToString() , "ISUB_ISUB" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.ISUB_ISUB_LIMIT.ToString() , "ISUB_ISUB_Limit" );
        }
        private void ImportPower( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.POWER_ACTIVE.ToString() , "P"  );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.POWER_APPARENT.ToString() , "S" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.POWER_CURRENT.ToString() , "I"  );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.POWER_VOLTAGE.ToString() , "U"  );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.POWER_POWER_FACTOR.ToString() , "PF"  );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.POWER_ENERGY.ToString() , "E"  );
        }
        /// <summary>
        /// Limit and result of the protective conductor current test.
        /// </summary>
        private void ImportIPE( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.IPE_LIMIT.ToString() , "IPE_IPE_Limit" );
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.IPE_RESULT.ToString() , "IPE_IPE" );
        }
        /// <summary>
        /// Values of both source keys TESTLN and IEC land under IEC_TEST_METHOD, with no test type
        /// filter.
        /// </summary>
        private void ImportIEC( SQLiteCommand cmd )
        {
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                        "SELECT ElectricalTestId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.IEC_TEST_METHOD.ToString() + 
                        "' , Value " +
                        "FROM ElectricalResult Where Key = 'TESTLN'" );
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                        "SELECT ElectricalTestId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.IEC_TEST_METHOD.ToString() +
                        "' , Value " +
                        "FROM ElectricalResult Where Key = 'IEC'" );

            // These updates match whole values across the full ValueDetails table, not only IEC
            // rows, replacing verdict text with VALUE_CONNECTION_VERDICT numbers; both L_N_OK and
            // OK become the L_N_OK number.
            ExecuteNonQuery( cmd, "Update ValueDetails Set Value = '" + ( (int)DataTypes.Enums.VALUE_CONNECTION_VERDICT.L_N_OK ).ToString() + "' Where Value = 'L_N_OK'" );
            ExecuteNonQuery( cmd , "Update ValueDetails Set Value = '" + ( (int)DataTypes.Enums.VALUE_CONNECTION_VERDICT.L_N_OK ).ToString() + "' Where Value = 'OK'" );

            ExecuteNonQuery( cmd , "Update ValueDetails Set Value = '" + ( (int)DataTypes.Enums.VALUE_CONNECTION_VERDICT.L_N_SHORT ).ToString() + "' Where Value = 'L_N_SHORT'" );
            ExecuteNonQuery( cmd , "Update ValueDetails Set Value = '" + ( (int)DataTypes.Enums.VALUE_CONNECTION_VERDICT.L_N_SWAP ).ToString() + "' Where Value = 'L_N_SWAP'" );
            ExecuteNonQuery( cmd , "Update ValueDetails Set Value = '" + ( (int)DataTypes.Enums.VALUE_CONNECTION_VERDICT.L_OPEN ).ToString() + "' Where Value = 'L_OPEN'" );
            // The source text N_OPEN is given the PE_OPEN number.
            ExecuteNonQuery( cmd , "Update ValueDetails Set Value = '" + ( (int)DataTypes.Enums.VALUE_CONNECTION_VERDICT.PE_OPEN ).ToString() + "' Where Value = 'N_OPEN'" );
        }
        /// <summary>
        /// Rows keyed UNOM, from any test, become OWN_UNOM details.
        /// </summary>
        private void ImportRisoWithUnom( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.OWN_UNOM.ToString() , "UNOM" );
        }
        /// <summary>
        /// Rows keyed PATTIME, from any test, become OWN_PATTIME details.
        /// </summary>
        private void ImportPATTime( SQLiteCommand cmd )
        {
            InsertIntoValueDetails( cmd , DataTypes.Enums.VALUE_DETAILS_TYPES.OWN_PATTIME.ToString() , "PATTIME" );
        }
        /// <summary>
        /// Adds NUMBER_DATE from the staged electrical test date for every test that already has
        /// ValueDetails; the inner join yields one row per detail, which DISTINCT collapses to one
        /// per test. Tests with an empty or NULL Date get none.
        /// </summary>
        private void ImportDate( SQLiteCommand cmd )
        {
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                       "SELECT Distinct NewId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.NUMBER_DATE.ToString() + "' , Date  " +
                       " FROM " +
                       "ElectricalTestTemp b " +
                       "Inner Join ValueDetails a " +
                       " On  b.NewId = a.ValueId " +
                       "Where Date != '' " );
        }
        /// <summary>
        /// Same join as ImportDate with Evaluation as value and no filter, so a NULL evaluation is
        /// copied as NULL; the date rows added just before join too, but DISTINCT still leaves one
        /// verdict per test.
        /// </summary>
        private void ImportVerdict( SQLiteCommand cmd )
        {
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  )" +
                       "SELECT Distinct NewId , '" + DataTypes.Enums.VALUE_DETAILS_TYPES.NUMBER_VERDICT.ToString() + "' , Evaluation " +
                       " FROM " +
                       "ElectricalTestTemp b " +
                       "Inner Join ValueDetails a " +
                       " On  b.NewId = a.ValueId" );
        }
        /// <summary>
        /// Renames one type in ElectricalTestTemp; other rows are untouched and a name without rows
        /// changes nothing. Both keys are pasted into the SQL text, so they must contain no single
        /// quote.
        /// </summary>
        private void UpdateValue( SQLiteCommand cmd , string newKey , string oldKey )
        {
            ExecuteNonQuery( cmd, "Update ElectricalTestTemp Set Type = '" + newKey + "' Where Type = '" + oldKey + "'" );
        }

        /// <summary>
        /// Copies every ElectricalResult row with the given source key, whatever its test type,
        /// into ValueDetails under newKey, using the row's ElectricalTestId, which by then holds
        /// NewId, as ValueId. A key absent from the file inserts nothing.
        /// </summary>
        private void InsertIntoValueDetails( SQLiteCommand cmd, string newKey , string oldKey)
        {
            ExecuteNonQuery( cmd , "INSERT OR REPLACE INTO ValueDetails ( ValueId , Key , Value  ) SELECT ElectricalTestId , '" + newKey + "' , Value " +
                " FROM ElectricalResult Where Key = '" + oldKey + "'" );
        }
        /// <summary>
        /// Create new client id name and new connection.
        /// </summary>
        private void CreateNewClient()
        {
            // GetClientName also blanks the global ClientIdName before reading, so the name is
            // rebuilt from scratch below.
            var currentClientFileName = GetClientName( SQL );
 
           // Logged before the file name is built, so the log shows the name as read from the
           // source.
           notepad.AddClientLine( currentClientFileName );

            // Joins the client name passed through RemoveSpecialCharacters, an underscore, the
            // current time passed through RemoveSpecialCharactersInDate and ClientFileExtension;
            // if the first call returns Shop1, the name starts with Shop1_. With no client row it
            // starts with the underscore. ExportTables builds the attach and delete paths from
            // this value.
            DataTypes.Constants.ClientIdName = String.Format( "{0}_{1}{2}" ,
                Helpers.ExtensionMethod.StringReplaceHelper.RemoveSpecialCharacters( currentClientFileName ) ,
                Helpers.ExtensionMethod.StringReplaceHelper.RemoveSpecialCharactersInDate( DateTime.Now.ToString() ) ,
                DataTypes.Constants.ClientFileExtension );
          

            // A DatabaseConnection is built and disposed at once with no reference kept, so its
            // constructor and Dispose are its only effects; both run after ClientIdName holds the
            // new name.
            using (var dbController = new DatabaseConnection()) { }
        }

        /// <summary>
        /// Get client file name.
        /// </summary>
        /// <param name="_sqliteConnection">Connection</param>
        /// <returns>String. Client name</returns>
        private string GetClientName(SQLiteConnection _sqliteConnection)
        {
            // Runs on the source connection before any staging, so Type 1 here is the source
            // numbering, not the remapped one.
            using (SQLiteCommand cmd = _sqliteConnection.CreateCommand())
            {
                // As a side effect the global name is empty from here until CreateNewClient
                // assigns the new one.
                DataTypes.Constants.ClientIdName = "";
                cmd.CommandText = "SELECT DISTINCT ShortName FROM Tree WHERE Type = '1'";
                cmd.CommandType = CommandType.Text;

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    // The loop returns on the first row, so one ShortName is used; DISTINCT
                    // without ORDER BY leaves open which row comes first when there are several.
                    while (reader.Read())
                        return Convert.ToString(reader["ShortName"]);
                }
            }

            // Reached only when the source Tree has no Type 1 row.
            return string.Empty;
        }

        /// <summary>
        /// Get all differences for client name.
        /// </summary>
        /// <param name="_sqliteConnection">Connection</param>
        /// <param name="type">Tree Type</param>
        /// <returns> Tuple list</returns> 
        private List<Tuple<string , string>> GetNewId( SQLiteConnection _sqliteConnection , DataTypes.Enums.TREE_TYPES type )
        {
            List<Tuple<string , string>> List = new List<Tuple<string , string>>();
            using ( SQLiteCommand cmd = _sqliteConnection.CreateCommand() )
            {                
                // The enum is cast to its integer and compared with the staged Type column, which
                // already holds remapped numbers, so the TREE_TYPES value must follow the new
                // numbering.
                cmd.CommandText = "SELECT DISTINCT ShortName, ShortNameNew FROM attachedClient.TreeTemporary"+
                    " WHERE Type = '" + ( int) type + "' And ShortNameNew != ''";
                cmd.CommandType = CommandType.Text;

                using ( SQLiteDataReader reader = cmd.ExecuteReader() )
                {
                    while ( reader.Read() )
                        List.Add( new Tuple<string , string>( reader["ShortName"].ToString() , reader["ShortNameNew"].ToString() ) ); 
                }
            }

            // Returns an empty list, never null, when nothing was renamed; ExportTables relies on
            // Any() over it to choose the no-changes line.
            return List;

            
        }

        /// <summary>
        /// Dispose all modified connections.
        /// </summary>
        private void DisposeConnections()
        {
            // Close and release old.
            SQL.Close();
            // SQL keeps its reference to the disposed connection; ExportTables sets it to null or
            // a new connection before the next use.
            SQL.Dispose();

        }

        /// <summary>
        /// Set file client back to original.
        /// </summary>
        private void SetClientIdNameBack()
        {
            // This restores the value saved in Init.
            DataTypes.Constants.ClientIdName = _clientIdName;
        }

        
        #endregion
    }
}
