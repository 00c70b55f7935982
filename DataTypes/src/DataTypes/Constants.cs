using System;
using System.IO;

namespace DataTypes
{
    /// <summary>
    /// Data folders, file names and formats of the program.
    /// </summary>
    public static class Constants
    {
        private static readonly string ApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        /// <summary>
        /// The program's data folder: Configuration.db and the clients' folder.
        /// </summary>
        public static readonly string PathToPatAnalyze = Path.Combine(ApplicationData, "PatAnalyze");
        public static readonly string PathToPatAnalyzeClients = Path.Combine(PathToPatAnalyze, "PatAnalyzeClients");

        /// <summary>
        /// The data folder of the older PATplus program and the copies taken from it.
        /// </summary>
        public static readonly string PathToTelbetorPATplus = Path.Combine(ApplicationData, "PATplus");
        public static readonly string PathToTelbetorPATplusClients = Path.Combine(PathToTelbetorPATplus, "Clients");
        public static readonly string PathToTempPatPlusFiles = Path.Combine(PathToPatAnalyze, "TempPatPlus");
        public static readonly string PathToTempPatPlusClients = Path.Combine(PathToTempPatPlusFiles, "Clients");
        public const string PatPlusSettings = "Settings.spps";

        /// <summary>
        /// A client's database file; ClientFileExtension is compared with FileInfo.Extension and
        /// PatAnalyzeFileExtension is the search pattern for the same files.
        /// </summary>
        public const string ClientFileExtension = ".db";
        public const string PatAnalyzeFileExtension = "*" + ClientFileExtension;

        public const string DateFormat = "dd.MM.yyyy";

        public const string CultureInfoPL = "pl-PL";
        public const string CultureInfoEN = "en-GB";
        public const string CultureInfoDE = "de-DE";
        public const string CultureInfoNL = "nl-NL";
        public const string CultureInfoCS = "cs-CZ";

        /// <summary>
        /// File name of the current client's database under PathToPatAnalyzeClients.
        /// </summary>
        public static string ClientIdName = string.Empty;
    }
}
