/*
 * Builds the main window's view model. It creates the MainWindowModel, forwards its
 * SoftwareVersionChanged event as a property change, checks registration, then fills MenuPanels
 * with five panels of buttons. Each button starts as a title and an Action, which Panel turns into
 * a CustomMenuButton with the panel's shared icon and a command that ignores its parameter. The
 * tree view and sort buttons act on the currently selected tree, if there is one.
 */
using Database;
using DataTypes.Enums;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControl;
using MVVM.Interfaces;
using MVVM.Models;
using MVVM.Print;
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace MVVM.ViewModels
{
    /// <summary>
    /// The main window: the menu, one button for each job of MainWindowModel, the client's tree,
    /// the logged-in user and the program's version.
    /// </summary>
    public class MainWindowViewModel : ObservableObject
    {
        public MainWindowModel _mainWindowModel;

        public MainWindowViewModel()
        {
            _mainWindowModel = new MainWindowModel();
            // The handler is subscribed before CheckRegistration, so any SoftwareVersionChanged
            // raised from then on reaches bindings of SoftwareVersion.
            _mainWindowModel.SoftwareVersionChanged += (s, e) => OnPropertyChanged(nameof(SoftwareVersion));
            _mainWindowModel.CheckRegistration();
            InitMenu();
        }

        public MainWindowModel Model => _mainWindowModel;

        /// <summary>
        /// The value is not stored here; it is read from the model each time, which is why the
        /// event above only has to announce the property name.
        /// </summary>
        public string SoftwareVersion => _mainWindowModel.SoftwareVersion;

        public ObservableCollection<CustomMenuPanel> MenuPanels { get; } = new ObservableCollection<CustomMenuPanel>();

        private void InitMenu()
        {
            // Buttons appear in the order listed. The second argument is the style key of the icon
            // shared by every button of the panel.
            var client = Panel(Resource.Client, "Client",
                (Resource.New, (Action)_mainWindowModel.CreateNewClient),
                (Resource.Change, _mainWindowModel.ChangeClient),
                (Resource.Search, _mainWindowModel.OpenSearchDialog),
                (Resource.Merge, _mainWindowModel.ShowMergeDevice),
                (Resource.Move, _mainWindowModel.ShowMoveDevice));
            var exchange = Panel(Resource.Import + " / " + Resource.Export, "Exchange",
                (Resource.Import, (Action)_mainWindowModel.ImportClient),
                (Resource.Export, _mainWindowModel.ExportClient),
                (Resource.Export + " DB", _mainWindowModel.ExportData),
                (Resource.Export + " XLS", _mainWindowModel.OpenExportXLSWindow),
                (Resource.Meter + " >", _mainWindowModel.OpenTelbetorReaderWindow),
                (Resource.Meter + " <", _mainWindowModel.SendStructureToMeter),
                ("PATplus", _mainWindowModel.ExportDataFromPatPlus),
                (Resource.Backup, () => _mainWindowModel.CreateBackupDB()),
                (Resource.Restore, _mainWindowModel.RestoreDB));
            // Each report button's caption is read from its setting now, while the menu is built.
            // On a click, Print reads the same setting again and passes it to ShowPrint together
            // with a new report object and the matching RAPORT_TYPES value. Stamp and ID both open
            // ShowPrintBarcodeLabel, with a new Label or a new Barcode.
            var print = Panel(Resource.PATReport, "Print",
                (ReportName(SETTING_TYPES.GeneralReportName), () => Print(SETTING_TYPES.GeneralReportName, new GeneralRaport(), RAPORT_TYPES.None)),
                (ReportName(SETTING_TYPES.DetailReportName), () => Print(SETTING_TYPES.DetailReportName, new DetailRaport(), RAPORT_TYPES.None)),
                (ReportName(SETTING_TYPES.PATReportName), () => Print(SETTING_TYPES.PATReportName, new PatRaport(), RAPORT_TYPES.PAT)),
                (ReportName(SETTING_TYPES.PATReportName2), () => Print(SETTING_TYPES.PATReportName2, new PATRaport2(), RAPORT_TYPES.RAPORTPAT2)),
                (ReportName(SETTING_TYPES.SummaryReportName), () => Print(SETTING_TYPES.SummaryReportName, new SummaryRaport(), RAPORT_TYPES.None)),
                (Resource.Stamp, () => _mainWindowModel.ShowPrintBarcodeLabel(new Label(), Resource.Stamp)),
                (Resource.ID, () => _mainWindowModel.ShowPrintBarcodeLabel(new Barcode(), Resource.ID)));
            var settings = Panel(Resource.Settings, "Settings",
                (Resource.Persons, (Action)_mainWindowModel.ShowPersons),
                (Resource.Meters, _mainWindowModel.ShowMeters),
                (Resource.AccountSettings, _mainWindowModel.ShowAccountSettings),
                (Resource.Settings, _mainWindowModel.ShowSettings),
                (Resource.Schedule, _mainWindowModel.ShowSchedule),
                (Resource.Help, _mainWindowModel.CheckForInternetConnectivity),
                (Resource.Update, _mainWindowModel.CheckProgramVersion),
                (Resource.RegisteredFor, _mainWindowModel.Registration),
                (Resource.ProgramVersion, _mainWindowModel.OpenAboutProgram),
                (Resource.Cancel, _mainWindowModel.Exit));
            var view = Panel(Resource.Object, "ObjectFull",
                (Resource.ID, (Action)(() => ShowTreeView(TREE_VIEW_TYPES.ONLY_ID))),
                (Resource.Name, () => ShowTreeView(TREE_VIEW_TYPES.ONLY_NAME)),
                (Resource.ID + " / " + Resource.Name, () => ShowTreeView(TREE_VIEW_TYPES.BOTH)),
                (Resource.ID + " \u2193", () => SortTree(SORT_TREE_ELEMENTS_TYPE.BY_ID)),
                (Resource.Name + " \u2193", () => SortTree(SORT_TREE_ELEMENTS_TYPE.BY_NAME)),
                (Resource.Object + " \u2193", () => SortTree(SORT_TREE_ELEMENTS_TYPE.FIRST_OBJECTS_FIRST)));
            // The order of this array is the order of the panels in the menu.
            foreach (var panel in new[] { client, exchange, print, settings, view })
                MenuPanels.Add(panel);
        }

        /// <summary>
        /// The params tuples let each caller list its buttons inline; an empty list gives a visible
        /// panel with no buttons.
        /// </summary>
        private CustomMenuPanel Panel(string title, string icon, params (string Content, Action Action)[] buttons)
        {
            // Every panel starts visible.
            var panel = new CustomMenuPanel(title) { IsVisable = true };
            foreach (var button in buttons)
            {
                // The action is copied into a local so that each command lambda calls its own
                // button's action.
                Action action = button.Action;
                panel.ButtonList.Add(new CustomMenuButton
                {
                    Content = button.Content,
                    ToolTip = button.Content,
                    GeometryIcon = StyleResourceDictionary._styles[icon] as Geometry,
                    CommandAction = new RelayCommand<object>(x => action())
                });
            }
            return panel;
        }

        /// <summary>
        /// Returns null when the setting is missing, because of the ?. on the lookup.
        /// </summary>
        private static string ReportName(SETTING_TYPES reportName)
        {
            return DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(reportName)?.Value;
        }

        private void Print(SETTING_TYPES reportName, IPrintRaport report, RAPORT_TYPES type)
        {
            // The title is read again on each click, so the report prints under the setting's
            // current value even if the button caption was built from an older one.
            _mainWindowModel.ShowPrint(ReportName(reportName), report, type);
        }

        private void ShowTreeView(TREE_VIEW_TYPES type)
        {
            // SelectedTreeViewModel may be null, and the ?. then skips the call, so the button
            // does nothing.
            _mainWindowModel.SelectedTreeViewModel?._treeModel.ShowTreeView(type);
        }

        private void SortTree(SORT_TREE_ELEMENTS_TYPE type)
        {
            // As in ShowTreeView, nothing happens when no tree view model is selected.
            _mainWindowModel.SelectedTreeViewModel?._treeModel.UpdateSortTreeElementByTypeSetting(type);
        }
    }
}
