/*
 * Builds the client database schema with raw SQL. The constructor opens a SQLite connection to the
 * client file, runs one CREATE TABLE IF NOT EXISTS statement per table and closes the connection,
 * so creating the object is the whole operation. Seven tables are made: Config stands alone, and
 * Tree, TreeDetails, Test, TestExtensions, Value and ValueDetails are linked by foreign keys with
 * ON DELETE CASCADE. Every statement is conditional, so running it against a file that already has
 * the tables changes nothing.
 */
using DataTypes;
using System.Data.SQLite;

namespace Database.Builder
{
    public class TableClientBuilder
    {
        public TableClientBuilder()
        {
            using (SQLiteConnection connect = new SQLiteConnection(@"Data Source=" + Constants.PathToPatAnalyzeClients + @"\\" + Constants.ClientIdName + ";Version=3;PRAGMA count_changes=OFF;PRAGMA synchronous=OFF;PRAGMA temp_store=MEMORY;PRAGMA encoding = \"UTF-8\";PRAGMA locking_mode = EXCLUSIVE;", true))
            {
                connect.Open();
                // Each table has its own BEGIN/COMMIT pair. If a later statement fails, the tables
                // committed before it stay in place.
                using (SQLiteCommand command = new SQLiteCommand("BEGIN; CREATE TABLE IF NOT EXISTS 'Config' (Id INTEGER PRIMARY KEY AUTOINCREMENT, TypeOfSettings TEXT, ValueOfSettings TEXT); COMMIT;", connect))
                    command.ExecuteNonQuery();
                // ParentId points back into Tree, so deleting a node deletes its whole subtree.
                // Cascades fire only on connections that turn foreign keys on, as
                // ClientDataContext does.
                using (SQLiteCommand command = new SQLiteCommand("BEGIN; CREATE TABLE IF NOT EXISTS 'Tree' (Id INTEGER PRIMARY KEY AUTOINCREMENT, ParentId INTEGER, Type INTEGER, Name TEXT, ShortName TEXT, TreeIndex INTEGER NULL, State INTEGER, CONSTRAINT 'FK_Tree_Tree_ParentId' FOREIGN KEY(ParentId) REFERENCES Tree(Id) ON DELETE CASCADE); COMMIT;", connect))
                    command.ExecuteNonQuery();
                using (SQLiteCommand command = new SQLiteCommand("BEGIN; CREATE TABLE IF NOT EXISTS 'TreeDetails' (Id INTEGER PRIMARY KEY AUTOINCREMENT, TreeId INTEGER, Key TEXT, Value TEXT, CONSTRAINT 'FK_TreeDetails_Tree_Id' FOREIGN KEY(TreeId) REFERENCES Tree(Id) ON DELETE CASCADE); COMMIT;", connect))
                    command.ExecuteNonQuery();
                // Test rows hang off a Tree node. Deleting the node removes its tests, and the
                // next tables carry the cascade on to extensions, values and value details.
                using (SQLiteCommand command = new SQLiteCommand("BEGIN; CREATE TABLE IF NOT EXISTS 'Test' (Id INTEGER PRIMARY KEY AUTOINCREMENT, TreeId INTEGER, MeterId INTEGER, InspectorId INTEGER, Evaluation INTEGER, Sequence TEXT, Description TEXT, TestDate DATETIME, CONSTRAINT 'FK_Test_Tree' FOREIGN KEY(TreeId) REFERENCES Tree(Id) ON DELETE CASCADE); COMMIT;", connect))
                    command.ExecuteNonQuery();
                using (SQLiteCommand command = new SQLiteCommand("BEGIN; CREATE TABLE IF NOT EXISTS 'TestExtensions' (Id INTEGER PRIMARY KEY AUTOINCREMENT, TestId INTEGER, Key TEXT, Value TEXT, CONSTRAINT 'FK_TestExtensions' FOREIGN KEY(TestId) REFERENCES Test(Id) ON DELETE CASCADE); COMMIT;", connect))
                    command.ExecuteNonQuery();
                using (SQLiteCommand command = new SQLiteCommand("BEGIN; CREATE TABLE IF NOT EXISTS 'Value' (Id INTEGER PRIMARY KEY AUTOINCREMENT, TestId INTEGER, Type INTEGER, CONSTRAINT 'FK_Value_Test' FOREIGN KEY(TestId) REFERENCES Test(Id) ON DELETE CASCADE); COMMIT;", connect))
                    command.ExecuteNonQuery();
                using (SQLiteCommand command = new SQLiteCommand("BEGIN; CREATE TABLE IF NOT EXISTS 'ValueDetails' (Id INTEGER PRIMARY KEY AUTOINCREMENT, ValueId INTEGER, Key TEXT, Value TEXT, CONSTRAINT 'FK_ValueDetails_Value' FOREIGN KEY(ValueId) REFERENCES Value(Id) ON DELETE CASCADE); COMMIT;", connect))
                    command.ExecuteNonQuery();
                connect.Close();
            }
        }
    }
}
