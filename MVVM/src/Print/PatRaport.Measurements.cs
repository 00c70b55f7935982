/*
 * Draws a test's measurement table onto a GDI+ Graphics page: a header row with four equal columns
 * (measurement type, score, limit, verdict), then the result rows, then an optional comment row.
 * valueDetails is one flat array. The items the loop visits supply Id and Type, and each one's
 * entries are the items whose Key text equals that Id. Paging state lives in the fields
 * numberOfSkipMeas (array index to resume at) and numberOfSkipMeasRow (row within that value). The
 * method returns true with those fields set when a page fills, so a second call on a fresh page
 * goes on with the table. It returns false once everything is drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace MVVM.Print
{
    public partial class PatRaport : PrintMain, MVVM.Interfaces.IPrintRaport
    {
        private bool DrawMeasurement(ref Graphics graphics,ref float height, int pageWidth, int margineLeft, float enter, float pageHeight, dynamic[] valueDetails,Domain.Client.Test test)
        {
            // Integer division, so any remainder is lost: pageWidth 801 and margin 40 give 761 / 4
            // = 190, so columns start at 40, 230, 420 and 610.
            int columnWidth = (pageWidth - margineLeft) / 4;
            // tempHeight is passed by ref to every cell of a row, and its value after the row is
            // where the row separator goes. All cells of one row share the same top, height, so
            // they line up.
            float tempHeight = height;
            float iterate = margineLeft;
            // measHeight keeps the table's top edge for this page, so the vertical column lines
            // can run from it down to the last row.
            float measHeight = height;
            // The header is drawn on every call, so each continuation page repeats the column
            // titles.
            DrawColumnInRow(ref graphics, LangDictionary.Properties.Resource.MeasurementType, height, enter, columnWidth, ref tempHeight, iterate,false);
            iterate += columnWidth;
            DrawColumnInRow(ref graphics, LangDictionary.Properties.Resource.Score, height, enter, columnWidth, ref tempHeight, iterate,false);
            iterate += columnWidth;
            DrawColumnInRow(ref graphics, LangDictionary.Properties.Resource.Limit, height, enter, columnWidth, ref tempHeight, iterate,false);
            iterate += columnWidth;
            DrawColumnInRow(ref graphics, LangDictionary.Properties.Resource.Verdict, height, enter, columnWidth, ref tempHeight, iterate,false);
            iterate += columnWidth;
            height = tempHeight;
            graphics.DrawLine(pen, new PointF(margineLeft, tempHeight), new PointF(pageWidth, tempHeight));
            // Starting at numberOfSkipMeas resumes at the value that was being drawn when the
            // previous page filled; on a first call the field is expected to be 0.
            for (int i = numberOfSkipMeas; i < valueDetails.Length; i++)
            {
                iterate = margineLeft;
                // temp collects this value's entries by comparing Key and Id as strings. Items
                // with no Key property are left out.
                List<dynamic> temp = valueDetails.Where(x => x.GetType().GetProperty("Key") != null && x.GetType().GetProperty("Key").GetValue(x).ToString() == valueDetails[i].GetType().GetProperty("Id").GetValue(valueDetails[i]).ToString()).ToList();
                // Each entry that has a Details property yields one table row.
                int repeatForAll = temp.Where(x => x.GetType().GetProperty("Details") != null).ToList().Count;
                string building = String.Empty;

                // Type is stored as an int, and Enum.Parse accepts its numeric text. The resulting
                // display name fills the first column of every row of this value.
                dynamic modelValue = MVVM.Dictionary.ValueDictionary.GetValueName(Enum.Parse(typeof(DataTypes.Enums.VALUE_TYPES), valueDetails[i].Type.ToString()));
            
                List<DataTypes.Enums.VALUE_DETAILS_TYPES> rowKeys = new List<DataTypes.Enums.VALUE_DETAILS_TYPES>();

                // building is only tested against the DEM name further down. DEM is also the only
                // type that fills rowKeys.
                if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.MeasurementValue)
                {
                    building = "VAL_P";
                }
                else if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.CurrentZeroDriftValue)
                {
                    building = "Idelta_Idelta";
                }
                else if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.ResolutionDigital)
                {
                    building = DataTypes.Enums.VALUE_DETAILS_TYPES.RESOLUTION_DIGITAL.ToString();
                }
                else if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.ELTest)
                {
                    building = DataTypes.Enums.VALUE_DETAILS_TYPES.ELTEST.ToString();
                }
                else if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.RThreshold)
                {
                    building = DataTypes.Enums.VALUE_DETAILS_TYPES.RTHRESHOLD.ToString();
                }
                else if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.TorqueMomentSensitivityTest)
                {
                    building = DataTypes.Enums.VALUE_DETAILS_TYPES.TORQUE_MOMENT_SENSITIVITY_TEST.ToString();
                }
                else if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.TorqueTest)
                {
                    building = DataTypes.Enums.VALUE_DETAILS_TYPES.TORQUE_MOMENT_SENSITIVITY_TEST.ToString();
                }
                else if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.FrictionAngle)
                {
                    building = DataTypes.Enums.VALUE_DETAILS_TYPES.FRICTION_ANGLE.ToString();
                }
                else if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.ScaleIntervals)
                {
                    building = DataTypes.Enums.VALUE_DETAILS_TYPES.SCALE_INTERVALS.ToString();
                }
                else if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.ScaleResolutionInterval)
                {
                    building = DataTypes.Enums.VALUE_DETAILS_TYPES.SCALE_RESOLUTION_INTERVAL.ToString();
                }
                else if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.HorizontalMovement)
                {
                    building = DataTypes.Enums.VALUE_DETAILS_TYPES.HORIZONTAL_MOVEMENT.ToString();
                }
                else if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.VerticalMovement)
                {
                    building = DataTypes.Enums.VALUE_DETAILS_TYPES.VERTICAL_MOVEMENT.ToString();
                }
                else if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.ErrorIndication)
                {
                    building = DataTypes.Enums.VALUE_DETAILS_TYPES.ERROR_INDICATION.ToString();
                }
                else if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.SensitivityReferenceError)
                {
                    building = DataTypes.Enums.VALUE_DETAILS_TYPES.SENSITIVITY_REFERENCE_ERROR.ToString();
                }
                else if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.DEM)
                {
                    building = DataTypes.Enums.VALUE_DETAILS_TYPES.DEM.ToString();
                    rowKeys.Add(DataTypes.Enums.VALUE_DETAILS_TYPES.DEM_DEVIATION);
                    rowKeys.Add(DataTypes.Enums.VALUE_DETAILS_TYPES.MEASUREMENT_UNCERTAINTY);
                    // A DEM value gets one row for each key in rowKeys for every
                    // Details entry, so one Details entry gives two rows.
                    repeatForAll *= rowKeys.Count;
                }
                else
                {
                    // Types not listed above fall back to the display name joined to itself with
                    // an underscore.
                    building = modelValue + "_" + modelValue;
                }

                // If repeatForAll is 0, no row is drawn for this value, and its entries are still
                // skipped below. Rows drawn on an earlier page are passed over with the two entries
                // (the result, then the limit) that each of them took.
                temp = temp.Skip(2 * numberOfSkipMeasRow).ToList();
                // Starting at numberOfSkipMeasRow continues a value whose rows were split across
                // pages.
                for (int iterationNumer = numberOfSkipMeasRow; iterationNumer < repeatForAll; iterationNumer++)
                {
                    iterate = margineLeft;

                    DrawColumnInRow(ref graphics, modelValue, height, enter, columnWidth, ref tempHeight, iterate);
                    iterate += columnWidth;

                    // A model value's score is formatted from two sources: the Key and Value
                    // inside the first ValueDetails entry's Details, and the Value inside the
                    // first entry that has Details.
                    if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.ModelValue)
                    {
                        dynamic data = temp.Where(x => x.GetType() == typeof(Domain.Client.ValueDetails)).FirstOrDefault();
                        dynamic referenceValue = temp.Where(x => x.GetType().GetProperty("Details") != null).FirstOrDefault();
                        Domain.Client.ValueDetails valueDetailsRef = new Domain.Client.ValueDetails();
                        valueDetailsRef.Key = data.Details.Key;
                        valueDetailsRef.Value = data.Details.Value;
                        Domain.Client.ValueDetails valueDetailsMeas = new Domain.Client.ValueDetails();
                        valueDetailsMeas.Value = referenceValue.Details.Value;

                        string valueString = MVVM.Dictionary.ValueDetailsDictionary.ValueDetalisDictionary(valueDetailsRef, valueDetailsMeas);
                        DrawColumnInRow(ref graphics, valueString, height, enter, columnWidth, ref tempHeight, iterate,false);
                        // Removing the Details entry just used lets the next row of the same value
                        // read the next one.
                        temp.Remove(temp.Where(x => x.GetType().GetProperty("Details") != null).FirstOrDefault());
                        iterate += columnWidth;
                    }
                    else
                    {
                        // Interval and Visual values have no score, so the cell shows "---".
                        if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.Interval || valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.Visual)
                        {
                            DrawColumnInRow(ref graphics, "---", height, enter, columnWidth, ref tempHeight, iterate,false);
                            iterate += columnWidth;
                        }
                        else if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.MeasurementValue)
                        {
                            // The Community text of the first entry with a non-null Type is
                            // preferred. When it is null, the same entry's Value is shown instead.
                            string meas = temp.Where(x => x.GetType().GetProperty("Type").GetValue(x) != null).Select(x => x.GetType().GetProperty("Community").GetValue(x)).FirstOrDefault();
                            if (meas == null)
                            {
                                building = "VAL_S";
                                meas = temp.Where(x => x.GetType().GetProperty("Type").GetValue(x) != null).Select(x => x.GetType().GetProperty("Value").GetValue(x)).FirstOrDefault();
                            }
                            DrawColumnInRow(ref graphics, meas, height, enter, columnWidth, ref tempHeight, iterate,false);
                            // Taking out the first entry without Details consumes the result that
                            // was just drawn, so the next row reads the next result.
                            temp.Remove(temp.Where(x => x.GetType().GetProperty("Details") == null).FirstOrDefault());
                            iterate += columnWidth;
                        }
                        else if (building == DataTypes.Enums.VALUE_DETAILS_TYPES.DEM.ToString())
                        {
                            // Each DEM row looks up the entry whose Key matches the current key in
                            // rowKeys.
                            string measReplay = temp.Where(x => x.GetType().GetProperty("Key") != null && x.GetType().GetProperty("Key").GetValue(x).ToString() == rowKeys[iterationNumer % rowKeys.Count].ToString()).Select(x => x.GetType().GetProperty("Value").GetValue(x)).FirstOrDefault();
                            // If no entry has the row's key, FirstOrDefault gives null and the
                            // cell is drawn from null.
                            DrawColumnInRow(ref graphics, measReplay, height, enter, columnWidth, ref tempHeight, iterate, false);
                            temp.Remove(temp.Where(x => x.GetType().GetProperty("Details") == null).FirstOrDefault());
                            iterate += columnWidth;
                        }
                        else
                        {
                            // Any other type shows the Value of the first entry whose Type is not
                            // null.
                            string meas = temp.Where(x => x.GetType().GetProperty("Type").GetValue(x) != null).Select(x => x.GetType().GetProperty("Value").GetValue(x)).FirstOrDefault();
                            DrawColumnInRow(ref graphics, meas, height, enter, columnWidth, ref tempHeight, iterate,false);
                            temp.Remove(temp.Where(x => x.GetType().GetProperty("Details") == null).FirstOrDefault());
                            iterate += columnWidth;
                        }
                    }
                    // Limit column: Interval shows "---"; DEM looks up a per-key limit entry;
                    // every other type shows the Details of the first entry that has them.
                    if (valueDetails[i].Type == (int)DataTypes.Enums.VALUE_TYPES.Interval)
                    {
                        DrawColumnInRow(ref graphics, "---", height, enter, columnWidth, ref tempHeight, iterate, false);
                        iterate += columnWidth;
                    }
                    else if (building == DataTypes.Enums.VALUE_DETAILS_TYPES.DEM.ToString())
                    {
                        // For example, the DEM_DEVIATION row looks for the Key
                        // "DEM_DEVIATION_Limit". When that entry is absent, the limit cell shows
                        // "---".
                        string limitKey = rowKeys[iterationNumer % rowKeys.Count].ToString() + "_Limit";
                        dynamic value = temp.Where(x => x.GetType().GetProperty("Key") != null && x.GetType().GetProperty("Key").GetValue(x).ToString() == limitKey).FirstOrDefault() != null ?
                            temp.Where(x => x.GetType().GetProperty("Key") != null && x.GetType().GetProperty("Key").GetValue(x).ToString() == limitKey).Select(x => x.GetType().GetProperty("Value").GetValue(x)).FirstOrDefault() : "---";
                        DrawColumnInRow(ref graphics, value, height, enter, columnWidth, ref tempHeight, iterate);
                        iterate += columnWidth;
                    }
                    else
                    {
                        // The first entry with a Details property supplies the limit. With none
                        // left, "---" is drawn.
                        DrawColumnInRow(ref graphics, temp.Where(x => x.GetType().GetProperty("Details") != null).FirstOrDefault() != null ?
                            temp.Where(x => x.GetType().GetProperty("Details") != null).Select(x => x.GetType().GetProperty("Details").GetValue(x)).FirstOrDefault() : "---", height, enter, columnWidth, ref tempHeight, iterate);
                        iterate += columnWidth;
                    }

                    // The verdict comes from the first remaining entry that has a Verdict
                    // property.
                    dynamic verdict = temp.Where(x => x.GetType().GetProperty("Verdict") != null).Select(x => x.GetType().GetProperty("Verdict").GetValue(x)).FirstOrDefault();

                    // Only the strings "1" and "-1" map to positive and negative. Any other value,
                    // including null when no entry has a verdict, prints the skip text.
                    DrawColumnInRow(ref graphics, verdict == "1" ? LangDictionary.Properties.Resource.Positive :
                                       verdict == "-1" ? LangDictionary.Properties.Resource.Negative : LangDictionary.Properties.Resource.Skip,
                        height, enter, columnWidth, ref tempHeight, iterate,false);
                    iterate += columnWidth;
                    // For DEM, the Details entry is kept so every key row of the same entry can
                    // still reach it. A model value already removed its Details entry above.
                    if (building != DataTypes.Enums.VALUE_DETAILS_TYPES.DEM.ToString() && valueDetails[i].Type != (int)DataTypes.Enums.VALUE_TYPES.ModelValue)
                    {
                        // Removing this row's Details entry moves the next row on to the next one.
                        temp.Remove(temp.Where(x => x.GetType().GetProperty("Details") != null).FirstOrDefault());
                    }

                    // Moving height down to the bottom of this row makes it the top of the next
                    // row.
                    height = tempHeight;
                    graphics.DrawLine(pen, new PointF(margineLeft, tempHeight), new PointF(pageWidth, tempHeight));

                    // When the page is full, the column lines are closed down to the current row
                    // and the method returns. numberOfSkipMeasRow keeps the row after this one, so
                    // the next page redraws the header and goes on with the first row not yet drawn
                    // (after a value's last row, with the next value).
                    if (CheckIfEndOfPage(height, pageHeight))
                    {
                        numberOfSkipMeasRow = iterationNumer + 1;
                        height = tempHeight;
                        graphics.DrawLine(pen, new PointF(margineLeft, tempHeight), new PointF(pageWidth, tempHeight));
                        height = tempHeight;
                        iterate = margineLeft;
                        // The first four vertical lines sit at the column starts. The fifth is at
                        // pageWidth rather than margin plus four column widths: with the 801/40
                        // example, 40 + 760 = 800 would leave the border one unit short of the
                        // horizontal lines, which end at pageWidth.
                        DrawVerticalLine(ref graphics, measHeight, iterate, tempHeight);
                        iterate += columnWidth;
                        DrawVerticalLine(ref graphics, measHeight, iterate, tempHeight);
                        iterate += columnWidth;
                        DrawVerticalLine(ref graphics, measHeight, iterate, tempHeight);
                        iterate += columnWidth;
                        DrawVerticalLine(ref graphics, measHeight, iterate, tempHeight);
                        iterate += columnWidth;
                        DrawVerticalLine(ref graphics, measHeight, pageWidth, tempHeight);
                        // true tells the caller that rows remain, and the paging fields say where
                        // to resume.
                        return true;
                    }
                }

                // Moving past the value's detail entries makes numberOfSkipMeas point at the next
                // value. i is set one before it because the loop's i++ adds one more.
                numberOfSkipMeasRow = 0;
                // This counts over the whole array with the same Key-to-Id match as temp, not over
                // the trimmed and consumed temp list, so the count does not depend on how many
                // rows were drawn.
                numberOfSkipMeas+=valueDetails.Where(x => x.GetType().GetProperty("Key") != null && x.GetType().GetProperty("Key").GetValue(x).ToString() == valueDetails[i].GetType().GetProperty("Id").GetValue(valueDetails[i]).ToString()).Count();
                i =numberOfSkipMeas - 1;
            }

            // Every value is drawn. The column lines are now closed from the table top down to the
            // last row.
            height = tempHeight;

            iterate = margineLeft;
            DrawVerticalLine(ref graphics, measHeight, iterate, tempHeight);
            iterate += columnWidth;
            DrawVerticalLine(ref graphics, measHeight, iterate, tempHeight);
            iterate += columnWidth;
            DrawVerticalLine(ref graphics, measHeight, iterate, tempHeight);
            iterate += columnWidth;
            DrawVerticalLine(ref graphics, measHeight, iterate, tempHeight);
            iterate += columnWidth;
            DrawVerticalLine(ref graphics, measHeight, pageWidth, tempHeight);

            // The comment row appears only when the test has a non-empty description. Its label
            // fills the first column and the text spans the other three.
            if (!string.IsNullOrEmpty(test.Description))
            {
                iterate = margineLeft;
                DrawColumnInRow(ref graphics, LangDictionary.Properties.Resource.Comment, height, enter, columnWidth, ref tempHeight, iterate,false);
                iterate += columnWidth;
                // The text width is pageWidth - 2 * margin - 50. For example, 800 and 40 give 670.
                DrawColumnInRow(ref graphics, test.Description, height, enter, pageWidth - margineLeft * 2-50, ref tempHeight, iterate,false);



                height = tempHeight;

                iterate = margineLeft;
                // Only three vertical lines are drawn, because the comment text covers the last
                // three columns. They run from measHeight, so they retrace the table's outer and
                // first inner lines down to the new bottom.
                DrawVerticalLine(ref graphics, measHeight, iterate, tempHeight);
                iterate += columnWidth;
                DrawVerticalLine(ref graphics, measHeight, iterate, tempHeight);
                iterate = pageWidth;

                DrawVerticalLine(ref graphics, measHeight, iterate, tempHeight);


                height = tempHeight;
                graphics.DrawLine(pen, new PointF(margineLeft, tempHeight), new PointF(pageWidth, tempHeight));
            }
            // One extra line of spacing separates the table from whatever the caller draws next.
            height = height + enter;
            // skipVisualMeas is set only when the table has been drawn completely, never on a page
            // break.
            skipVisualMeas = true;
            // Resetting the value index lets a later call draw the table from the start.
            // numberOfSkipMeasRow is already back to 0 after each finished value.
            numberOfSkipMeas = 0;

            // false tells the caller the table is complete and no further page is needed for it.
            return false;
        }
    }
}
