using System.Windows;
using System.Windows.Controls;
using System.Data.OleDb;
using System.Printing;
using DataTypes;
using Newtonsoft.Json;
using System.Data.SQLite;
using MVVM;
using MVVM.Interfaces;
using Database;
using DataTypes.Enums;
using Domain.Client;
using System.Collections.Generic;
using System.Linq;
using Graphics = System.Drawing.Graphics;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace MVVM.Print
{
    internal partial class PATRaport2 : PrintMain, IPrintRaport
    {
        /// <summary>
        /// One page per test of a device, from numberOfSkipDevice and numberOfSkipTest on: the
        /// device, its fields, the visual test, the measurements and the footer. Returns true while
        /// another test follows.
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

                // Each measured value gives three entries of its type (the layout DrawTestsTable
                // reads): the reading under the key of its value name, its limit and its verdict.
                List<dynamic> measurements = new List<dynamic>();
                foreach (Value value in values.Where(x => x.Type != (int)VALUE_TYPES.VISUAL))
                {
                    ValueDetails[] own = details.Where(x => x.ValueId == value.Id).ToArray();
                    ValueDetails reading = own.FirstOrDefault(x => own.Any(l => l.Key == x.Key + "_Limit"))
                        ?? own.FirstOrDefault(x => x.Key != VALUE_DETAILS_TYPES.Verdict.ToString() && x.Key != VALUE_DETAILS_TYPES.DateTime.ToString());
                    if (reading == null)
                        continue;
                    string valueName = MVVM.Dictionary.ValueDictionary.GetValueName((VALUE_TYPES)value.Type);
                    string limit = own.Where(x => x.Key == reading.Key + "_Limit").Select(x => x.Value).FirstOrDefault() ?? "---";
                    string verdict = own.Where(x => x.Key == VALUE_DETAILS_TYPES.Verdict.ToString()).Select(x => x.Value).FirstOrDefault();
                    measurements.Add(new { value.Type, Valuev = 2, Details = new { Key = valueName + "_" + valueName, reading.Value, Limit = limit } });
                    measurements.Add(new { value.Type, Valuev = 0, Details = new { Key = VALUE_DETAILS_TYPES.MPE_Limit.ToString(), Value = limit, Limit = limit } });
                    measurements.Add(new { value.Type, Valuev = 0, Details = new { Key = VALUE_DETAILS_TYPES.PAT_Result.ToString(), Value = verdict, Limit = limit } });
                }
                DrawTestsTable(ref graphics, ref height, pageWidthMinusMargines, margineLeft, enter, pageHeight, measurements.ToArray(), test);
                height += enter;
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
