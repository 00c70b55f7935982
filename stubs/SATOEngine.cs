// Stand-in for SATOEngine, the driver library of the SATO label printers (a device; no package
// registry serves it). It accepts the job and writes what it was sent to a file: the file that the
// appSettings key "SATOOutputFile" names (by default SATOEngine/<printer>.txt in the local
// application data).
using System;
using System.Configuration;
using System.IO;

namespace SATOEngine
{
    public class RawDocument
    {
        private readonly string _printerName;
        private StreamWriter _job;

        public RawDocument(string printerName)
        {
            _printerName = printerName;
        }

        public string OutputFile
        {
            get
            {
                return ConfigurationManager.AppSettings["SATOOutputFile"]
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SATOEngine", string.Join("_", _printerName.Split(Path.GetInvalidFileNameChars())) + ".txt");
            }
        }

        public void BeginDocument()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(OutputFile)));
            _job = new StreamWriter(OutputFile, true);
            _job.WriteLine("BEGIN " + _printerName);
        }

        /// <summary>
        /// Sends the picture in the file at the position x, y (dots): written as its bytes in Base64.
        /// </summary>
        public void SendBitMap(string fileName, int x, int y)
        {
            _job.WriteLine("BITMAP " + x + " " + y + " " + Convert.ToBase64String(File.ReadAllBytes(fileName)));
        }

        public void EndDocument()
        {
            _job.WriteLine("END");
            _job.Dispose();
            _job = null;
        }
    }
}
