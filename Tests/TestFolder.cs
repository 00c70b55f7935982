using DataTypes;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Tests
{
    /// <summary>
    /// The program's data folders lie in a temporary folder: tests.runsettings points them there
    /// for the whole test process (the static constructor does the same for a run without it) and empties it once a run.
    /// Every test class calls Reset first.
    /// </summary>
    public static class TestFolder
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "ProgramTests");

        static TestFolder()
        {
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
        }

        /// <summary>
        /// An empty data folder with its clients' folder, and no current client.
        /// </summary>
        public static void Reset()
        {
            Clean();
        }

        /// <summary>
        /// Kept apart from Reset so that Constants is read only after the static constructor ran.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Clean()
        {
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Directory.Exists(Constants.PathToPatAnalyze))
                Directory.Delete(Constants.PathToPatAnalyze, true);
            Directory.CreateDirectory(Constants.PathToPatAnalyzeClients);
            Constants.ClientIdName = string.Empty;
        }
    }
}
