/*
 * Holds the print options for one tree node and turns them into print settings for a report object
 * the caller supplies. The constructor sets the defaults. When a report type is given, it builds
 * the device and summary checkbox lists from stored settings. It also loads the people who are
 * inspectors on tests, and it reads or creates the stored PDF naming and folder-opening settings.
 * Several property setters write straight to the settings store, so choosing a PDF naming option
 * or a printing language is saved at once. GetCurrentLanguage must run before Close, PrintRaport
 * or PrintRaportToPDF, because those methods read the language it records in order to switch back
 * to it.
 */
using DataTypes.Enums;
using Database;
using Domain.Client;
using Domain.Settings;
using Helpers;
using LangDictionary;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Dictionary;
using MVVM.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace MVVM.Models
{
    /// <summary>
    /// Raises change notification through SetProperty for most properties; the setters of
    /// ShowSetting, SelectedMeasurementType and the three danger flags assign their fields
    /// directly, so a bound view is not told when code changes them.
    /// </summary>
    public class PrintModel : ObservableObject
    {
        private bool _includeLastTest;

        private bool _includeChildObject;
        /// <summary>
        /// Starts true, so ShowSetting reports true until something assigns it.
        /// </summary>
        private bool _showSetting=true;
        /// <summary>
        /// The node the report is built for. GenerateSetting takes its ShortName and Name as the
        /// values of the ID and name checkboxes, and every output method passes it on as
        /// TreeSelected.
        /// </summary>
        private Tree _treeSelected;

        private bool _filter;

        private bool _settings;

        /// <summary>
        /// Filled by GenerateSetting only when the report type is not None; otherwise it stays
        /// null, and the output methods read it only when IsPatRaport or IsRaportPAT2 is true,
        /// which both stay false in that case.
        /// </summary>
        private ObservableCollection<CheckBoxExtended> _deviceCheckBoxs;

        /// <summary>
        /// Also built by GenerateSetting, but left empty for RAPORTPAT2, so only device entries
        /// reach such a report.
        /// </summary>
        private ObservableCollection<CheckBoxExtended> _summaryCheckBoxs;

        private bool _isPatRaport;
        private bool _isCheckedOrderNb;
        private bool _isAvailableOrderNb;

        /// <summary>
        /// These three flags are copied into PrintFilter as All, Pass and Fail; the constructor
        /// turns All on, and nothing in this class clears one flag when another is set.
        /// </summary>
        private bool _allChecked;
        private bool _positiveChecked;
        private bool _negativeChecked;

        private bool _isVisibleSummarySection;

        private DateTime _startDate;

        private DateTime _endDate;

        /// <summary>
        /// Filled by InitInspector; it stays null if loading fails.
        /// </summary>
        private List<Person> _inspectorList;
        private bool _inspectorChecked;
        private Person _selectedInspector;

        /// <summary>
        /// Filled only by GetCurrentLanguage, with five display names.
        /// </summary>
        private List<string> _printingLanguage;
        private string _selectedPrintingLanguage;

        private List<string> _researchType;
        /// <summary>
        /// The LANGUAGE setting read by GetCurrentLanguage; Close and the two printing methods
        /// parse its Value to switch back to that language, so it must be set before they run.
        /// </summary>
        private Setting _currentLanguge;

        private bool _isSavePDFAsId;
        private bool _isSavePDFAsName;

        private bool _isCatalogContainingPDFOpen;

        /// <summary>
        /// Backs IsRaportPAT2.
        /// </summary>
        private bool _isVisibleResearchComboBox;

        /// <summary>
        /// May stay null; the output methods pass an empty string in that case.
        /// </summary>
        private string _demandNumber;

        /// <summary>
        /// Null until GetResearchType sets it.
        /// </summary>
        private string _measurementType;

        /// <summary>
        /// Each checked flag adds one entry to the DangerInfo list of PAT reports.
        /// </summary>
        private bool _isElectricDanger;
        private bool _isMechanicDanger;
        private bool _isFireDanger;

       

        #region Constructor

        /// <summary>
        /// GenerateSetting reads _treeSelected, so the field is assigned first. For a report type
        /// other than None, IsPatRaport is set and the summary section is shown, except for
        /// RAPORTPAT2, which hides it and sets IsRaportPAT2. Example: RAPORTPAT2 gives IsPatRaport
        /// true, IsRaportPAT2 true, IsVisibleSummarySection false and an empty summary list. With
        /// None, neither checkbox list is created.
        /// </summary>
        public PrintModel(Tree treeSelected, RAPORT_TYPES PatRaport = RAPORT_TYPES.None)
        {
            _treeSelected = treeSelected;
            // Showing all results is the default filter; Pass and Fail start false.
            AllChecked = true;
            if (PatRaport != RAPORT_TYPES.None)
            {
                IsPatRaport = true;
                IsVisibleSummarySection = true;
                IsRaportPAT2 = false;
                if (PatRaport == RAPORT_TYPES.RAPORTPAT2)
                {
                    IsRaportPAT2 = true;
                    IsVisibleSummarySection = false;

                }
                // Builds both checkbox lists from the stored settings, using the tree node
                // assigned above.
                GenerateSetting(PatRaport);
            }

            // Both dates start at the same current moment, time of day included.
            StartDate = EndDate = DateTime.Now;
            InspectorChecked = false;
            // The bool result is ignored; on failure the error has already been logged and
            // InspectorList stays null.
            InitInspector();
            // Runs last and writes to the settings store: it may add missing PDF settings, and
            // assigning the PDF properties saves their values again through the setters.
            InitPDFSettings();
        }

        #endregion
        #region Properties
        /// <summary>
        /// Every assignment writes the value to storage before updating the field, including the
        /// one InitPDFSettings makes while loading.
        /// </summary>
        public bool IsCatalogContainingPDFOpen
        {
            get { return _isCatalogContainingPDFOpen; }
            set
            {
                // The lookup result is used without a null check, so the
                // CATALOG_CONTAINING_PDF_OPEN setting must already exist; InitPDFSettings adds it
                // before its first assignment.
                var systemSetting = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.CATALOG_CONTAINING_PDF_OPEN);
                // bool.ToString gives True or False, which Convert.ToBoolean in InitPDFSettings
                // reads back.
                systemSetting.Value = value.ToString();
                DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSetting(systemSetting);
                SetProperty(ref _isCatalogContainingPDFOpen, value);
            }
        }

        /// <summary>
        /// One of two exclusive naming options together with IsSavePDFAsId. Setting true first
        /// clears the other property, then stores Name under PDF_FILE_NAME_TYPES. Setting false
        /// only updates the field, so clearing one from the other's setter neither recurses nor
        /// writes to storage. Example: IsSavePDFAsName = true sets IsSavePDFAsId to false with no
        /// write, stores Name, then sets this field.
        /// </summary>
        public bool IsSavePDFAsName
        {
            get { return _isSavePDFAsName; }
            set
            {
                if (value)
                {
                    IsSavePDFAsId = false;
                    var systemSetting = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.PDF_FILE_NAME_TYPES);
                    systemSetting.Value = PDF_FILE_NAME_TYPES.Name.ToString();
                    DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSetting(systemSetting);
                }
                SetProperty(ref _isSavePDFAsName, value);
            }
        }

        /// <summary>
        /// Mirrors IsSavePDFAsName: true clears IsSavePDFAsName and stores ID, while false changes
        /// only the field.
        /// </summary>
        public bool IsSavePDFAsId
        {
            get { return _isSavePDFAsId; }
            set
            {

                if (value)
                {
                    IsSavePDFAsName = false;
                    var systemSetting = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.PDF_FILE_NAME_TYPES);
                    systemSetting.Value = PDF_FILE_NAME_TYPES.ID.ToString();
                    DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.UpdateSetting(systemSetting);
                }
                SetProperty(ref _isSavePDFAsId, value);
            }
        }

        public bool ShowSetting
        {
            get { return _showSetting; }
            set
            {
                _showSetting = value;
            }
        }

        public bool IsCheckedFireDanger
        {
            get
            {
                return _isFireDanger;
            }
            set
            {
                _isFireDanger = value;
            }
        }

        public bool IsCheckedElectricDanger
        {
            get
            {
                return _isElectricDanger;
            }
            set
            {
                _isElectricDanger = value;
            }
        }

        public bool IsCheckedMechanicDanger
        {
            get
            {
                return _isMechanicDanger;
            }
            set
            {
                _isMechanicDanger = value;
            }
        }

        public string DemandNumber
        {
            get
            {
                return _demandNumber;
            }
            set
            {
                SetProperty(ref _demandNumber, value);
            }
        }

        /// <summary>
        /// Set by GetResearchType; the output methods append it after the research type header
        /// text.
        /// </summary>
        public string SelectedMeasurementType
        {
            get
            {
                return _measurementType;
            }
            set
            {
                _measurementType = value;
            }
        }

        public Person SelectedInspector
        {
            get { return _selectedInspector; }
            set { SetProperty(ref _selectedInspector, value); }
        }

        /// <summary>
        /// When false, the output methods leave Inspector unset even if SelectedInspector holds a
        /// person.
        /// </summary>
        public bool InspectorChecked
        {
            get { return _inspectorChecked; }
            set { SetProperty(ref _inspectorChecked, value); }
        }

        public List<Person> InspectorList
        {
            get { return _inspectorList; }
            set { SetProperty(ref _inspectorList, value); }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set { SetProperty(ref _startDate, value); }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
            set { SetProperty(ref _endDate, value); }
        }

        public bool IsCheckedOrderNb
        {
            get { return _isCheckedOrderNb; }
            set { SetProperty(ref _isCheckedOrderNb, value); }
        }

        public bool IsAvailableOrderNb
        {
            get { return _isAvailableOrderNb; }
            set { SetProperty(ref _isAvailableOrderNb, value); }
        }

        public bool AllChecked
        {
            get { return _allChecked; }
            set { SetProperty(ref _allChecked, value); }
        }

        public bool PositiveChecked
        {
            get { return _positiveChecked; }
            set { SetProperty(ref _positiveChecked, value); }
        }

        public bool NegativeChecked
        {
            get { return _negativeChecked; }
            set { SetProperty(ref _negativeChecked, value); }
        }

        public bool IncludeChildObject
        {
            get { return _includeChildObject; }
            set { SetProperty(ref _includeChildObject, value); }
        }

        public bool IncludeLastTest
        {
            get { return _includeLastTest; }
            set
            {
                SetProperty(ref _includeLastTest, value);
            }
        }

        public bool Filter
        {
            get { return _filter; }
            set { SetProperty(ref _filter, value); }
        }

        public bool Settings
        {
            get { return _settings; }
            set { SetProperty(ref _settings, value); }
        }

        public ObservableCollection<CheckBoxExtended> SummaryCheckBoxs
        {
            get { return _summaryCheckBoxs; }
            set { SetProperty(ref _summaryCheckBoxs, value); }
        }

        public ObservableCollection<CheckBoxExtended> DeviceCheckBoxs
        {
            get { return _deviceCheckBoxs; }
            set { SetProperty(ref _deviceCheckBoxs, value); }
        }

        /// <summary>
        /// Stored in _isVisibleResearchComboBox; the constructor sets it true only for RAPORTPAT2.
        /// </summary>
        public bool IsRaportPAT2
        {
            get { return _isVisibleResearchComboBox; }
            set { SetProperty(ref _isVisibleResearchComboBox, value); }
        }

        public bool IsPatRaport
        {
            get { return _isPatRaport; }
            set { SetProperty(ref _isPatRaport, value); }
        }

        public bool IsVisibleSummarySection
        {
            get { return _isVisibleSummarySection; }
            set { SetProperty(ref _isVisibleSummarySection, value); }
        }

        public List<string> PrintingLanguageList
        {
            get { return _printingLanguage; }
            set { SetProperty(ref _printingLanguage, value); }
        }

        /// <summary>
        /// Every change, including the one made by GetCurrentLanguage and Close, switches the
        /// application language and saves it through ChangeLanguage, not only the field.
        /// </summary>
        public string SelectedPrintingLanguage
        {
            get { return _selectedPrintingLanguage; }
            set
            {
                SetProperty(ref _selectedPrintingLanguage, value);
                // The display name is turned into a language type by LanguageDictionary, then
                // parsed by its member name into DataTypes.Enums.LANGUAGE_TYPES.
                ChangeLanguage(EnumTools.ParseEnum<DataTypes.Enums.LANGUAGE_TYPES>(LanguageDictionary.GetLanguageType(_selectedPrintingLanguage).ToString()));
            }
        }

        public List<string> ResearchTypeList
        {
            get { return _researchType; }
            set { SetProperty(ref _researchType, value); }
        }
        #endregion


        /// <summary>
        /// Reads two settings, and adds any that is missing with a default: ID naming, and the
        /// folder-opening option on. Stored values go through the property setters, which write
        /// them back to storage. A stored naming value other than ID or Name leaves both naming
        /// options false.
        /// </summary>
        private void InitPDFSettings()
        {
            var pdfSettingsType = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.PDF_FILE_NAME_TYPES);
            if (pdfSettingsType != null)
            {
                switch (pdfSettingsType.Value)
                {
                    case "ID":
                        IsSavePDFAsId = true;
                        break;
                    case "Name":
                        IsSavePDFAsName = true;
                        break;
                }
            }
            else
            {
                // The record is added before IsSavePDFAsId is set, because that setter looks the
                // setting up and assigns its Value without a null check.
                DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.AddSetting(new Setting
                {
                    Key = SETTING_TYPES.PDF_FILE_NAME_TYPES.ToString(),
                    Value = PDF_FILE_NAME_TYPES.ID.ToString()
                });
                IsSavePDFAsId = true;
            }


            var isOpenCatalogPDF = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.CATALOG_CONTAINING_PDF_OPEN);
            if (isOpenCatalogPDF != null)
            {
                // Convert.ToBoolean accepts True or False in any letter case; any other text
                // throws, and nothing here catches it, so the exception passes on to the caller.
                IsCatalogContainingPDFOpen = Convert.ToBoolean(isOpenCatalogPDF.Value);
            }
            else
            {
                // Added before the property is assigned, for the same reason as the naming setting
                // above.
                DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.AddSetting(new Setting
                {
                    Key = SETTING_TYPES.CATALOG_CONTAINING_PDF_OPEN.ToString(),
                    Value = true.ToString()
                });
                IsCatalogContainingPDFOpen = true;
            }

        }


        /// <summary>
        /// Fills the five language names offered for printing, then records the stored LANGUAGE
        /// setting in _currentLanguge so it can be restored later. The setting's Value is used
        /// without a null check, so the LANGUAGE setting must exist.
        /// </summary>
        public void GetCurrentLanguage()
        {
            PrintingLanguageList = new List<string>
            {
                LanguageDictionary.GetLanguageName(LANGUAGE_TYPES.POLISH),
                LanguageDictionary.GetLanguageName(LANGUAGE_TYPES.ENGLISH),
                LanguageDictionary.GetLanguageName(LANGUAGE_TYPES.GERMAN),
                LanguageDictionary.GetLanguageName(LANGUAGE_TYPES.SPANISH),
                LanguageDictionary.GetLanguageName(LANGUAGE_TYPES.FRENCH)
            };
            _currentLanguge = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.LANGUAGE);
            // Shows the stored language's display name; the assignment also applies that language
            // and saves it again through the setter.
            SelectedPrintingLanguage = LanguageDictionary.GetLanguageName(EnumTools.ParseEnum<DataTypes.Enums.LANGUAGE_TYPES>(_currentLanguge.Value.ToString()));
        }

        /// <summary>
        /// Leaves ResearchTypeList empty and picks the periodic test wording as the measurement
        /// type, which the output methods place after the research type header.
        /// </summary>
        public void GetResearchType()
        {
            ResearchTypeList = new List<string>();
            SelectedMeasurementType = Resource.PATRaport2ResearchTypePeriodicTest;
        }

        /// <summary>
        /// A LangConfigurator is built for the language and then discarded, so any effect comes
        /// from its constructor. The language name is then saved under the LANGUAGE key through a
        /// new SettingController, not through the shared DbSettings controllers.
        /// </summary>
        public void ChangeLanguage(LANGUAGE_TYPES language)
        {
            LangConfigurator configurator = new LangConfigurator(language);
            SettingController settingController = new SettingController();
            Setting languageSetting = new Setting();
            languageSetting.Key = SETTING_TYPES.LANGUAGE.ToString();
            languageSetting.Value = language.ToString();
            settingController.SaveUpdateSetting(languageSetting);
        }


        /// <summary>
        /// Requires GetCurrentLanguage to have run first, since _currentLanguge is dereferenced.
        /// Switches back to the recorded language, then resets the selection, whose setter applies
        /// and saves it a second time, and finally raises the closed-window notification.
        /// </summary>
        public void Close()
        {
            ChangeLanguage(EnumTools.ParseEnum<LANGUAGE_TYPES>(_currentLanguge.Value.ToString()));
            SelectedPrintingLanguage = LanguageDictionary.GetLanguageName(EnumTools.ParseEnum<LANGUAGE_TYPES>(_currentLanguge.Value.ToString()));
            this.OnClosedWindow();
        }

        #region Methods
        /// <summary>
        /// Offers as inspectors only the people recorded as inspector on at least one test. Person
        /// ids are cast to int? to match the nullable InspectorId, so tests without an inspector
        /// match nobody. Example: persons 1 and 2, with tests whose InspectorId values are 1, 1 and
        /// null, give person 1 twice from the join, and Distinct reduces that to one entry. Any
        /// exception is logged and false is returned, leaving InspectorList unchanged.
        /// </summary>
        private bool InitInspector()
        {
            try
            {
                // Tests come from this connection, which is disposed at the end of the block;
                // persons come from the shared DbSettings.
                using (DatabaseConnection DbController = new DatabaseConnection())
                {
                    var timezones = DbController.DbClient.ClientControllerManager.TestControllers.GetTests();
                    var inspectors = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetAllPersons();
                    InspectorList = inspectors.Join(timezones,
                                         inspector => (int?)inspector.Id,
                                         timezone => timezone.InspectorId,
                                         (inspector, timezone) => inspector
                                         ).Distinct().ToList();
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "", true);
                return false;
            }

        }

        /// <summary>
        /// Copies the current options into a new PrintSettingExtension on the report and opens its
        /// preview. It returns false on success and on failure alike, so the result says nothing
        /// about the outcome. Unlike the two printing methods, it does not switch back to the
        /// recorded language afterwards.
        /// </summary>
        public bool ShowPreViewRaport(IPrintRaport printRaport)
        {
            try
            {
                // A new settings object replaces any left on the report by an earlier call, so no
                // options carry over between runs.
                printRaport.printSettingExtension = new PrintSettingExtension
                {
                    IncludeChildObject = IncludeChildObject,
                    IncludeLastTest = this.IncludeLastTest,
                    TreeSelected = _treeSelected,
                    Filter = new PrintFilter()
                    {
                        All = AllChecked,
                        Pass = PositiveChecked,
                        Fail = NegativeChecked
                    },
                    StartDate = StartDate,
                    EndDate = EndDate

                };   
                if (InspectorChecked)
                {
                    printRaport.printSettingExtension.Inspector = SelectedInspector;
                }
                // Each call adds another subscription and none is removed, so after two calls
                // NextPage runs PreviewNextPage twice for the same report, or once for each of two
                // different reports.
                changePage += printRaport.PreviewNextPage;
                // Only PAT report types carry device and summary options; for type None both lists
                // are null and this block is skipped.
                if (IsPatRaport||IsRaportPAT2)
                {
                    // ToList makes a new list, so appending the summary entries below leaves
                    // DeviceCheckBoxs unchanged.
                    printRaport.printSettingExtension.Settings = DeviceCheckBoxs.ToList();
                    // A null number becomes an empty string, so the report always gets text.
                    printRaport.printSettingExtension.DemandNumber = DemandNumber == null ? "" : DemandNumber;
                    // If GetResearchType has not run, SelectedMeasurementType is null and the
                    // concatenation treats it as empty, leaving the header followed by one space.
                    printRaport.printSettingExtension.MeasurementType = LangDictionary.Properties.Resource.PATRaport2HederResearchType + " " + SelectedMeasurementType;
                    // Danger kinds are added in the fixed order fire, electric, mechanical. With
                    // fire and mechanical checked the list is FIRE then MECHNICAL; with none
                    // checked it is empty.
                    List<DANGER_INFO_EVALUATE> listaTypow = new List<DANGER_INFO_EVALUATE>();

                    if (IsCheckedFireDanger)
                    {
                       listaTypow.Add(DANGER_INFO_EVALUATE.FIRE); ;
                    }

                    if (IsCheckedElectricDanger)
                    {
                       listaTypow.Add(DANGER_INFO_EVALUATE.ELECTRIC);
                    }

                    if (IsCheckedMechanicDanger)
                    {
                        listaTypow.Add(DANGER_INFO_EVALUATE.MECHNICAL);
                    }
                   
                    printRaport.printSettingExtension.DangerInfo = listaTypow;
                    // The summary entries follow the device entries in one list; for RAPORTPAT2
                    // the summary list is empty, so only device entries remain.
                    printRaport.printSettingExtension.Settings.AddRange(SummaryCheckBoxs.ToList());

                }
                printRaport.ShowPrintPreView();
                return false;
            }
            catch (Exception ex)
            {
                // Errors, including those thrown by the report itself, are logged and not
                // rethrown.
                Logger.LogError(ex, "", true);
                return false;
            }

        }

        /// <summary>
        /// Builds the same settings as ShowPreViewRaport and writes the report to PDF. It then
        /// switches back to the language recorded by GetCurrentLanguage, which must have run first.
        /// If an exception occurs before that point, the selected language stays in force and the
        /// error is only logged. Returns false in every case.
        /// </summary>
        public bool PrintRaportToPDF(IPrintRaport printRaport)
        {
            try
            {
                printRaport.printSettingExtension = new PrintSettingExtension
                {
                    IncludeChildObject = IncludeChildObject,
                    IncludeLastTest = this.IncludeLastTest,
                    TreeSelected = _treeSelected,
                    Filter = new PrintFilter()
                    {
                        All = AllChecked,
                        Pass = PositiveChecked,
                        Fail = NegativeChecked
                    },
                    StartDate = StartDate,
                    EndDate = EndDate

                };
                if (InspectorChecked)
                {
                    printRaport.printSettingExtension.Inspector = SelectedInspector;
                }
                // Adds another subscription on every call, as in ShowPreViewRaport.
                changePage += printRaport.PreviewNextPage;
                if (IsPatRaport || IsRaportPAT2)
                {
                    printRaport.printSettingExtension.Settings = DeviceCheckBoxs.ToList();
                    printRaport.printSettingExtension.DemandNumber = DemandNumber == null ? "" : DemandNumber;
                    printRaport.printSettingExtension.MeasurementType = LangDictionary.Properties.Resource.PATRaport2HederResearchType + " " + SelectedMeasurementType;
                    List < DANGER_INFO_EVALUATE > listaTypow = new List<DANGER_INFO_EVALUATE>();
                    if (IsCheckedFireDanger)
                    {
                        listaTypow.Add(DANGER_INFO_EVALUATE.FIRE); ;
                    }
                    if (IsCheckedElectricDanger)
                    {
                        listaTypow.Add(DANGER_INFO_EVALUATE.ELECTRIC);
                    }
                    if (IsCheckedMechanicDanger)
                    {
                        listaTypow.Add(DANGER_INFO_EVALUATE.MECHNICAL);
                    }
                    printRaport.printSettingExtension.DangerInfo = listaTypow;
                    printRaport.printSettingExtension.Settings.AddRange(SummaryCheckBoxs.ToList());
                }
                printRaport.PrintToPDF();
                // The output is produced in the selected language first. The recorded language is
                // then applied and saved, and resetting the selection below repeats that through
                // its setter.
                ChangeLanguage(EnumTools.ParseEnum<LANGUAGE_TYPES>(_currentLanguge.Value.ToString()));
                SelectedPrintingLanguage = LanguageDictionary.GetLanguageName(EnumTools.ParseEnum<LANGUAGE_TYPES>(_currentLanguge.Value.ToString()));
                return false;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "", true);
                return false;
            }

        }

        /// <summary>
        /// Follows the same steps as PrintRaportToPDF but sends the report to Print. The recorded
        /// language is restored only when printing returns without an exception.
        /// </summary>
        public bool PrintRaport(IPrintRaport printRaport)
        {
            try
            {
                printRaport.printSettingExtension = new PrintSettingExtension
                {
                    IncludeChildObject = IncludeChildObject,
                    IncludeLastTest = this.IncludeLastTest,
                    TreeSelected = _treeSelected,
                    Filter = new PrintFilter()
                    {
                        All = AllChecked,
                        Pass = PositiveChecked,
                        Fail = NegativeChecked
                    },
                    StartDate = StartDate,
                    EndDate = EndDate

                };
                if (InspectorChecked)
                {
                    printRaport.printSettingExtension.Inspector = SelectedInspector;
                }
                changePage += printRaport.PreviewNextPage;
                if (IsPatRaport || IsRaportPAT2)
                {
                    printRaport.printSettingExtension.Settings = DeviceCheckBoxs.ToList();
                    printRaport.printSettingExtension.DemandNumber = DemandNumber == null ? "" : DemandNumber;
                    printRaport.printSettingExtension.MeasurementType = LangDictionary.Properties.Resource.PATRaport2HederResearchType + " " + SelectedMeasurementType;
                    List<DANGER_INFO_EVALUATE> listaTypow = new List<DANGER_INFO_EVALUATE>();
                    if (IsCheckedFireDanger)
                    {
                        listaTypow.Add(DANGER_INFO_EVALUATE.FIRE); ;
                    }
                    if (IsCheckedElectricDanger)
                    {
                        listaTypow.Add(DANGER_INFO_EVALUATE.ELECTRIC);
                    }
                    if (IsCheckedMechanicDanger)
                    {
                        listaTypow.Add(DANGER_INFO_EVALUATE.MECHNICAL);
                    }
                    printRaport.printSettingExtension.DangerInfo = listaTypow;
                    printRaport.printSettingExtension.Settings.AddRange(SummaryCheckBoxs.ToList());
                }
                printRaport.Print();
                ChangeLanguage(EnumTools.ParseEnum<LANGUAGE_TYPES>(_currentLanguge.Value.ToString()));
                SelectedPrintingLanguage = LanguageDictionary.GetLanguageName(EnumTools.ParseEnum<LANGUAGE_TYPES>(_currentLanguge.Value.ToString()));

                return false;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "", true);
                return false;
            }

        }

        #region Events
        /// <summary>
        /// Collects the PreviewNextPage handlers of every report passed to the three output
        /// methods; NextPage raises it.
        /// </summary>
        private event EventHandler changePage;
        #endregion

        /// <summary>
        /// Hands page setup to the report. It returns false whatever happens and catches nothing,
        /// so exceptions reach the caller.
        /// </summary>
        public bool PageSetting(IPrintRaport printRaport)
        {
            printRaport.PageSetting();

            return false;
        }

        /// <summary>
        /// Does nothing until an output method has subscribed a report; after that, every
        /// subscription runs once, in the order it was added.
        /// </summary>
        public void NextPage()
        {
            changePage?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Loads all stored settings once. It builds one checkbox per device field and, except for
        /// RAPORTPAT2, one per summary field. Each Key names the setting that stores the checkbox
        /// state, and CheckValueChecked or CheckValueUnchecked supplies the default when no setting
        /// with that key exists. The first two device entries carry the node's ShortName and Name
        /// as Value; the field entries carry a TREE_DETAILS_DEVICE_TYPES as Typ instead.
        /// </summary>
        private void GenerateSetting(RAPORT_TYPES raportPAT)
        {
            // One query serves every lookup below.
            var settings = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetAllSettings();
            DeviceCheckBoxs = new ObservableCollection<CheckBoxExtended>();
            // Device entries start checked when no stored value exists, because they all use
            // CheckValueChecked.
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(SETTING_TYPES.DEVICE_ID.ToString(), ref settings),
                Content = Resource.ID,
                Value = _treeSelected.ShortName,
                Key = SETTING_TYPES.DEVICE_ID.ToString()
            });
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(SETTING_TYPES.DEVICE_NAME.ToString(), ref settings),
                Content = Resource.Name,
                Value = _treeSelected.Name,
                Key = SETTING_TYPES.DEVICE_NAME.ToString()

            });
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER.ToString(), ref settings),
                Content = Resource.SerialNumber,
                Typ = TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER,
                Key = TREE_DETAILS_DEVICE_TYPES.SERIAL_NUMBER.ToString()
            });
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(TREE_DETAILS_DEVICE_TYPES.MANUFACTURER.ToString(), ref settings),
                Content = Resource.Manufacturer,
                Typ = TREE_DETAILS_DEVICE_TYPES.MANUFACTURER,
                Key = TREE_DETAILS_DEVICE_TYPES.MANUFACTURER.ToString()
            });
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(TREE_DETAILS_DEVICE_TYPES.MODEL.ToString(), ref settings),
                Content = Resource.Model,
                Typ = TREE_DETAILS_DEVICE_TYPES.MODEL,
                Key = TREE_DETAILS_DEVICE_TYPES.MODEL.ToString()
            });
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE.ToString(), ref settings),
                Content = Resource.YearOfManufacture,
                Typ = TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE,
                Key = TREE_DETAILS_DEVICE_TYPES.YEAR_OF_MANUFACTURE.ToString()
            });
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(TREE_DETAILS_DEVICE_TYPES.CLASS.ToString(), ref settings),
                Content = Resource.Class,
                Typ = TREE_DETAILS_DEVICE_TYPES.CLASS,
                Key = TREE_DETAILS_DEVICE_TYPES.CLASS.ToString()
            });
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(TREE_DETAILS_DEVICE_TYPES.CYCLE.ToString(), ref settings),
                Content = Resource.Cycle,
                Typ = TREE_DETAILS_DEVICE_TYPES.CYCLE,
                Key = TREE_DETAILS_DEVICE_TYPES.CYCLE.ToString()
            });
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(TREE_DETAILS_DEVICE_TYPES.NOMINAL_I.ToString(), ref settings),
                Content = Resource.NominalIWithUnit,
                Typ = TREE_DETAILS_DEVICE_TYPES.NOMINAL_I,
                Key = TREE_DETAILS_DEVICE_TYPES.NOMINAL_I.ToString()
            });
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(TREE_DETAILS_DEVICE_TYPES.VOLTAGE.ToString(), ref settings),
                Content = Resource.VoltageWithUnit,
                Typ = TREE_DETAILS_DEVICE_TYPES.VOLTAGE,
                Key = TREE_DETAILS_DEVICE_TYPES.VOLTAGE.ToString()
            });
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(TREE_DETAILS_DEVICE_TYPES.POWER.ToString(), ref settings),
                Content = Resource.PowerWithUnit,
                Typ = TREE_DETAILS_DEVICE_TYPES.POWER,
                Key = TREE_DETAILS_DEVICE_TYPES.POWER.ToString()
            });
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(TREE_DETAILS_DEVICE_TYPES.DESCRIPTION.ToString(), ref settings),
                Content = Resource.Description,
                Typ = TREE_DETAILS_DEVICE_TYPES.DESCRIPTION,
                Key = TREE_DETAILS_DEVICE_TYPES.DESCRIPTION.ToString()
            });
            
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(TREE_DETAILS_DEVICE_TYPES.DESCRIPTION1.ToString(), ref settings),
                Content = Resource.Description1,
                Typ = TREE_DETAILS_DEVICE_TYPES.DESCRIPTION1,
                Key = TREE_DETAILS_DEVICE_TYPES.DESCRIPTION1.ToString()
            });
            
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(TREE_DETAILS_DEVICE_TYPES.DESCRIPTION2.ToString(), ref settings),
                Content = Resource.Description2,
                Typ = TREE_DETAILS_DEVICE_TYPES.DESCRIPTION2,
                Key = TREE_DETAILS_DEVICE_TYPES.DESCRIPTION2.ToString()
            });
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(TREE_DETAILS_DEVICE_TYPES.DESCRIPTION3.ToString(), ref settings),
                Content = Resource.Description3,
                Typ = TREE_DETAILS_DEVICE_TYPES.DESCRIPTION3,
                Key = TREE_DETAILS_DEVICE_TYPES.DESCRIPTION3.ToString()
            });
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(TREE_DETAILS_DEVICE_TYPES.AUTOPROCEDURE_NAME.ToString(), ref settings),
                Content = Resource.Autoprocedure,
                Typ = TREE_DETAILS_DEVICE_TYPES.AUTOPROCEDURE_NAME,
                Key = TREE_DETAILS_DEVICE_TYPES.AUTOPROCEDURE_NAME.ToString()
            });

            // Has neither Value nor Typ and is marked Ignore, like every summary entry below.
            DeviceCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(SETTING_TYPES.ATTACHMENTS.ToString(), ref settings),
                Content = Resource.Attachments,
                Ignore = true,
                Key = SETTING_TYPES.ATTACHMENTS.ToString()
            });


            // Created empty before the early return, so PAT2 reports get an empty list rather than
            // null, and the output methods' AddRange still works.
            SummaryCheckBoxs = new ObservableCollection<CheckBoxExtended>();
            if (raportPAT == RAPORT_TYPES.RAPORTPAT2)
              return;

            // Summary entries start unchecked when no stored value exists, except the inspector
            // entry below. Each label falls back to fixed English text when its resource string is
            // null or empty.
            SummaryCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueUnchecked(SETTING_TYPES.PRINTING_SUMMARY_SECTION_METER.ToString(), ref settings),
                Ignore = true,
                Content = string.IsNullOrEmpty(Resource.Meter) ? "Meter" : Resource.Meter,
                Key = SETTING_TYPES.PRINTING_SUMMARY_SECTION_METER.ToString()
            });
            SummaryCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueUnchecked(SETTING_TYPES.PRINTING_SUMMARY_INSPECTION_DATE_DUEDATE.ToString(), ref settings),
                Ignore = true,
                Content = string.IsNullOrEmpty(Resource.DateOfNextCalibration) ? "Date of next calibration" : Resource.DateOfNextCalibration,
                Key = SETTING_TYPES.PRINTING_SUMMARY_INSPECTION_DATE_DUEDATE.ToString()
            });
            // Uses CheckValueChecked, so this entry, labelled with the inspector text, starts
            // checked when no stored value exists.
            SummaryCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueChecked(SETTING_TYPES.PRINTING_SUMMARY_INSPECTION_BASIS.ToString(), ref settings),
                Ignore = true,
                Content = string.IsNullOrEmpty(Resource.Inspector) ? "Inspector" : Resource.Inspector,
                Key = SETTING_TYPES.PRINTING_SUMMARY_INSPECTION_BASIS.ToString()
            });
            SummaryCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueUnchecked(SETTING_TYPES.PRINTING_SUMMARY_PERMIT_ID.ToString(), ref settings),
                Ignore = true,
                Content = string.IsNullOrEmpty(Resource.PermitID) ? "Permit ID" : Resource.PermitID,
                Key = SETTING_TYPES.PRINTING_SUMMARY_PERMIT_ID.ToString()
            });
            SummaryCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueUnchecked(SETTING_TYPES.PRINTING_SUMMARY_PERMIT_DUEDATE.ToString(), ref settings),
                Ignore = true,
                Content = string.IsNullOrEmpty(Resource.ExpirationDateOfPermit) ? "Expiration date Of permit" : Resource.ExpirationDateOfPermit,
                Key = SETTING_TYPES.PRINTING_SUMMARY_PERMIT_DUEDATE.ToString()
            });
            SummaryCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueUnchecked(SETTING_TYPES.PRINTING_SUMMARY_CLIENT_EMAIL.ToString(), ref settings),
                Ignore = true,
                Content = string.IsNullOrEmpty(Resource.Email) ? "Email" : Resource.Email,
                Key = SETTING_TYPES.PRINTING_SUMMARY_CLIENT_EMAIL.ToString()
            });
            SummaryCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueUnchecked(SETTING_TYPES.PRINTING_SUMMARY_CLIENT_PHONE.ToString(), ref settings),
                Ignore = true,
                Content = string.IsNullOrEmpty(Resource.PhoneNumber) ? "Phone number" : Resource.PhoneNumber,
                Key = SETTING_TYPES.PRINTING_SUMMARY_CLIENT_PHONE.ToString()
            });
            SummaryCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueUnchecked(SETTING_TYPES.PRINTING_SUMMARY_STATEMENT_STAMP.ToString(), ref settings),
                Ignore = true,
                Content = string.IsNullOrEmpty(Resource.Stamp) ? "Stamp" : Resource.Stamp,
                Key = SETTING_TYPES.PRINTING_SUMMARY_STATEMENT_STAMP.ToString()
            });
            SummaryCheckBoxs.Add(new CheckBoxExtended
            {
                IsChecked = CheckValueUnchecked(SETTING_TYPES.PRINTING_REPORT_APPROVED_SIGNATURE.ToString(), ref settings),
                Ignore = true,
                Content = string.IsNullOrEmpty(Resource.Approved) ? "Approved" : Resource.Approved,
                Key = SETTING_TYPES.PRINTING_REPORT_APPROVED_SIGNATURE.ToString()
            });
        }

        /// <summary>
        /// Takes the first setting with the key and parses its Value; a missing setting, or a value
        /// that cannot be parsed, gives true. Example: a stored False gives false, no entry gives
        /// true, and text such as yes makes Convert.ToBoolean throw, which is logged and gives
        /// true.
        /// </summary>
        private bool CheckValueChecked(string key, ref List<Setting> setting)
        {
            try
            {
                var value = setting.Where(x => x.Key == key).FirstOrDefault();
                return value != null ? Convert.ToBoolean(value.Value) : true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "", true);
                return true;
            }
        }

        /// <summary>
        /// Does the same lookup, but a missing setting gives false; a value that cannot be parsed
        /// is logged and still gives true, as in CheckValueChecked. Example: no entry gives false,
        /// a stored True gives true, and a stored yes gives true after logging.
        /// </summary>
        private bool CheckValueUnchecked(string key, ref List<Setting> setting)
        {
            try
            {
                var value = setting.Where(x => x.Key == key).FirstOrDefault();
                return value != null ? Convert.ToBoolean(value.Value) : false;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "", true);
                return true;
            }
        }
        #endregion
    }
}
