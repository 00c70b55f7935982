// Stand-in for the DaslFetcher meter link (a device library that no package registry serves).
// Its "meter" is a folder named by the environment setting DASL_METER_FOLDER: a search finds one
// meter when that folder exists; a procedure sent to it is written to Procedure.txt there, and the
// meter answers with the first *.json file in the folder, or raises OperationError when there is none.
using DaslFetcher.CommunicationHandlers.FetcherEventArgs;
using DaslFetcher.Meters;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DaslFetcher.CommunicationHandlers.FetcherEventArgs
{
    public class RemoteCotrollEventArgs : EventArgs
    {
        public RemoteCotrollEventArgs(string response) { Response = response; }

        /// <summary>The meter's report of the procedure (JSON).</summary>
        public string Response { get; }
    }

    public class OperationErrorEventArgs : EventArgs
    {
        public OperationErrorEventArgs(string message) { Message = message; }

        public string Message { get; }
    }
}

namespace DaslFetcher.Meters
{
    public class Meter
    {
        private readonly string _folder;

        public Meter(string folder)
        {
            _folder = folder;
            Name = Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        }

        public string Name { get; }

        public event EventHandler<RemoteCotrollEventArgs> RemoteControllReceived;
        public event EventHandler<OperationErrorEventArgs> OperationError;

        public void RemoteControll(string settings)
        {
            try
            {
                File.WriteAllText(Path.Combine(_folder, "Procedure.txt"), settings);
                string report = Directory.GetFiles(_folder, "*.json").OrderBy(x => x, StringComparer.Ordinal).FirstOrDefault();
                if (report == null)
                    OperationError?.Invoke(this, new OperationErrorEventArgs("No report (*.json) in " + _folder));
                else
                    RemoteControllReceived?.Invoke(this, new RemoteCotrollEventArgs(File.ReadAllText(report)));
            }
            catch (IOException ex)
            {
                OperationError?.Invoke(this, new OperationErrorEventArgs(ex.Message));
            }
        }

        /// <summary>
        /// The folder answers at once, so no procedure is ever left running to cancel.
        /// </summary>
        public void CancelRemoteControll()
        {
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

namespace DaslFetcher.DataProviders
{
    public class Fetcher
    {
        public const string MeterFolderSetting = "DASL_METER_FOLDER";

        public event EventHandler MeterSearchFinished;

        public List<Meter> AvailableMeters { get; private set; } = new List<Meter>();

        public void SearchRemoteMeters()
        {
            string folder = Environment.GetEnvironmentVariable(MeterFolderSetting);
            AvailableMeters = new List<Meter>();
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                AvailableMeters.Add(new Meter(folder));
            MeterSearchFinished?.Invoke(this, EventArgs.Empty);
        }
    }
}
