/*
 * Fills the shared PAT report in VariablesMVVM.OISR from welder data, prints it, and builds the
 * header, QR and barcode images it shows. SetValues loads the per-welder data for
 * Database.PATConfiguration.welderId and registers main statistics and weld information in
 * mainDictionaryWizualization. It also reads the optional shot-weld JSON and the oil report file
 * from the temp folder. HandleData then fills each report collection through CheckProperty, which
 * looks values up by key substring in that dictionary. After that it builds the DASL save data,
 * trims empty grid rows and sends the rendered document to the printer. SetValues writes header
 * data into VariablesMVVM.OISR, so that report must exist before it runs, and HandleData reads the
 * fields SetValues fills.
 */
namespace MVVM.Print
{
    using Database;
    using DataTypes;
    using MVVM.Interfaces;
    using MVVM.Models;
    using MVVM.Reports;
    using QRCoder;
    using SATOEngine;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    partial class PATRaport2 : PrintMain, IPrintRaport
    {


        /// <summary>
        /// Builds a separate report in the current language and initializes it from the shared
        /// report object; the new instance is held only in a local variable.
        /// </summary>
        public void CreateRaport()
        {
            WynikPAT temp = new WynikPAT(NastawyGlowne.currentLanguage);
            temp.InitializeDocument2(VariablesMVVM.OISR);
        }
        #region main dictionaty wizualizaton





        /// <summary>
        /// Returns the value of the first dictionary entry whose Key contains the given text, so
        /// 'Result' also matches 'PATData_Main.WeldInformations.Result'. Unlike TryGetValue it does
        /// not mark the entry visible and does not handle a miss: with no match FirstOrDefault
        /// yields null, and reading Details from it throws NullReferenceException.
        /// </summary>
        dynamic GetValue(string buildKeyOfValue)
        {


            var selectedObjects = WynikPAT.mainDictionaryWizualization.Values
            .Where(x => x.Key.Contains(buildKeyOfValue));


            return selectedObjects.FirstOrDefault().Details.Value;
        }

        /// <summary>
        /// Uses the same substring lookup as GetValue but returns null when nothing matches, and on
        /// a match sets ShowInUI so the entry is shown. A found entry whose value is null looks the
        /// same as a miss to callers, and CheckProperty relies on that null to try a second key and
        /// then a type default.
        /// </summary>
        dynamic TryGetValue(string buildKeyOfValue)
        {
            var selectedObjects = WynikPAT.mainDictionaryWizualization.Values
            .Where(x => x.Key.Contains(buildKeyOfValue)).FirstOrDefault();

            if (selectedObjects != null)
            {
                selectedObjects.ShowInUI = true;
            }
            else
            {
                return null;
            }
            

            return selectedObjects.Details.Value;
        }
        #endregion
        #region DataOis

        /// <summary>
        /// Filled by SetValues and read afterwards by SetDictionaryForDasl and HandleData, which
        /// check only shootWeld and oilReports for null.
        /// </summary>
        private WynikPAT.dataOIS dataOis = null;
        /// <summary>
        /// Null when SetValues gets no JSON; HandleData then skips all shot-weld tables, charts and
        /// summary rows.
        /// </summary>
        DataShutdownWeldProgram shootWeld = null;
        MVVM.Reports.WynikPAT.DaslSave daslSave = null;
        DataOilReports oilReports = null;
        ObservableCollection<SlaveData> slaveData = null;
        DtGlobal myClassGlobal = null;
        DataWelderError myClassError = null;
        PATData_Main patData_Main = null;
        #endregion
        /// <summary>
        /// Replaced with a new instance on each SetValues call.
        /// </summary>
        WynikPAT WynikPAT;
        /// <summary>
        /// Loads all welder data and prepares the lookup dictionary that CheckProperty reads.
        /// jsonFile is handed to DataShutdownWeldProgram.Deserialize and only its first result is
        /// used; null means there is no shot weld.
        /// </summary>
        void SetValues(string jsonFile)
        {
            WynikPAT = new WynikPAT(NastawyGlowne.currentLanguage);
            // Runs before any welder data is loaded; it writes header fields and PAS codes into
            // VariablesMVVM.OISR, so that report must already exist.
            HandleWithHeader();
            DataWelderError myClassError = new DataWelderError(Database.PATConfiguration.welderId);
            myClassGlobal = new DtGlobal(Database.PATConfiguration.welderId);
            dataOis = new WynikPAT.dataOIS(Database.PATConfiguration.welderId);
            daslSave = new WynikPAT.DaslSave(Database.PATConfiguration.welderId);

            slaveData = new ObservableCollection<SlaveData>();
            slaveData.Add(new SlaveData(Database.PATConfiguration.welderId));

            patData_Main = new PATData_Main(Database.PATConfiguration.welderId);
            // Load fills the stat and weld information collections that are iterated just below.
            patData_Main.Load(Database.PATConfiguration.welderId);

            // Keys get the prefix 'PATData_Main.StatInformations.' or
            // 'PATData_Main.WeldInformations.' so that CheckProperty's substring lookups for keys
            // such as 'PATData_Main.WeldInformations.Result' find these entries.
            foreach (var item in patData_Main.PatDataStatInformations)
            {
                WynikPAT.mainDictionaryWizualization.Add("PATData_Main.StatInformations." + item.Value.Key, item.Value);
            }
            foreach (var item in patData_Main.PatDataWeldInformations)
            {
                WynikPAT.mainDictionaryWizualization.Add("PATData_Main.WeldInformations." + item.Value.Key, item.Value);
            }

            myClassGlobal.SetLanguage();
            slaveData[0].SetLanguage(NastawyGlowne.currentLanguage);
            // daslSave gets the fixed language index 4 rather than currentLanguage.
            daslSave.SetLanguage(4);

            int i = 0;

            var backingStore = slaveData[0].WeldedSignalForChart;

            // Wraps each chart signal in a new Signal with the same Key, ShowInUI and
            // Details.Value. dataOis.signalsProfile therefore gets its own collection, while the
            // point lists stay the same objects.
            var convertedList = new System.Collections.ObjectModel.ObservableCollection<Signal<List<DataTypes.ChartPoints>>>(
                backingStore.Select(item => new Signal<List<DataTypes.ChartPoints>>
                {
                    Details = { Value = item.Details.Value },
                    Key = item.Key,
                    ShowInUI = item.ShowInUI
                })
            );

            dataOis.signalsProfile = convertedList;
            i++;
            dataOis.UPSProfile = Database.PATConfiguration.UPSType;
            // With a shot-weld file, the first deserialized program is kept and its Uweld
            // measurements are rewrapped the same way as the chart signals; HandleData later
            // renames the first of them.
            if (jsonFile != null)
            {
                shootWeld = DataShutdownWeldProgram.Deserialize(jsonFile)[0];
                var backingStore2 = shootWeld.UweldMeasurements;

                var convertedList2 = new System.Collections.ObjectModel.ObservableCollection<Signal<List<DataTypes.ChartPoints>>>(
                    backingStore2.Select(item => new Signal<List<DataTypes.ChartPoints>>
                    {
                        Details = { Value = item.Details.Value },
                        Key = item.Key,
                        ShowInUI = item.ShowInUI
                    })
                );
                shootWeld.UweldSignalForChart = convertedList2;
                shootWeld.Error.SetLanguage(NastawyGlowne.currentLanguage);
            }
            else
            {
                shootWeld = null;
            }

            // The oil report is always read from reportData.json in the temp folder, and the
            // result is indexed at 0, so Deserialize must return at least one report.
            string jsonFile2 = System.IO.Path.GetTempPath() + "/" + "reportData.json";
            oilReports = DataOilReports.Deserialize(jsonFile2)[0];
        }
        /// <summary>
        /// Builds the data that HandleData hands to daslSave: zone signal entries in
        /// dictionaryweldSignal, head values, and labelled statistics in dictionaryweld. It uses
        /// the slave data and patData_Main loaded by SetValues.
        /// </summary>
        void SetDictionaryForDasl()
        {
            #region slave convert ObjeservableCollection to Signal

            var backingStore = slaveData[0].WeldedSignalForChart;

            // The source values come from each item's Signal property here, unlike the rewrap in
            // SetValues, which reads the item directly.
            var convertedList = new System.Collections.ObjectModel.ObservableCollection<Signal<List<DataTypes.ChartPoints>>>(
                backingStore.Select(item => new Signal<List<DataTypes.ChartPoints>>
                {
                    Details = { Value = item.Signal.Details.Value },
                    Key = item.Signal.Key,
                    ShowInUI = item.Signal.ShowInUI
                })
            );
            foreach (Signal<List<DataTypes.ChartPoints>> item in convertedList)
            {
                // ToList takes a snapshot, so entries can be added to dictionaryweldSignal inside
                // the loop; adding to a collection while enumerating it would fail. Each entry
                // whose value Key equals the chart signal's Key adds that signal under
                // 'zone_<key>.signal', so key '3' gives 'zone_3.signal'.
                foreach (var keyvaluePair in dataOis.dictionaryweldSignal.ToList())
                {
                    if (keyvaluePair.Value.Key == item.Key)
                    {
                        dataOis.dictionaryweldSignal.Add("zone_" + keyvaluePair.Key + ".signal", item);
                    }
                }
            }
            // The three head values are copied both onto dataOis and onto its Weldings object.
            dataOis.Whead0 = slaveData[0].Whead0;
            dataOis.Whead1 = slaveData[0].Whead1;
            dataOis.Whead2 = slaveData[0].Whead2;

            dataOis.Weldings.Whead0 = slaveData[0].Whead0;
            dataOis.Weldings.Whead1 = slaveData[0].Whead1;
            dataOis.Weldings.Whead2 = slaveData[0].Whead2;
            // Each statistic is stored with a translated label as its Key and ShowInUI set. Counts
            // are cast to int, TotalWeldingLenght keeps its value as read, and Result is cast to
            // string.
            dataOis.dictionaryweld.Add("PATData_Main.StatInformations.TotalWorkingHours", new Signal<dynamic>() { Details = { Value = new Value((int)patData_Main.PatDataStatInformations["TotalWorkingHours"].Details.Value) }, Key = Database.PATConfiguration.languagePATHandler["utils_hmilabels_descriptions_4"], ShowInUI = true });
            dataOis.dictionaryweld.Add("PATData_Main.StatInformations.TotalWeldingTimes", new Signal<dynamic>() { Details = { Value = new Value((int)patData_Main.PatDataStatInformations["TotalWeldingTimes"].Details.Value) }, Key = Database.PATConfiguration.languagePATHandler["utils_hmilabels_descriptions_5"], ShowInUI = true });
            dataOis.dictionaryweld.Add("PATData_Main.StatInformations.TotalArcTimes", new Signal<dynamic>() { Details = { Value = new Value((int)patData_Main.PatDataStatInformations["TotalArcTimes"].Details.Value) }, Key = Database.PATConfiguration.languagePATHandler["utils_hmilabels_descriptions_6"], ShowInUI = true });
            dataOis.dictionaryweld.Add("PATData_Main.StatInformations.TotalNumOfCycles", new Signal<dynamic>() { Details = { Value = new Value((int)patData_Main.PatDataStatInformations["TotalNumOfCycles"].Details.Value) }, Key = Database.PATConfiguration.languagePATHandler["utils_hmilabels_descriptions_7"], ShowInUI = true });
            dataOis.dictionaryweld.Add("PATData_Main.StatInformations.TotalWeldingLenght", new Signal<dynamic>() { Details = { Value = new Value(patData_Main.PatDataStatInformations["TotalWeldingLenght"].Details.Value) }, Key = Database.PATConfiguration.languagePATHandler["utils_hmilabels_descriptions_11"], ShowInUI = true });
            dataOis.dictionaryweld.Add("PATData_Main.StatInformations.TotalNumOfFalstarts", new Signal<dynamic>() { Details = { Value = new Value((int)patData_Main.PatDataStatInformations["TotalNumOfFalstarts"].Details.Value) }, Key = Database.PATConfiguration.languagePATHandler["utils_hmilabels_descriptions_8"], ShowInUI = true });
            dataOis.dictionaryweld.Add("PATData_Main.WeldInformations.Result", new Signal<dynamic>() { Details = { Value = new Value((string)patData_Main.PatDataWeldInformations["Result"].Details.Value) }, Key = Database.PATConfiguration.languagePATHandler["utils_hmilabels_descriptions_9"], ShowInUI = true });

            #endregion

            // Chart signals from dictionaryweldSignalForChart are added to dictionaryweld under
            // the same 'zone_<key>.signal' key pattern.
            foreach (var keyvaluePair in dataOis.dictionaryweldSignalForChart)
            {
                dataOis.dictionaryweld.Add("zone_" + keyvaluePair.Key + ".signal", keyvaluePair.Value);
            }
        }
        /// <summary>
        /// One Complete object per instance, filled and reassigned on each HandleData call. Content
        /// that is not overwritten stays, so ShotWeld signals from an earlier call remain when a
        /// later call has no shot weld.
        /// </summary>
        WynikPAT.DaslSave.Complete CompleteData = new WynikPAT.DaslSave.Complete();
        /// <summary>
        /// Fills each item of a report collection. It translates the item's Key to a label, then
        /// looks up the value by '&lt;runtime type name of classObject&gt;.&lt;value key&gt;' and,
        /// failing that, by the value key alone. For example, with a type named Info1 and key
        /// 'Serial' it tries 'Info1.Serial' and then 'Serial'. The found value is then converted
        /// according to the item's type or key.
        /// </summary>
        void CheckProperty(DataTypes.MixedCollection _collection, WynikPAT.MainDictionaryWizualization classObject)
        {
            dynamic getValue = null;
            foreach (var item in _collection)
            {
                // item.Key is overwritten with its translation, while the lookups below use
                // item.Value.Key, which stays unchanged.
                item.Key = Database.PATConfiguration.languagePATHandler[item.Key];
                getValue = TryGetValue($"{classObject.GetType().Name}.{item.Value.Key}");
                if (getValue == null)
                {
                    getValue = TryGetValue(item.Value.Key);
                }
                // When no value is found, a type default is stored: false, 0, 0.0 or an empty
                // string. For a chart signal collection, each signal instead gets a single point
                // with time 0 and temperature 0.
                if (getValue == null)
                {
                    if (item.Value is BoolSignal)
                    {
                        getValue = false;
                    }
                    else if (item.Value is IntSignal)
                    {
                        getValue = 0;
                    }
                    else if (item.Value is FloatSignal)
                    {
                        getValue = 0.0;
                    }
                    else if (item.Value is StringSignal)
                    {
                        getValue = "";
                    }
                    else if (item.Value is ObservableCollection<Signal<List<ChartPoints>>>)
                    {
                        foreach (Signal<List<ChartPoints>> signal in item.Value)
                        {
                            signal.Details.Value = new List<ChartPoints>();

                            signal.Details.Value.Add(new ChartPoints
                            {
                                Temperature = 0,
                                Time = 0,
                            });
                        }


                    }
                    else
                    {
                        getValue = "";
                    }

                    item.Details.Value = getValue;
                    // continue skips the conversions below, which all assume a found value.
                    continue;
                }

                // Date values are stored one day earlier than the value read.
                if (item.Value is DateSignal)
                {
                    item.Details.Value = getValue.AddDays(-1);
                }
                else if (item.Value.Key == "PATData_Main.WeldInformations.Result" || item.Value.Key == "PATData_Main.WeldInformations.Diagnostic")
                {
                    // Result and Diagnostic both get label 9 as their key. The stored text is the
                    // part after the first '_', so 'A_F_B' gives 'F'. Text without '_' makes Split
                    // return one part, and index 1 then throws IndexOutOfRangeException.
                    item.Key = Database.PATConfiguration.languagePATHandler["utils_hmilabels_descriptions_9"];
                    item.Details.Value = ((string)getValue).Split('_')[1];
                    // For Result only, 'F' maps to label 179 and any other value maps to label
                    // 178.
                    if (item.Value.Key == "PATData_Main.WeldInformations.Result")
                    {
                        if (item.Details.Value == "F")
                        {
                            item.Details.Value = Database.PATConfiguration.languagePATHandler["utils_hmilabels_descriptions_179"];
                        }
                        else
                        {
                            item.Details.Value = Database.PATConfiguration.languagePATHandler["utils_hmilabels_descriptions_178"];
                        }
                    }
                }
                else if (item.Value.Key == "PATData_Main.WeldInformations.Counter")
                {
                    // Counter text keeps the part after the first ';', so 'x;12;y' gives '12'; the
                    // text must contain a ';'.
                    item.Details.Value = ((string)getValue).Split(';')[1];
                }
                else if (item.Value.Key == "language()")
                {

                }
                else
                {
                    // Items keyed 'language()' keep the value already in them; every other key
                    // takes the found value unchanged.
                    item.Details.Value = getValue;
                }




            }
        }
        /// <summary>
        /// Used for the header. Unlike the other overload it uses GetValue, so each item's value
        /// key must match an entry or a NullReferenceException is thrown, and it never marks
        /// entries visible.
        /// </summary>
        void CheckProperty(DataTypes.MixedCollection _collection, string get)
        {
            dynamic getValue = null;
            // Only the entry named 'Key' is translated, and its value is replaced, not its key.
            if (_collection.ContainsKey("Key"))
            {
                _collection["Key"].Details.Value = Database.PATConfiguration.languagePATHandler[_collection["Key"].Details.Value];
            }
            foreach (var item in _collection)
            {
                getValue = GetValue(item.Value.Key);

                if (item.Value is DateSignal)
                {
                    item.Details.Value = getValue.AddDays(-1);
                }
                else
                {
                    item.Details.Value = getValue;
                }
            }
        }
        #region Report
        /// <summary>
        /// Completes and prints the report in a fixed order: resolve the collections, initialize
        /// the document, attach the DASL data, add the program tables, run InitializePart2, trim
        /// empty rows, delete old PDF files and print. It depends on the fields set by SetValues
        /// and on dataBaseSourceData.
        /// </summary>
        public void HandleData(DataRow inDataRow)
        {
            // The report filled by SetValues is kept, and a new one is built only when none exists.
            if (VariablesMVVM.OISR == null)
            {
                VariablesMVVM.OISR = new MVVM.Reports.WynikPAT(NastawyGlowne.currentLanguage);
            }

            #region header
            {
                // Header values are looked up with GetValue, so every header key must be present
                // in the dictionary.
                CheckProperty(dataBaseSourceData.header, "Key");
            }

            #endregion
            #region  Info1PAT
            {
                // mainDictionaryWizualization["Info1"] is passed so that its type name prefixes
                // the lookup keys.
                CheckProperty(dataBaseSourceData.Info1PAT.info1Pat, WynikPAT.mainDictionaryWizualization["Info1"]);
            }
            #endregion
            #region welding summary
            {
                // All three summary tables use the same prefix object.
                CheckProperty(dataBaseSourceData.weldingsummary.weldingsummaryTables[0].intSignal, WynikPAT.mainDictionaryWizualization["weldingsummaryTables"]);
                CheckProperty(dataBaseSourceData.weldingsummary.weldingsummaryTables[1].intSignal, WynikPAT.mainDictionaryWizualization["weldingsummaryTables"]);
                CheckProperty(dataBaseSourceData.weldingsummary.weldingsummaryTables[2].intSignal, WynikPAT.mainDictionaryWizualization["weldingsummaryTables"]);
            }
            #endregion

            #region statinformation
            {

            }
            #endregion
            #region wield information
            {
                CheckProperty(dataBaseSourceData.WeldingInformation.weldInformation, WynikPAT.mainDictionaryWizualization["WeldingInformation"]);

            }
            #endregion

            // The document is initialized only after every collection above holds its resolved
            // value.
            VariablesMVVM.OISR.InitializeDocument2(dataBaseSourceData);

            // DASL data is built after the document and then assigned to OISR together with
            // CompleteData. CompleteData carries the main PAT data and welding signals, plus
            // shot-weld signals when a shot weld exists.
            SetDictionaryForDasl();
            daslSave.DataOIS = dataOis;
            CompleteData.EquipmentManagement.patData_Main = patData_Main;
            CompleteData.OscSignals.WeldingSignals.signals = slaveData[0].weldingSignals;
            if (shootWeld != null)
                CompleteData.OscSignals.ShotWeld.signals = shootWeld.shotWeldingSignals;
            daslSave.Complete = CompleteData;
            VariablesMVVM.OISR.daslSave = daslSave;
            // Shot-weld issue lists become program tables. The first Uweld chart signal is renamed
            // 'shotWelding_1' and copied into the report's chart signal, so UweldSignalForChart
            // must have at least one entry.
            if (shootWeld != null)
            {
                foreach (var item in shootWeld.Error.IssueLists)
                {
                    VariablesMVVM.OISR.listOfCompleteProgram.Add(new Signal<ObservableCollection<SlaveDataGrid>>
                    {
                        Key = item.Key,
                        Details = { Value = item.Details.Value }
                    });
                }


                shootWeld.UweldSignalForChart[0].Key = "shotWelding_1";
                VariablesMVVM.OISR.shootWeldSignalToChart.Key = shootWeld.UweldSignalForChart[0].Key;
                VariablesMVVM.OISR.shootWeldSignalToChart.Details.Value = shootWeld.UweldSignalForChart[0].Details.Value;

                MVVM.Reports.WynikPAT.ResultsShotWeld resultsShotWeld = new MVVM.Reports.WynikPAT.ResultsShotWeld();
                // Set returns summary rows built from the zones; the loop below fills the row
                // whose key contains each measurement's key.
                var temporyobject = resultsShotWeld.Set(VariablesMVVM.OISR, VariablesMVVM.OISR.shootWeldSignalToChart, shootWeld.GetZonesLists(), shootWeld);
                var _uconstLimits = shootWeld.ListUconstLimits;

                dynamic getValue = null;
                int iterationNumer = 0;
                foreach (var item in shootWeld.UweldMeasurements)
                {
                    string buildKeyOfValue = item.Key.ToString();
                    // Rows with no matching key are skipped. A match gets the measurement as text
                    // and the limit entry whose key contains '<key>_Limit' (for key 'U1',
                    // 'U1_Limit'), or null if there is none.
                    getValue = temporyobject.Details.Value.Where(x => x.Details.Key.Contains(buildKeyOfValue)).FirstOrDefault();
                    if (getValue == null)
                        continue;
                    getValue.actualResult = item.Details.Value.ToString();

                    getValue.limit = _uconstLimits.Where(x => x.Details.Key.Contains(buildKeyOfValue + "_Limit")).FirstOrDefault();

                    ++iterationNumer;
                }
                // The filled rows become the shot-weld summary, which case 0 of the trimming below
                // also checks.
                VariablesMVVM.OISR.shootWeldSummary.Details.Value = temporyobject.Details.Value;
            }


            // Oil reports are appended after the shot-weld issue tables, so the program tables
            // follow this order.
            if (oilReports != null)
            {
                foreach (var item in oilReports.ReportList)
                {
                    VariablesMVVM.OISR.listOfCompleteProgram.Add(new Signal<ObservableCollection<SlaveDataGrid>>
                    {
                        Key = item.Key,
                        Details = { Value = item.Details.Value }
                    });
                }
            }


            // InitializePart2 must run before the lookups below, which expect it to have produced
            // the named tables.
            VariablesMVVM.OISR.InitializePart2();
            #region checking and deleting empty rows

            // Each lookup dereferences FirstOrDefault directly, so every named table must exist or
            // a NullReferenceException is thrown. A table whose value is null is allowed and is
            // skipped later.
            List<SlaveDataGrid> listGraphicArray = VariablesMVVM.OISR.listOfCompleteProgram.Where(x => x.Key == "REPORTS.Graph").FirstOrDefault().Details.Value;
            List<SlaveDataGrid> listChanges = VariablesMVVM.OISR.listOfCompleteProgram.Where(x => x.Key == "REPORTS.Changes").FirstOrDefault().Details.Value;
            List<SlaveDataGrid> listErrors = VariablesMVVM.OISR.listOfCompleteProgram.Where(x => x.Key == "REPORTS.Issue").FirstOrDefault().Details.Value;
            List<SlaveDataGrid> listCompleteProgram = VariablesMVVM.OISR.listOfCompleteProgram.Where(x => x.Key == "REPORTS.CompleteProgram").FirstOrDefault().Details.Value;
            List<SlaveDataGrid> listShotWeldProgram = VariablesMVVM.OISR.listOfCompleteProgram.Where(x => x.Key == "ShotWeldProgram").FirstOrDefault().Details.Value;
            List<SlaveDataGrid> listShotWeldProgramSignals = VariablesMVVM.OISR.listOfCompleteProgram.Where(x => x.Key == "ShotWeldProgramSignals").FirstOrDefault().Details.Value;
            List<WynikPAT.KeyValue> KeyValuesGraphicArray = VariablesMVVM.OISR.listOfCompleteProgramChannel1.Where(x => x.Key == "CompleteProgramGraphic").FirstOrDefault().Details.Value;
            List<List<string>> KeyValuesCompleteProgram = VariablesMVVM.OISR.listOfCompleteProgramChannel1.Where(x => x.Key == "listOfCompleteProgram").FirstOrDefault().Details.Value;
            List<List<string>> KeyValuesHistory = VariablesMVVM.OISR.listOfCompleteProgramChannel1.Where(x => x.Key == "History").FirstOrDefault().Details.Value;
            List<string> KeyGraphHeader = VariablesMVVM.OISR.listOfCompleteProgramChannel1.Where(x => x.Key == "GraphHeader").FirstOrDefault().Details.Value;
            // The array index selects the emptiness rule in the switch below; index 4 is null and
            // is skipped by the null check.
            List<SlaveDataGrid>[] dataGridToDelete = { listGraphicArray, listChanges, listErrors, listCompleteProgram, null, listShotWeldProgram, listShotWeldProgramSignals };
            #region Deleting ListGraphic at proper index - YEL caused by error!
            // Null shot channels become empty strings, and actual-program channels are set from
            // the first channel entry.
            if (listGraphicArray != null)
                foreach (var item in listGraphicArray)
                {
                    if (item.ShotProgram != null)
                        if (item.ShotProgram.Channel == null)
                        {
                            item.ShotProgram.Channel = "";
                        }
                    // ActualProgram.Details must be a List<object> whose index 2 is a string[].
                    // The channel is taken from its first element when the array has one.
                    if (item.ActualProgram != null && item.ActualProgram.Details != null)
                    {
                        string[] channels = (string[])((List<object>)item.ActualProgram.Details)[2];
                        if (channels.Length > 0)
                            item.ActualProgram.Channel = channels[0];
                    }

                }
            #endregion
            // Both columns of reportTable[4] have their row counts overwritten for each list
            // processed, so the final counts come from the last non-null list.
            GridColumnGrouping firstColoumn = VariablesMVVM.OISR.reportTable[4].Columns[0];
            GridColumnGrouping secindColoumn = VariablesMVVM.OISR.reportTable[4].Columns[1];
            int savedLength = 0;
            if (dataGridToDelete != null)
            {
                for (int i = 0; i < dataGridToDelete.Length; i++)
                {
                    savedLength = 0;

                    int length = 0;
                    if (dataGridToDelete[i] == null)
                        continue;
                    length = dataGridToDelete[i].Count();
                    // savedLength counts the items seen. An item with content hits continue and
                    // skips the rest. An item judged empty sets both row counts to savedLength,
                    // and if it is also the last item the whole list is cleared. With three items
                    // and an empty last item, the list is cleared and the counts end at 3 - 0 = 3;
                    // if the last item has content, they end at 3 - 3 = 0.
                    foreach (var item in dataGridToDelete[i].ToList())
                    {
                        savedLength++;
                        if (item.ActualProgram == null)
                            continue;
                        if (item.ActualProgram.Details == null)
                            continue;
                        // continue inside this switch moves to the next item of the foreach, while
                        // break falls through to the row-count update below.
                        switch (i)
                        {

                            case 0:
                                // Graph rows count as content whenever a shot-weld summary exists,
                                // or when the string[] at index 2 or 3 of Details is non-empty.
                                if (VariablesMVVM.OISR.shootWeldSummary.Details.Value.Count > 0)
                                {
                                    continue;
                                }
                                if (((string[])((List<object>)item.ActualProgram.Details)[2]).Length > 0)
                                {
                                    continue;
                                }
                                if (((string[])((List<object>)item.ActualProgram.Details)[3]).Length > 0)
                                {
                                    continue;
                                }

                                break;
                            case 1:
                                // Change rows have content when index 1 of Details holds a
                                // non-null string.
                                if (((string)((List<object>)item.ActualProgram.Details)[1]) != null)
                                {
                                    continue;
                                }
                                break;
                            case 2:
                                // Issue rows have content when any of indexes 1 to 4 holds a
                                // non-null string.
                                if (((string)((List<object>)item.ActualProgram.Details)[1]) != null)
                                {
                                    continue;
                                }
                                if (((string)((List<object>)item.ActualProgram.Details)[2]) != null)
                                {
                                    continue;
                                }
                                if (((string)((List<object>)item.ActualProgram.Details)[3]) != null)
                                {
                                    continue;
                                }
                                if (((string)((List<object>)item.ActualProgram.Details)[4]) != null)
                                {
                                    continue;
                                }
                                break;
                            case 3:
                                // Complete-program rows have content when any of indexes 1 to 7
                                // holds a non-null string.
                                if (((string)((List<object>)item.ActualProgram.Details)[1]) != null)
                                {
                                    continue;
                                }
                                if (((string)((List<object>)item.ActualProgram.Details)[2]) != null)
                                {
                                    continue;
                                }
                                if (((string)((List<object>)item.ActualProgram.Details)[3]) != null)
                                {
                                    continue;
                                }
                                if (((string)((List<object>)item.ActualProgram.Details)[4]) != null)
                                {
                                    continue;
                                }
                                if (((string)((List<object>)item.ActualProgram.Details)[5]) != null)
                                {
                                    continue;
                                }
                                if (((string)((List<object>)item.ActualProgram.Details)[6]) != null)
                                {
                                    continue;
                                }
                                if (((string)((List<object>)item.ActualProgram.Details)[7]) != null)
                                {
                                    continue;
                                }
                                break;
                            case 5:
                                // Shot-weld rows with no ShotProgram count as empty; otherwise
                                // index 0 of ShotProgram.Details decides.
                                if (item.ShotProgram == null)
                                    break;
                                if (((string)((List<object>)item.ShotProgram.Details)[0]) != null)
                                {
                                    continue;
                                }

                                break;
                            case 6:
                                if (item.ShotProgram == null)
                                    break;
                                if (((string)((List<object>)item.ShotProgram.Details)[0]) != null)
                                {
                                    continue;
                                }

                                break;


                            default:
                                // Not reached with the array above, whose only other index, 4, is
                                // null; it would end HandleData before printing.
                                return;
                        }
                        secindColoumn.NumberOfRows = savedLength;
                        firstColoumn.NumberOfRows = savedLength;
                        if (savedLength == length)
                            dataGridToDelete[i].Clear();
                    }
                    // After the pass, length is 0 if the list was cleared and equals savedLength
                    // otherwise, so the counts end at savedLength or at 0.
                    length = dataGridToDelete[i].Count();
                    secindColoumn.NumberOfRows = savedLength - length;
                    firstColoumn.NumberOfRows = savedLength - length;
                }
            }
            // Graphic key-value lists with fewer than five entries are emptied.
            if (KeyValuesGraphicArray != null)
                if (KeyValuesGraphicArray.Count < 5)
                    KeyValuesGraphicArray.Clear();
            // Null first cells in program and history rows become empty strings; each row must
            // have at least one element.
            if (KeyValuesCompleteProgram != null)
            {
                foreach (var item in KeyValuesCompleteProgram)
                {
                    if (item[0] == null)
                    {
                        item[0] = "";
                    }
                }
            }
            if (KeyValuesHistory != null)
            {
                foreach (var item in KeyValuesHistory)
                {
                    if (item[0] == null)
                    {
                        item[0] = "";
                    }
                }
            }
            #endregion
            // Removes temp files whose path contains 'PrintJob' and '.pdf' after the first
            // character. A file that cannot be deleted, for example one still open, is left in
            // place and the error is ignored.
            foreach (var item in Directory.GetFiles(Path.GetTempPath()))
            {
                if (item.IndexOf("PrintJob") > 0 && item.IndexOf(".pdf") > 0)
                {
                    try
                    {
                        File.Delete(item);
                    }
                    catch { };
                }
            }
            // An existing file at Filepath is removed before printing.
            if (File.Exists(Filepath))
            {
                File.Delete(Filepath);
            }

            // In develop mode everything above still runs but nothing is printed. Otherwise the
            // XPS rendering is sent to Specificprintername with 'Carriage' and 1.
            if (!NastawyGlowne.developMode)
                OnSpecificZPLPrint(VariablesMVVM.OISR.CreateXPS(), Specificprintername, "Carriage", 1);
        }
        #endregion
        /// <summary>
        /// Copies identity, customer and service details into the report header. CreatePASCodes
        /// runs first, so PASCode1 and PASCode2 hold fresh values when they are copied below. Every
        /// contact field comes from ContactPersons[0], so at least one contact person must exist.
        /// </summary>
        void HandleWithHeader()
        {
            IdetntifierData identifier = new IdetntifierData();
            // The loaded file supplies the horn serial number, and identifier supplies the plant.
            var file = identifier.Load(Database.PATConfiguration.welderId);
            CreatePASCodes();
            VariablesMVVM.OISR.customerName.Details.Value = Database.PATConfiguration.CustomerName;
            VariablesMVVM.OISR.officeAdress.Details.Value = Database.PATConfiguration.OfficeAdress;
            VariablesMVVM.OISR.location.Details.Value = identifier.Plant;
            VariablesMVVM.OISR.hornSerialNumber.Details.Value = file.HornSerialNumber;
            VariablesMVVM.OISR.phonenumber.Details.Value = Database.PATConfiguration.PotentialCustomer.ContactPersons[0].Phonenumber1;
            VariablesMVVM.OISR.phonenumber2.Details.Value = Database.PATConfiguration.PotentialCustomer.ContactPersons[0].Phonenumber2;
            VariablesMVVM.OISR.mail.Details.Value = Database.PATConfiguration.PotentialCustomer.ContactPersons[0].EMail1;
            VariablesMVVM.OISR.mail2.Details.Value = Database.PATConfiguration.PotentialCustomer.ContactPersons[0].EMail2;
            VariablesMVVM.OISR.locationName.Details.Value = Database.PATConfiguration.LocationName;
            VariablesMVVM.OISR.departmentName.Details.Value = Database.PATConfiguration.DepartementName;
            VariablesMVVM.OISR.patStand.Details.Value = Database.PATConfiguration.PotentialCustomer.ContactPersons[0].Description;
            VariablesMVVM.OISR.Service_website = Database.PATConfiguration.PotentialCustomer.ContactPersons[0].Website;
            VariablesMVVM.OISR.Service_telephone = Database.PATConfiguration.PotentialCustomer.ContactPersons[0].Phonenumber1;
            VariablesMVVM.OISR.Service_telephone2 = Database.PATConfiguration.PotentialCustomer.ContactPersons[0].Phonenumber2;
            VariablesMVVM.OISR.Service_email = Database.PATConfiguration.PotentialCustomer.ContactPersons[0].EMail1;

            VariablesMVVM.OISR.pasCode1.Details.Value = PASCode1;
            VariablesMVVM.OISR.pasCode2.Details.Value = PASCode2;
            VariablesMVVM.OISR.pat.Details.Value = Database.PATConfiguration.MachineName;
            VariablesMVVM.OISR.patsystemname.Details.Value = Database.PATConfiguration.PATSystemName;
            VariablesMVVM.OISR.Service_streetAddress = Database.PATConfiguration.PotentialCustomer.ContactPersons[0].City;
            VariablesMVVM.OISR.Menu_ManualFilePath = Database.PATConfiguration.PATManual;
            VariablesMVVM.OISR.Service_WorkingHours = Database.PATConfiguration.PotentialCustomer.ContactPersons[0].OpeningHours;
        }

        #region should be in info1
        #region pasCOde
        /// <summary>
        /// Set by CreatePASCodes and copied into the report by HandleWithHeader.
        /// </summary>
        private string PASCode1 = "";
        private string PASCode2 = "";
        private bool zplPrintTriger = false;

        /// <summary>
        /// Builds three things: PASCode1 from the machine name and a timestamp, a QR image of that
        /// code joined with the serial number, and PASCode2 as a label command string. MachineName
        /// and SerialNumber get '-' inserted after their tenth character, so both need at least ten
        /// characters. For example, 'ABCDEFGHIJKL' becomes 'ABCDEFGHIJ-KL', followed by '-' and the
        /// yyyy-MM-dd HH:mm:ss timestamp.
        /// </summary>
        public void CreatePASCodes()
        {
            IdetntifierData identifier = new IdetntifierData();
            string date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            PASCode1 = PATConfiguration.MachineName.Insert(10, "-") + "-" + date;
            string serialNumber = identifier.SerialNumber.Insert(10, "-") + "-" + date;
            string FinalVariable = PASCode1 + ";" + serialNumber;
            // The QR payload is ']C1' followed by both codes joined by ';'. The ASCII round trip
            // turns any non-ASCII character into '?'.
            string CodeC40 = $"]C1" + FinalVariable;
            string QRCode = Encoding.ASCII
                .GetString(Encoding.ASCII
                    .GetBytes(CodeC40));
            QRCodeGenerator _qrCode = new QRCodeGenerator();
            // Uses error correction level L; GetGraphic(13) draws each module 13 pixels wide.
            QRCodeData _qrCodeData = _qrCode.CreateQrCode(QRCode, QRCodeGenerator.ECCLevel.L);

            QRCoder.QRCode qrCode = new QRCoder.QRCode(_qrCodeData);
            System.Drawing.Bitmap qrCodeImage = qrCode.GetGraphic(13);


            // The label draws a box whose width is the QR image width minus 10, then text blocks
            // for line and plant, serial number, machine code with the same timestamp as PASCode1,
            // and system name.
            PASCode2 = $"XA" + $"FO25,0" + $"GB5,45,{ qrCodeImage .Width- 10},{360}," + $"2,P,3" + $"FS" + $"FO75,55"
                 + $"A15N,26,26" + $"^FW90" + $"FB220,13,3,C"
                + $"^FD{identifier.Line + " " + identifier.Plant}^FS"
                 + $"FO75,115" + $"A15N,30,25" + $"^FW90" + $"FB380,5,3,C" + $"^FD{identifier.SerialNumber}^FS"
                + $"FO75,190" + $"A15N,20,20" + $"^FD{PATConfiguration.MachineName.Insert(10, "-") + "-" + date}^FS"
                + $"FO75,325" + $"A15N,20,20" + $"^FD{PATConfiguration.PATSystemName}^FS"
                + $"XZ";
            // The bitmap is written as PNG and read back, then copied into a new Bitmap inside the
            // using block, because an image loaded from a stream needs that stream open for its
            // lifetime.
            using (MemoryStream ms = new MemoryStream())
            {
                qrCodeImage.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;

                using (Image fromStream = Bitmap.FromStream(ms))
                {
                    VariablesMVVM.OISR.customerLogoQr.Details.Value = new Bitmap(fromStream);
                }
            }

        }

        #endregion

        #endregion

        #region Barcode
        /// <summary>
        /// Builds barcode text and images for the report from identifier data, global welder data
        /// and print settings. The barcode string joins horn serial number, line with software
        /// version, assembly and horn part numbers, assembly serial number and detected error id
        /// with '_'.
        /// </summary>
        void CreateBarcode()
        {
            IdetntifierData identifier = new IdetntifierData();
            DataWelderError myClassError = new DataWelderError(Database.PATConfiguration.welderId);
            DtGlobal myClassGlobal = new DtGlobal(Database.PATConfiguration.welderId);
            string assemblySerialNumber = identifier.SerialNumber;
            string serialNumber = identifier.HornSerialNumber;
            string welderVersion = identifier.Line + "_" + myClassGlobal.SWversion;
            string endTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            VariablesMVVM.OISR.barcode.Details.Value = serialNumber + "_" + welderVersion + "_" + identifier.AssemblyPN + "_" + identifier.HornPN + "_" + assemblySerialNumber + "_" + myClassError.IdDetectedError;

            MVVM.Reports.WynikPAT.BarcodeValue barcodeValue = new MVVM.Reports.WynikPAT.BarcodeValue();
            barcodeValue.StationID = Database.PATConfiguration.welderId;
            barcodeValue.PatResult = "this._Result.Details.Value";
            barcodeValue.HornType = "identifier.Line";
            barcodeValue.PlantFromIni = "this.PlantFromIni";
            barcodeValue.PatCategory = myClassGlobal.PatCategory;
            barcodeValue.WeldingMode = myClassGlobal.weldMode;
            barcodeValue.DigitalWitnessSerialNumber = TwigNamingDwitness;
            barcodeValue.SWVersion = myClassGlobal.SWversion;
            barcodeValue.SeqVersion = myClassGlobal.SEQversion;
            barcodeValue.AssemblyPN = identifier.AssemblyPN;
            barcodeValue.HornPN = identifier.HornPN;
            barcodeValue.AssemblySerialNumber = assemblySerialNumber;
            barcodeValue.HornSerialNumber = serialNumber;
            barcodeValue.TotalWeldingTimes = myClassGlobal.TotalWeldingTimes;
            barcodeValue.TotalArcTimes = myClassGlobal.TotalArcTimes;
            barcodeValue.WeldStartTime = "this.WeldStartTime";
            barcodeValue.WeldEndTime = endTime;
            barcodeValue.LineName = identifier.LocationName;
            barcodeValue.Plant = identifier.Plant;
            barcodeValue.ErrorCode = myClassError.IdDetectedError;

            PrinterCodes printerCodes = new PrinterCodes();
            printerCodes.barcodeValue = barcodeValue;
            // Print settings for the first and second barcode are copied as ints.
            printerCodes.FirstBarcodeDirection = (int)NastawyGlowne.printSetting.FirstBarcodeDirection;
            printerCodes.FirstBarcode2DType = (int)NastawyGlowne.printSetting.FirstBarcode2DType;
            printerCodes.FirstBarcodeSize = (int)NastawyGlowne.printSetting.FirstBarcodeSize;
            printerCodes.FirstBarcodeCorner = (int)NastawyGlowne.printSetting.FirstBarcodeCorner;
            printerCodes.FirstBarcodeType = (int)NastawyGlowne.printSetting.FirstBarcodeType;
            printerCodes.SecondBarcodeDirection = (int)NastawyGlowne.printSetting.SecondBarcodeDirection;
            printerCodes.SecondBarcode2DType = (int)NastawyGlowne.printSetting.SecondBarcode2DType;
            printerCodes.SecondBarcodeSize = (int)NastawyGlowne.printSetting.SecondBarcodeSize;
            printerCodes.SecondBarcodeCorner = (int)NastawyGlowne.printSetting.SecondBarcodeCorner;
            printerCodes.SecondBarcodeType = (int)NastawyGlowne.printSetting.SecondBarcodeType;

            CreateBarcode createBarcode = new CreateBarcode(Database.PATConfiguration.welderId);
            // SetCodesSets runs before the code strings and images are requested. qRCode11 is
            // drawn by CreateBarcodePrinter with no argument, and the other three images encode
            // code strings 1, 3 and 2; each result is copied into a new Bitmap.
            createBarcode.printCodes = printerCodes.SetCodesSets();
            VariablesMVVM.OISR.code1.Details.Value = printerCodes.GetStringCode1();
            VariablesMVVM.OISR.code2.Details.Value = printerCodes.GetStringCode2();
            VariablesMVVM.OISR.qRCode11.Details.Value = new System.Drawing.Bitmap(createBarcode.CreateBarcodePrinter());
            VariablesMVVM.OISR.qRCode12.Details.Value = new System.Drawing.Bitmap(createBarcode.CreateBarcodePrinter(printerCodes.GetStringCode1()));
            VariablesMVVM.OISR.qRCode21.Details.Value = new System.Drawing.Bitmap(createBarcode.CreateBarcodePrinter(printerCodes.GetStringCode3()));
            VariablesMVVM.OISR.qRCode22.Details.Value = new System.Drawing.Bitmap(createBarcode.CreateBarcodePrinter(printerCodes.GetStringCode2()));
        }
        #endregion
    }
}
