using DaslFetcher.Meters;
using Database.Measurement;
using Domain.Client;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.DataProviders;
using MVVM.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The automatic procedure of a device: searches the connected meters, starts the device's
    /// procedure on the chosen one and saves the meter's report (MeasureGenerator, SaveTestInDB)
    /// as a test of the device the procedure was started on.
    /// </summary>
    public class StartAutoprocedureViewModel : ObservableObject
    {
        public StartAutoProcedureModel _startAutoProcedureModel;
        private readonly Tree _treeSelected;
        private readonly ObservableCollection<Detail> _detailsList;
        private ObservableCollection<Meter> _meters = new ObservableCollection<Meter>();
        private Meter _selectedMeter;
        private Meter _procedureMeter;
        private string _status;

        /// <summary>
        /// Raised once a report is saved, so that the device's tests can be read again.
        /// </summary>
        public event EventHandler TestSaved;

        /// <summary>
        /// detailsList is the device's grid of the edit panel; its row 3 is the procedure.
        /// </summary>
        public StartAutoprocedureViewModel(Tree treeSelected, ObservableCollection<Detail> detailsList)
        {
            _treeSelected = treeSelected;
            _detailsList = detailsList;
            _startAutoProcedureModel = new StartAutoProcedureModel();
            _startAutoProcedureModel.SearchFinished += OnSearchFinished;
            _startAutoProcedureModel.ResponseReceived += SaveResponse;
            _startAutoProcedureModel.ConnectionErrorReceived += () => Status = Resource.ProcedureFailed;
            SearchCommand = new RelayCommand<object>(x => _startAutoProcedureModel.startSearchMeter());
            StartCommand = new RelayCommand<object>(x => StartProcedure());
            CancelCommand = new RelayCommand<object>(x => Cancel());
            _startAutoProcedureModel.startSearchMeter();
        }

        public ObservableCollection<Meter> Meters { get => _meters; set => SetProperty(ref _meters, value); }
        public Meter SelectedMeter { get => _selectedMeter; set => SetProperty(ref _selectedMeter, value); }
        public string Status { get => _status; set => SetProperty(ref _status, value); }
        public string Procedure => _detailsList[3].Value;

        public ICommand SearchCommand { get; }
        public ICommand StartCommand { get; }
        public ICommand CancelCommand { get; }

        private void OnSearchFinished(List<Meter> meters)
        {
            Meters = new ObservableCollection<Meter>(meters);
            SelectedMeter = Meters.FirstOrDefault();
        }

        public void StartProcedure()
        {
            if (SelectedMeter == null)
                return;
            RemoteProcedure procedure = new RemoteProcedure
            {
                ShortName = _treeSelected.ShortName,
                Name = _treeSelected.Name,
                AutoProcedure = Procedure,
                Lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName
            };
            Status = string.Empty;
            _procedureMeter = SelectedMeter;
            _startAutoProcedureModel.startProcedure(_procedureMeter, procedure.ProcedureSettings);
        }

        public void Cancel()
        {
            _startAutoProcedureModel.CancelControll();
            OnClosedWindow();
        }

        /// <summary>
        /// The report becomes a test of the device, measured with the meter the procedure ran on
        /// by the logged-in user; then the window closes.
        /// </summary>
        private void SaveResponse(string response)
        {
            try
            {
                TestPoint testPoint = new TestPoint();
                testPoint.setMeter(_procedureMeter.Name);
                testPoint.setInspector(MainWindowModel._currentUser.Name);
                MeasureGenerator.getDetails(JObject.Parse(response), ref testPoint);
                SaveTestInDB.SaveTest(ref testPoint, _treeSelected.Id);
                TestSaved?.Invoke(this, EventArgs.Empty);
                OnClosedWindow();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                Status = Resource.ProcedureFailed;
            }
        }
    }
}
