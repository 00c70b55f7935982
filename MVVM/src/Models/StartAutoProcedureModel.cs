using DaslFetcher.CommunicationHandlers.FetcherEventArgs;
using DaslFetcher.DataProviders;
using DaslFetcher.Meters;
using System;
using System.Collections.Generic;

namespace MVVM.Models
{
    /// <summary>
    /// Wraps the fetcher: searches for connected meters and runs a remote procedure on one, passing
    /// results on through its own events.
    /// </summary>
    public class StartAutoProcedureModel
    {
        #region Members
        /// <summary>
        /// Put into the list in startSearchMeter, but that list is not passed to the search call.
        /// </summary>
        private int RemoteProceduresGroup = 13;
        private Fetcher m_fetcher;
        private Meter m_selectedMeter = null;
        #endregion
        #region Events

        public event MeterHandler SearchFinished;

        public delegate void MeterHandler(List<Meter> meters);

        public event ResponseHandler ResponseReceived;

        public delegate void ResponseHandler(string response);

        public event ErrorHandler ConnectionErrorReceived;

        public delegate void ErrorHandler();

        #endregion Events
        #region Constructor
        public StartAutoProcedureModel()
        {
            m_fetcher = new Fetcher();
            m_fetcher.MeterSearchFinished += MeterSearchFinished;
        }
        #endregion
        #region Funktions
        /// <summary>
        /// Raised by the fetcher when a search ends; forwards its current meter list. With no
        /// subscriber the result is dropped.
        /// </summary>
        private void MeterSearchFinished(object sender, EventArgs e)
        {
            if (SearchFinished is null)
                return;

            SearchFinished(m_fetcher.AvailableMeters);
        }

        public void startSearchMeter()
        {
            List<int> selectedModuleGroup = new List<int>();
            selectedModuleGroup.Add(RemoteProceduresGroup);
            //Use MeterSearchFinished event when search finished
            m_fetcher.SearchRemoteMeters();
        }

        /// <summary>
        /// The handlers are taken off the meter picked before, then added to this one, so
        /// starting again (after an error, on the same meter or another) delivers each response
        /// once and only from the meter now in use.
        /// </summary>
        public void startProcedure(Meter meter, string settings)
        {
            if (m_selectedMeter != null)
            {
                m_selectedMeter.RemoteControllReceived -= RemoteControllReceived;
                m_selectedMeter.OperationError -= ExecuteError;
            }
            m_selectedMeter = meter;
            // You need to listen for this event to know if your procedure was finished 
            m_selectedMeter.RemoteControllReceived += RemoteControllReceived;
            m_selectedMeter.OperationError += ExecuteError;
            //Sending the procedure
            m_selectedMeter.RemoteControll(settings);
        }
        /// <summary>
        /// If needed, you can cancel the procedure before the events "RemoteControllReceived" and "ExecuteError" was executed
        /// </summary>
        public void CancelControll()
        {
            // Nothing to cancel before any procedure has been started.
            if (m_selectedMeter is null)
                return;
            m_selectedMeter.CancelRemoteControll();
        }

        private void RemoteControllReceived(object sender, RemoteCotrollEventArgs e)
        {
            if (ResponseReceived is null)
                return;

            // e.Response returns the string of the response
            ResponseReceived(e.Response);
        }

        /// <summary>
        /// The error details in e are not forwarded; subscribers only learn that an error occurred.
        /// </summary>
        private void ExecuteError(object sender, OperationErrorEventArgs e)
        {
            if (ConnectionErrorReceived is null)
                return;

            ConnectionErrorReceived();
        }

        #endregion
    }
}
