/*
 * Moves PatPlus settings data into the application's Configuration.db: contact persons and
 * inspectors go into Person, and PAT meters go into Meter. All the work runs inside the
 * constructor, which opens the connection, runs the three exports in a fixed order and closes the
 * connection. Each export attaches the temp copy of the settings database, inserts rows with their
 * PatPlus Id kept in a TEMP_ID column, rewrites the matching foreign keys in every client file to
 * the new Ids, and then rebuilds the table without TEMP_ID. Errors are logged per export and do
 * not stop the next export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Data.SQLite;
using System.IO;
using System.Data.OleDb;
using Database;
using DataTypes;

namespace MVVM.DataProviders.TelbetorReader.ExportFromPatPlus
{
    public class ExportConfiguration : DatabaseController
    {
        /// <summary>
        ///  Klasa odpowiedzialna za ekspport PatPlus ustawień oraz klientów.
        /// </summary>
        private IEnumerable<string> _clientFilePaths;

        /// <summary>
        /// Zmienne wykorzystywane do nawiazania połaczenia.
        /// </summary>
        private SQLiteConnection SQL;
        /// <summary>
        /// Path of the settings copy in the temp PatPlus folder; ChangeLoginsAndPassowrds rewrites
        /// this copy, and the exports then read from it.
        /// </summary>
        private string _pathToPatPlusSettings;
        /// <summary>
        /// Constructing the object performs the whole export, and the connection is disposed at the
        /// end, so the instance has no further use.
        /// </summary>
        public ExportConfiguration(IEnumerable<string> _clientFilePaths)
        {
            Init(_clientFilePaths);
            ExportTables();
            DisposeConnection();
        }
        private void Init(IEnumerable<string> _clientFilePath)
        {
            this._clientFilePaths = _clientFilePath;
            // Opens Configuration.db under PathToPatAnalyze. All exports share this one
            // connection, and ATTACH on it makes the other database files reachable by alias.
            SQL = EstablishConnectionWithClientFile(Constants.PathToPatAnalyze + "\\Configuration.db");
            _pathToPatPlusSettings = Path.Combine(Constants.PathToTempPatPlusFiles, Constants.PatPlusSettings);
        }
        /// <summary>
        /// Metoda odpowiedzialna za eksporty tabel.
        /// </summary>
        private void ExportTables()
        {
            // Order matters: each export adds TEMP_ID to its table and removes it by rebuilding
            // the table. ExportInspectorsAndProgramUsers can add TEMP_ID to Person only after
            // ExportContactPersons has rebuilt Person; if that rebuild did not run, the second
            // ALTER TABLE fails, and the inspector export is logged and skipped.
            ExportContactPersons();
            ExportInspectorsAndProgramUsers();
            ExportMeters();
        }
        /// <summary>
        /// Metoda która prznosi dane z PatPlusa
        /// Tabela docelowa: Contact Person
        /// Tabela pochodna:PatPlusSetting
        /// </summary>
        private void ExportContactPersons()
        {
            string attachedSettings = "attachedSettings";
            string attachedClient = "attachedClient";
            using (SQLiteCommand cmd = SQL.CreateCommand())
            {

                ExecuteNonQuery(cmd, "ATTACH  '" + EscapeSqlText(_pathToPatPlusSettings) + "' AS " + attachedSettings + ";");//Przypisujemy
                try
                {
                    // TEMP_ID keeps each PatPlus Id next to the new autoincrement Id so client
                    // references can be translated. For example, contact 7 inserted as Person 15
                    // gets TEMP_ID 7, and a Tree row with ContactPersonId 7 becomes 15.
                    ExecuteNonQuery(cmd, "ALTER TABLE Person ADD TEMP_ID INTEGER");
                    // Contacts become Person rows of Type 4 with Status 0 and an empty login and
                    // password; Telephone goes into PhoneNumber.
                    ExecuteNonQuery(cmd, "INSERT OR REPLACE INTO Person (Name ,PhoneNumber ,Status ,Email ,Type ,Login, Password, TEMP_ID) SELECT Name, Telephone ,0 , Email, 4, '' ,'' , Id FROM " + attachedSettings + ".ContactPersons");

                    // Count and ElementAt re-enumerate _clientFilePaths on each pass, so the
                    // sequence must yield the same files every time. Each client file is attached
                    // under the same alias, then updated and detached before the next one, because
                    // an alias can be attached only once at a time.
                    for (int i = 0; i < _clientFilePaths.Count(); i++)
                    {
                        ExecuteNonQuery(cmd, "ATTACH  '" + EscapeSqlText(_clientFilePaths.ElementAt(i)) + "' AS " + attachedClient);
                        // The correlated subquery returns NULL where no Person has a matching
                        // TEMP_ID, so an unmatched ContactPersonId becomes NULL rather than
                        // keeping the old PatPlus Id.
                        ExecuteNonQuery(cmd, "Update " + attachedClient + ".Tree set ContactPersonId  = (Select Id From Person where " + attachedClient + ".Tree.ContactPersonId = TEMP_ID)");
                        ExecuteNonQuery(cmd, "DETACH DATABASE '" + attachedClient + "';");
                    }

                    // Copying Person into a fresh table with only the listed columns and renaming
                    // it back is what removes TEMP_ID. Ids are copied explicitly, so the remapped
                    // references stay valid.
                    ExecuteNonQuery(cmd, "CREATE TABLE IF NOT EXISTS TEMP_Person (Id INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, PhoneNumber TEXT, Status INTEGER, Email TEXT, Type INTEGER, Login TEXT, Password TEXT)");
                    ExecuteNonQuery(cmd, "INSERT OR REPLACE INTO TEMP_Person (Id, Name ,PhoneNumber ,Status ,Email ,Type ,Login , Password) SELECT Id, Name ,PhoneNumber ,Status ,Email ,Type ,Login , Password FROM Person");
                    ExecuteNonQuery(cmd, "DROP TABLE Person");
                    ExecuteNonQuery(cmd, "ALTER TABLE TEMP_Person RENAME TO Person" );
                    
                }
                catch(Exception e)
                { Helpers.Logger.LogError(e); }
                finally
                {
                    //Odłączamy połaczenia
                    ExecuteNonQuery(cmd, "DETACH DATABASE '" + attachedSettings + "';");
                }
            }
        }
        /// <summary>
        /// Metoda odpowiedzialna za eksport ISPEKTORÓW oraz UŻYTKOWNIKÓW PROGRAMU z PATPLUS
        /// Tabela docelowa: Person
        /// Tabela pochodna: PatPlusSetting
        /// </summary>
        private void ExportInspectorsAndProgramUsers()
        {
                // Logins are decoded and passwords hashed in the temp settings copy first, so the
                // inserts below and their 'admin' filter see decoded logins for inspector types 1
                // and 2.
                ChangeLoginsAndPassowrds();
                string attachedSettings = "attachedSettings";
            string attachedClient = "attachedClient";
                using (SQLiteCommand cmd = SQL.CreateCommand())
            {
                ExecuteNonQuery(cmd, "ATTACH  '" + EscapeSqlText(_pathToPatPlusSettings) + "' AS " + attachedSettings + ";");//Przypisujemy
                try
                {
                    ExecuteNonQuery(cmd, "ALTER TABLE Person ADD TEMP_ID INTEGER");
                    // PatPlus inspector Types '0', '1' and '2' map to Person Types 3, 1 and 2.
                    // PhoneNumber and Status are set to 0, and rows whose Login is 'admin' are
                    // skipped.
                    ExecuteNonQuery(cmd, "INSERT OR REPLACE INTO Person (Name ,PhoneNumber ,Status ,Email ,Type ,Login, Password, TEMP_ID) SELECT Name, 0 ,0 , Email, 3, login ,Password , Id FROM " + attachedSettings + ".Inspectors Where Type = '0' And Login != 'admin'");
                    ExecuteNonQuery(cmd, "INSERT OR REPLACE INTO Person (Name ,PhoneNumber ,Status ,Email ,Type ,Login , Password, TEMP_ID) SELECT Name, 0 ,0 , Email, 1, login ,Password , Id FROM " + attachedSettings + ".Inspectors Where Type = '1' And  Login != 'admin'  ");
                    ExecuteNonQuery(cmd, "INSERT OR REPLACE INTO Person (Name ,PhoneNumber ,Status ,Email ,Type ,Login , Password, TEMP_ID) SELECT Name, 0  ,0 , Email, 2, login , Password, Id FROM " + attachedSettings + ".Inspectors Where Type = '2' And Login != 'admin'");

                    for (int i = 0; i < _clientFilePaths.Count(); i++)
                    {
                        ExecuteNonQuery(cmd, "ATTACH  '" + EscapeSqlText(_clientFilePaths.ElementAt(i)) + "' AS " + attachedClient);
                        // This applies the same remapping to Test.InspectorId. The contact rows
                        // have a NULL TEMP_ID after the earlier rebuild, so only inspectors
                        // inserted here can match.
                        ExecuteNonQuery(cmd, "Update " + attachedClient + ".Test set InspectorId  = (Select Id From Person where " + attachedClient + ".Test.InspectorId = TEMP_ID)");
                        ExecuteNonQuery(cmd, "DETACH DATABASE '" + attachedClient + "';");
                    }

                    ExecuteNonQuery(cmd, "CREATE TABLE IF NOT EXISTS TEMP_Person (Id INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, PhoneNumber TEXT, Status INTEGER, Email TEXT, Type INTEGER, Login TEXT, Password TEXT)");
                    ExecuteNonQuery(cmd, "INSERT OR REPLACE INTO TEMP_Person (Id, Name ,PhoneNumber ,Status ,Email ,Type ,Login , Password) SELECT Id, Name ,PhoneNumber ,Status ,Email ,Type ,Login , Password FROM Person");
                    ExecuteNonQuery(cmd, "DROP TABLE Person");
                    ExecuteNonQuery(cmd, "ALTER TABLE TEMP_Person RENAME TO Person");
                    
                }
                catch (Exception e) 
                { Helpers.Logger.LogError(e); }
                    // Runs after the try/catch, so the settings alias is detached whether or not
                    // the export failed.
                    cmd.CommandText = "DETACH DATABASE '" + attachedSettings + "';";
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Metoda odpowiedzialna za decryptowanie haseł oraz loginów, a później ich zmianę w bazie.
        /// </summary>
        private void ChangeLoginsAndPassowrds()
        {
            // Opens a separate connection straight to the temp settings copy, because this step
            // changes Inspectors there and not in Configuration.db.
            SQLiteConnection SQL2 = EstablishConnectionWithClientFile(_pathToPatPlusSettings);
            try
            {
                List<string> Queries = new List<string>();
                using (SQLiteCommand cmd = SQL2.CreateCommand())
                {
                    StringBuilder _sb = new StringBuilder();
                    StringBuilder _inspID = new StringBuilder();
                    // Only types 1 and 2 are rewritten; type 0 logins and passwords are copied
                    // later exactly as stored.
                    cmd.CommandText = "Select * from Inspectors where Type=1 or Type=2";
                    cmd.CommandType = System.Data.CommandType.Text;
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            _inspID.Append(reader["Id"].ToString());
                            _sb.Append(reader["Login"].ToString());
                            //Odszyfrowanie Loginu i wrzucenie do bazy.
                            Queries.Add("Update Inspectors Set Login = '" + EscapeSqlText(Helpers.PatPlusCoding.Decode(_sb.ToString())) + "' Where Id= '" + EscapeSqlText(_inspID.ToString()) + "'");
                            _sb.Clear();

                            using (MD5 md5Hash = MD5.Create())
                            {
                                // The stored password is decoded and then passed, together with an
                                // MD5 instance, to HashUtil.GetMd5Hash; the resulting text is what
                                // the Person row will hold.
                                _sb.Append(Helpers.HashUtil.GetMd5Hash(md5Hash, Helpers.PatPlusCoding.Decode(reader["Password"].ToString())));
                            }
                            Queries.Add("Update Inspectors Set Password = '" + _sb.ToString() + "' Where Id= '" + EscapeSqlText(_inspID.ToString()) + "'");
                            _sb.Clear();
                            _inspID.Clear();
                        }
                    }
                    // The updates are collected first and run after the reader has been disposed,
                    // reusing the same command object.
                    if (Queries.Any())
                    {
                        for (int i = 0; i < Queries.Count; i++)
                        {
                            ExecuteNonQuery(cmd, Queries[i]);
                        }
                    }
                }
            }
            catch (Exception e) 
            { Helpers.Logger.LogError(e); }
            // Closed after the catch, so the second connection is released even when a read or an
            // update fails.
            SQL2.Close();
            SQL2.Dispose();
        }
        /// <summary>
        /// Metoda odpowiedzialna za eksportowanie przyrządów pomiarowych
        /// Tabela docelowa: Meter
        /// Tabela pochodna: pomiarowa
        /// </summary>
        public void ExportMeters()
        {
            string attachedSettings = "attachedSettings";
            string attachedClient = "attachedClient";
            using (SQLiteCommand cmd = SQL.CreateCommand())
            {
                ExecuteNonQuery(cmd, "ATTACH  '" + EscapeSqlText(_pathToPatPlusSettings) + "' AS " + attachedSettings + ";");//Przypisujemy
                try
                {
                    ExecuteNonQuery(cmd, "ALTER TABLE Meter ADD TEMP_ID INTEGER");
                    // Only meters of Type 'PAT' are copied, each as a Meter of Type 0 with Status
                    // 0, keeping SerialNo, Name, Cycle and TestDate.
                    ExecuteNonQuery(cmd, "INSERT OR REPLACE INTO Meter (SerialNo,Type ,Status , Name, Cycle, TestDate, TEMP_ID) SELECT SerialNo ,0 ,0 , Name, Cycle, TestDate, Id FROM " + attachedSettings + ".Meters Where Type = 'PAT'");

                    for (int i = 0; i < _clientFilePaths.Count(); i++)
                    {
                        ExecuteNonQuery(cmd, "ATTACH  '" + EscapeSqlText(_clientFilePaths.ElementAt(i)) + "' AS " + attachedClient);
                        // Rewrites Test.MeterId in each client file from the PatPlus meter Id to
                        // the new Meter Id, or to NULL when no meter matches.
                        ExecuteNonQuery(cmd, "Update " + attachedClient + ".Test set MeterId  = (Select Id From Meter where " + attachedClient + ".Test.MeterId = TEMP_ID)");
                        ExecuteNonQuery(cmd, "DETACH DATABASE '" + attachedClient + "';");
                    }

                    // Rebuilding Meter drops TEMP_ID. The new table's Id column is autoincrement,
                    // and existing Ids are copied as they were.
                    ExecuteNonQuery(cmd, "CREATE TABLE IF NOT EXISTS TEMP_Meter (Id INTEGER PRIMARY KEY AUTOINCREMENT, SerialNo TEXT, Type INTEGER, Status INTEGER, Name TEXT, Cycle INTEGER, TestDate DATETIME)");
                    ExecuteNonQuery(cmd, "INSERT OR REPLACE INTO TEMP_Meter (Id, SerialNo,Type ,Status , Name, Cycle, TestDate) SELECT Id, SerialNo ,Type ,Status , Name, Cycle, TestDate FROM Meter");
                    ExecuteNonQuery(cmd, "DROP TABLE Meter");
                    ExecuteNonQuery(cmd, "ALTER TABLE TEMP_Meter RENAME TO Meter ");
                }
                catch (Exception e)
                {Helpers.Logger.LogError(e); }
                    //Odłączamy połaczenia
                    cmd.CommandText = "DETACH DATABASE '" + attachedSettings + "';";
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.ExecuteNonQuery();
                
            }
        }
        private void DisposeConnection()
        {
            SQL.Close();
            SQL.Dispose();
        }
        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal; for example, a'b
        /// becomes a''b. A null value stays null and concatenates as an empty string.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
