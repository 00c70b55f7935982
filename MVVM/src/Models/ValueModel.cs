/*
 * Lists the measured values of the currently selected test, one summary row per value, and
 * supports deleting or inspecting the selected row. The model registers with both the
 * test-selection and tree-selection observers from MainWindowModel. A TestSelectedObserver
 * notification reloads ValueExtendeds from the database for the new test, or clears the list when
 * no test is selected. Each row combines the value's type with its detail records: a date, a
 * verdict, a shown reading and a limit. DeleteValue and ShowDetails both act on SelectedValue
 * through its database Id.
 */
using DataTypes;
using DataTypes.Enums;
using Database;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Dictionary;
using MVVM.Observer;
using MVVM.ViewModels;
using MVVM.WindowService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace MVVM.Models
{
    public class ValueModel : ObservableObject, MVVM.Observer.IObserver<OBSERVER>
    {
        private CurrentTreeSelected _currentTreeSelected;
        private Domain.Client.Tree _treeSelected;

        private CurrentTestSelected _currentTestSelected;
        private Domain.Client.Test _testSelected;

        private ObservableCollection<ValueExtended> _valueExtendeds;
        private ValueExtended _selectedValue;

        private Domain.Settings.Setting _currentLanguge;

        public ValueModel(MainWindowModel mainWindowModel)
        {
            // Only registers and stores the current selections. Nothing is loaded until the next
            // TestSelectedObserver notification.
            InitObserver(mainWindowModel);
            ValueExtendeds = new ObservableCollection<ValueExtended>();
        }

        public ObservableCollection<ValueExtended> ValueExtendeds
        {
            get { return _valueExtendeds; }
            set { SetProperty(ref _valueExtendeds, value, nameof(ValueExtendeds)); }
        }

        public ValueExtended SelectedValue
        {
            get { return _selectedValue; }
            set { SetProperty(ref _selectedValue, value, nameof(SelectedValue)); }
        }

        private void GetValues()
        {
            try
            {
                // Cleared first, so a failure part way through leaves only the rows built before
                // it.
                ValueExtendeds.Clear();
                using (DatabaseConnection db = new DatabaseConnection())
                {
                    // The language setting decides which culture may parse stored dates.
                    _currentLanguge = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LANGUAGE);
                    // Created without user overrides (false), so that culture's default formats
                    // apply.
                    CultureInfo culture = new CultureInfo(LanguageDictionary.GetCultureInfo(EnumTools.ParseEnum<LANGUAGE_TYPES>(_currentLanguge.Value.ToString())), false);
                    var values = db.DbClient.ClientControllerManager.ValueControllers.GetValues().Where(x => x.TestId == _testSelected.Id).ToList();
                    for (int i = 0; i < values.Count; i++)
                    {
                        string valueIp = "";
                        string ipLimit = "";
                        string verdictFail = "";
                        int valueId = values[i].Id;
                        // Details are queried again for each value.
                        var valueDetails = db.DbClient.ClientControllerManager.ValueDetailsControllers.GetValueDetails().Where(x => x.ValueId == valueId).ToList();
                        // With no DateTime detail, or an unparsable one, the row shows the time
                        // of loading.
                        DateTime date = DateTime.Now;
                        var dateDetail = valueDetails.Where(x => x.Key == VALUE_DETAILS_TYPES.DateTime.ToString()).FirstOrDefault();
                        if (dateDetail != null)
                        {
                            try
                            {
                                // The language culture is used only when its name equals the
                                // current culture's name. Otherwise the current culture, with its
                                // user settings, parses the date.
                                date = culture.Name == (CultureInfo.CurrentCulture.Name) ? DateTime.Parse(dateDetail.Value, culture) : DateTime.Parse(dateDetail.Value, CultureInfo.CurrentCulture);
                            }
                            catch (FormatException)
                            {
                                date = DateTime.Now;
                            }
                        }
                        // Values without any detail records get no row at all.
                        if (valueDetails.Any())
                        {
                            // Assumes a Verdict detail exists whenever any detail does.
                            // Otherwise FirstOrDefault returns null, the exception aborts the
                            // load, and the remaining values are not listed.
                            verdictFail = VerdictDictionary.GetVerdictName((VERDICT)Convert.ToInt16(valueDetails.Where(x => x.Key == VALUE_DETAILS_TYPES.Verdict.ToString()).FirstOrDefault().Value));
                            // The seed lookups below do not depend on j and give the same result
                            // on every pass; only the key checks further down use the current
                            // entry. Example: with VAL_IL_IL = 0.3 and VAL_IL_IL_Limit = 0.5, the
                            // seeds give 0.3 and 0.5, and the explicit checks set the same values.
                            for (int j = 0; j < valueDetails.Count; j++)
                            {
                                // The first reading with a limit of its own (VAL_RPE_RPE beside
                                // VAL_RPE_RPE_Limit) seeds the shown value, the first key ending in
                                // "_Limit" the limit. The explicit key checks below can then
                                // override them, and the last matching entry in list order wins.
                                var valueIpDetailObj = valueDetails.Where(x => valueDetails.Any(l => l.Key.StartsWith(x.Key + "_Limit"))).FirstOrDefault();
                                if (valueIpDetailObj != null)
                                {
                                    valueIp = valueIpDetailObj.Value;
                                }
                                // Matches keys whose last underscore-separated part is exactly
                                // "Limit". VAL_PELV_Lower_Limit also qualifies when it comes
                                // first.
                                var ipLimitDetail = valueDetails.Where(x => x.Key.Split('_').Last().Equals("Limit")).FirstOrDefault();
                                if (ipLimitDetail != null)
                                {
                                    ipLimit = ipLimitDetail.Value;
                                }

                                var ipAndILValues = new List<string> { "VAL_Ip_Ip",
                                "VAL_IL_IL",
                                "VAL_U0_U0",
                                "VAL_UR_UR",
                                "VAL_PELV_U",
                                "VAL_UWELD_U0"};
                                var key = valueDetails.ElementAt(j).Key;
                                if (ipAndILValues.Contains(key))
                                {
                                    valueIp = valueDetails.ElementAt(j).Value;
                                }
                                // Only the Ip and IL limits are picked by explicit key; other
                                // readings keep the seeded limit.
                                if (valueDetails.ElementAt(j).Key == "VAL_Ip_Ip_Limit" ||
                                    valueDetails.ElementAt(j).Key == "VAL_IL_IL_Limit")
                                {
                                    ipLimit = valueDetails.ElementAt(j).Value;
                                }
                            }
                            // For PELV_IP values, the limit is replaced by both bounds. With lower
                            // 10 and upper 20 it reads "10 | 20", and with neither present it
                            // reads " | ".
                            if (EnumTools.ParseEnum<VALUE_TYPES>(Convert.ToInt32(values[i].Type)) == VALUE_TYPES.PELV_IP)
                            {
                                string lowerLimit = "";
                                string upperLimit = "";

                                for (int k = 0; k < valueDetails.Count; k++)
                                {
                                    if (valueDetails.ElementAt(k).Key == "VAL_PELV_Lower_Limit")
                                    {
                                        lowerLimit = valueDetails.ElementAt(k).Value;
                                    }
                                    if (valueDetails.ElementAt(k).Key == "VAL_PELV_Upper_Limit")
                                    {
                                        upperLimit = valueDetails.ElementAt(k).Value;
                                    }
                                }
                                ipLimit = lowerLimit + " | " + upperLimit;
                            }
                            // Id keeps the database id, so DeleteValue and
                            // ValueDetailsModel.InitDetails can find the record again.
                            ValueExtendeds.Add(new ValueExtended()
                            {
                                Type = ValueDictionary.GetValueName(EnumTools.ParseEnum<VALUE_TYPES>(Convert.ToInt32(values[i].Type))),
                                Date = date,
                                Verdict = verdictFail,
                                ValueTested = valueIp,
                                ValueLimited = ipLimit,
                                Id = valueId,
                                Basis = ValueDictionary.GetBasis(ValueDictionary.GetValueNameWithIndex(EnumTools.ParseEnum<VALUE_TYPES>(Convert.ToInt32(values[i].Type)))),
                                Subscript = ValueDictionary.GetSubscript(ValueDictionary.GetValueNameWithIndex(
                                            EnumTools.ParseEnum<VALUE_TYPES>(Convert.ToInt32(values[i].Type))))
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        public void DeleteValue()
        {
            try
            {
                // Does nothing without a selection.
                if (SelectedValue != null)
                {
                    using (DatabaseConnection db = new DatabaseConnection())
                    {
                        // Matches by test and by the row's value id. Single throws if no row
                        // matches, and the exception is caught and logged.
                        var value = db.DbClient.ClientControllerManager.ValueControllers.GetValues().Where(x => x.TestId == _testSelected.Id &&
                                                                                                           x.Id == SelectedValue.Id).Single();
                        // Removed from the database before the list. If any database step throws,
                        // the row stays in the list.
                        db.DbClient.ClientControllerManager.ValueControllers.RemoveValue(value);
                    }
                    ValueExtendeds.Remove(SelectedValue);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        public void ShowDetails()
        {
            if (SelectedValue == null)
            {
                return;
            }
            // ValueExtended must be set before InitDetails, which filters details by its Id. The
            // close handler is attached before the window is shown.
            ModalWindow modalWindow = new ModalWindow();
            ValueDetailsViewModel valueDetailsViewMode = new ValueDetailsViewModel();
            valueDetailsViewMode._valueDetailsModel.ValueExtended = SelectedValue;
            valueDetailsViewMode._valueDetailsModel.InitDetails();
            valueDetailsViewMode._valueDetailsModel.ClosedWindow += new EventHandler<System.EventArgs>(modalWindow.OnWindowClosed);
            modalWindow.ShowWindow(valueDetailsViewMode, Resource.ValueDetails, true, false, true);
        }

        private void InitObserver(MainWindowModel mainWindowModel)
        {
            // Reads both current selections at registration, so _testSelected is already set
            // before the first notification.
            _currentTestSelected = mainWindowModel.GetObserverTestSelected;
            _currentTestSelected.Add(this);
            _testSelected = _currentTestSelected.GetTestSelected;

            _currentTreeSelected = mainWindowModel.GetObserverTreeSelected;
            _currentTreeSelected.Add(this);
            _treeSelected = _currentTreeSelected.GetTreeSelected;
        }

        public void Update(OBSERVER flag)
        {
            switch (flag)
            {
                // The tree selection is only stored and does not reload the list.
                case OBSERVER.TreeSelectedObserver:
                    _treeSelected = _currentTreeSelected.GetTreeSelected;
                    break;

                case OBSERVER.TestSelectedObserver:
                    _testSelected = _currentTestSelected.GetTestSelected;
                    if (_testSelected != null)
                    {
                        GetValues();
                    }
                    // With no test selected the list is emptied, so rows of the previous test do
                    // not stay visible.
                    if (_testSelected == null)
                    {
                        ValueExtendeds.Clear();
                    }
                    break;
            }
        }
    }
}
