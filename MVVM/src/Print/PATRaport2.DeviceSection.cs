using System.Windows;
using System.Windows.Controls;
using System.Data.OleDb;
using System.Printing;
using DataTypes;
using Newtonsoft.Json;
using System.Data.SQLite;
using MVVM;
using MVVM.Dictionary;
using MVVM.Interfaces;
using Database;
using DataTypes.Enums;
using Domain.Client;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using Graphics = System.Drawing.Graphics;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace MVVM.Print
{
    internal partial class PATRaport2 : PrintMain, IPrintRaport
    {
        /// <summary>
        /// The kind under which getName, getShortName and getLimit know each stored kind of
        /// measured value.
        /// </summary>
        private static readonly Dictionary<VALUE_TYPES, VALUE_TYPES> ReportKinds = new Dictionary<VALUE_TYPES, VALUE_TYPES>
        {
            { VALUE_TYPES.RPE, VALUE_TYPES.VALUE_R_PE },
            { VALUE_TYPES.RISO, VALUE_TYPES.VALUE_RISO },
            { VALUE_TYPES.RISO_LNW, VALUE_TYPES.UWELD_LN_S },
            { VALUE_TYPES.RISO_PEW, VALUE_TYPES.UWELD_PE_S },
            { VALUE_TYPES.IPE, VALUE_TYPES.VALUE_I_PE },
            { VALUE_TYPES.ISUB, VALUE_TYPES.VALUE_I_SUB_COMP },
            { VALUE_TYPES.IT, VALUE_TYPES.VALUE_IT },
            { VALUE_TYPES.IL, VALUE_TYPES.VALUE_IL },
            { VALUE_TYPES.IP, VALUE_TYPES.VALUE_IP },
            { VALUE_TYPES.IDELTA, VALUE_TYPES.VALUE_I_DELTA },
            { VALUE_TYPES.ICLAMP, VALUE_TYPES.VALUE_I_CLAMP },
            { VALUE_TYPES.IEC, VALUE_TYPES.VALUE_I_EC },
            { VALUE_TYPES.POWER, VALUE_TYPES.VALUE_POWER },
            { VALUE_TYPES.RCD, VALUE_TYPES.VALUE_RCD },
            { VALUE_TYPES.PRCD, VALUE_TYPES.VALUE_RCD },
            { VALUE_TYPES.UPEAK, VALUE_TYPES.VALUE_U0_PEAK },
            { VALUE_TYPES.UPRMS, VALUE_TYPES.VALUE_U0_RMS },
            { VALUE_TYPES.SELVPEL, VALUE_TYPES.UWELD_U0 }
        };

        /// <summary>
        /// One page per test of a device, from numberOfSkipDevice and numberOfSkipTest on: the
        /// device, its fields, the visual test, the measurements and the footer. Returns true while
        /// another test follows, or when the footer did not fit below the measurements (the next page
        /// holds it).
        /// </summary>
        private bool DrawDeviceSection(ref Graphics graphics, ref float height, int pageWidth, float enter, int margineLeft, int pageWidthMinusMargines, float pageHeight)
        {
            using (DatabaseConnection connection = new DatabaseConnection())
            {
                Tree[] devices = GetTreeDevice();
                Test[] tests = new Test[0];
                for (; numberOfSkipDevice < devices.Length; numberOfSkipDevice++, numberOfSkipTest = 0)
                {
                    tests = GetTreeElementTest(devices[numberOfSkipDevice], connection);
                    if (numberOfSkipTest < tests.Length)
                        break;
                }
                if (numberOfSkipDevice >= devices.Length)
                {
                    numberOfSkipDevice = 0;
                    return false;
                }

                Test test = tests[numberOfSkipTest];
                TreeDetails[] deviceDetails = GetDeviceDetails();
                Value[] values = connection.DbClient.ClientControllerManager.ValueControllers.GetValues().Where(x => x.TestId == test.Id).ToArray();
                int[] valueIds = values.Select(x => x.Id).ToArray();
                ValueDetails[] details = connection.DbClient.ClientControllerManager.ValueDetailsControllers.GetValueDetails().Where(x => valueIds.Contains(x.ValueId)).ToArray();

                // When the footer did not fit on the page before, this page holds the footer alone.
                if (!skipVisualMeas)
                {
                    DrawLeftInfoDevice(ref graphics, ref height, pageWidthMinusMargines, enter, margineLeft, deviceDetails, test);
                    height += enter;
                    DrawDeviceInfoTable(ref graphics, ref height, pageWidth, margineLeft, enter, deviceDetails);
                    height += enter;

                    ValueDetails visualText = details.FirstOrDefault(x => x.Key == VALUE_DETAILS_TYPES.VAL_VISUAL_TEXT.ToString());
                    if (visualText != null)
                    {
                        DrawVisualTestTable(ref graphics, ref height, pageWidthMinusMargines, margineLeft, enter, pageHeight, new { Details = visualText });
                        height += enter;
                    }

                    // Entries in the layout DrawTestsTable reads, those of one kind next to each
                    // other: each value under the kind getName, getShortName and getLimit know; per
                    // reading (the readings with a limit, or all when none has one) an entry of
                    // Valuev 2 under the key "name_name" that DrawTestsTable builds for that kind,
                    // with the reading and its unit, then the reading's own limit (MPE_Limit) and
                    // the value's verdict (PAT_Result).
                    List<dynamic> measurements = new List<dynamic>();
                    foreach (Value value in values.Where(x => ReportKinds.ContainsKey((VALUE_TYPES)x.Type)).GroupBy(x => ReportKinds[(VALUE_TYPES)x.Type]).SelectMany(x => x))
                    {
                        ValueDetails[] own = details.Where(x => x.ValueId == value.Id).ToArray();
                        ValueDetails[] readings = own.Where(x => own.Any(l => l.Key == x.Key + "_Limit")).ToArray();
                        if (!readings.Any())
                            readings = own.Where(x => x.Key != VALUE_DETAILS_TYPES.Verdict.ToString() && x.Key != VALUE_DETAILS_TYPES.DateTime.ToString()).ToArray();
                        if (!readings.Any())
                            continue;
                        int type = (int)ReportKinds[(VALUE_TYPES)value.Type];
                        string valueName = ValueDictionary.GetValueName((VALUE_TYPES)type);
                        foreach (ValueDetails reading in readings)
                        {
                            measurements.Add(new { Type = type, Valuev = 2, Details = new { Key = valueName + "_" + valueName, Value = ValueDetailsDictionary.ValueDetalisDictionary(reading, null) } });
                            ValueDetails limit = own.FirstOrDefault(x => x.Key == reading.Key + "_Limit");
                            if (limit != null)
                                measurements.Add(new { Type = type, Valuev = 0, Details = new { Key = VALUE_DETAILS_TYPES.MPE_Limit.ToString(), Value = ValueDetailsDictionary.ValueDetalisDictionary(limit, null) } });
                            measurements.Add(new { Type = type, Valuev = 0, Details = new { Key = VALUE_DETAILS_TYPES.PAT_Result.ToString(), Value = own.Where(x => x.Key == VALUE_DETAILS_TYPES.Verdict.ToString()).Select(x => x.Value).FirstOrDefault() } });
                        }
                    }
                    DrawTestsTable(ref graphics, ref height, pageWidthMinusMargines, margineLeft, enter, pageHeight, measurements.ToArray(), test);
                    height += enter;
                    // The footer has to fit whole above the page's end: its height is taken by
                    // drawing it once with nothing visible.
                    GraphicsState state = graphics.Save();
                    graphics.SetClip(RectangleF.Empty);
                    float footerHeight = DrawFooter(ref graphics, height, pageWidth, margineLeft, pageWidthMinusMargines, enter, deviceDetails, test) - height;
                    graphics.Restore(state);
                    if (CheckIfEndOfPage(height + footerHeight, pageHeight))
                    {
                        skipVisualMeas = true;
                        return true;
                    }
                }
                skipVisualMeas = false;
                DrawFooter(ref graphics, height, pageWidth, margineLeft, pageWidthMinusMargines, enter, deviceDetails, test);

                numberOfSkipTest++;
                if (numberOfSkipTest < tests.Length)
                    return true;
                for (numberOfSkipDevice++, numberOfSkipTest = 0; numberOfSkipDevice < devices.Length; numberOfSkipDevice++)
                {
                    if (GetTreeElementTest(devices[numberOfSkipDevice], connection).Any())
                        return true;
                }
                numberOfSkipDevice = 0;
                return false;
            }
        }
    }
}
