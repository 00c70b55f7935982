/*
 * Draws the measurement-results table of the PAT report onto a Graphics surface, starting at the
 * vertical position in height and moving it down as it draws. A grey header band with five columns
 * (test name, unit, measured value, limit, evaluation) comes first, sized to its tallest label.
 * Entries in valueDetails are then taken one group at a time, a group being the entries that share
 * a Type. For each group, rows are built from entries picked out by detail key and drawn with
 * DrawTestRow. The class field numberOfSkipMeas holds the index of the next group while the loop
 * runs and is reset to zero when the table is done.
 */
using Domain.Client;
using LangDictionary.Properties;
using MVVM.Dictionary;
using MVVM.Interfaces;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DataTypes.Enums;

namespace MVVM.Print
{
    /// <summary>
    /// Klasa zawierająca metody "rysownicze" raportu PAT.
    /// </summary>
    partial class PATRaport2 : PrintMain, IPrintRaport
    {
        /// <summary>
        /// Metoda rysująca w raporcie PAT - tabelkę z wynikami pomiarów.
        /// </summary>
        private bool DrawTestsTable(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter, float pageHeight, dynamic[] valueDetails, Test test)
        {
            // pageWidth becomes the usable width to the right of the margin, and the column
            // fractions 0.4, 0.1, 0.2, 0.15 and 0.15 add up to all of it. For example, with a
            // width of 800 and a margin of 50 the width is 750, so columns start at 50, 350, 425,
            // 575 and 687.5, and the right edge is 800.
            pageWidth = pageWidth - margineLeft;
            // startRow keeps the top of the header, because every label draw moves height down and
            // height has to be put back before the next label.
            var startRow = height;
            float sizeHight;
            float sizeHight1;

            SizeF sizeText = new SizeF();
            // The header height is the tallest of the five wrapped labels. The widths measured
            // here, including the +2 and +1, must match the widths used when drawing the labels below, or
            // the grey band will not fit the text.
            sizeText = graphics.MeasureString(Resource.PATRaport2TestName, FontSizeBold, (int)(0.4f * pageWidth));
            sizeHight = sizeText.Height;
            sizeText = graphics.MeasureString(Resource.PATRaport2Unit, FontSizeBold, (int)(0.1f * pageWidth) + 2);
            sizeHight1 = sizeText.Height;
            if (sizeHight < sizeHight1)
            {
                sizeHight = sizeHight1;
            }
            sizeText = graphics.MeasureString(Resource.PATRaport2MeasuredValue, FontSizeBold, (int)(0.2f * pageWidth));
            sizeHight1 = sizeText.Height;
            if (sizeHight < sizeHight1)
            {
                sizeHight = sizeHight1;
            }
            sizeText = graphics.MeasureString(Resource.PATRaport2Limit, FontSizeBold, (int)(0.15f * pageWidth));
            sizeHight1 = sizeText.Height;
            if (sizeHight < sizeHight1)
            {
                sizeHight = sizeHight1;
            }
            sizeText = graphics.MeasureString(Resource.PATRaport2Evaluate, FontSizeBold, (int)(0.15f * pageWidth) + 1);
            sizeHight1 = sizeText.Height;
            if (sizeHight < sizeHight1)
            {
                sizeHight = sizeHight1;
            }

            // The band is filled before the labels are drawn so that the text lands on top of the
            // grey.
            graphics.FillRectangle(Brushes.LightGray, new RectangleF(margineLeft, startRow, pageWidth, sizeHight));
            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth + margineLeft, height));

            // Each label is drawn at the same column width that was used to measure it, so it
            // wraps the same way and fits the band.
            DrawMainStringInRectangle(ref graphics, Resource.PATRaport2TestName, margineLeft, ref height, (int)(0.4f * pageWidth), enter, false, Brushes.LightGray, true);
            // Resetting height puts the next label on the same top line as this one and not below
            // it.
            height = startRow;
            var secondPartRow = margineLeft + 0.4f * pageWidth;
            DrawMainStringInRectangle(ref graphics, Resource.PATRaport2Unit, secondPartRow, ref height, (int)(0.1f * pageWidth) + 2, enter, false, Brushes.LightGray, true);
            height = startRow;
            var thirdPartRow = margineLeft + 0.5f * pageWidth;
            DrawMainStringInRectangle(ref graphics, Resource.PATRaport2MeasuredValue, thirdPartRow, ref height, (int)(0.2f * pageWidth), enter, false, Brushes.LightGray, true);
            height = startRow;
            var fourthPartRow = margineLeft + 0.7f * pageWidth;
            DrawMainStringInRectangle(ref graphics, Resource.PATRaport2Limit, fourthPartRow, ref height, (int)(0.15f * pageWidth), enter, false, Brushes.LightGray, true);
            height = startRow;
            var fivePartRow = margineLeft + 0.85f * pageWidth;
            DrawMainStringInRectangle(ref graphics, Resource.PATRaport2Evaluate, fivePartRow, ref height, (int)(0.15f * pageWidth) + 1, enter, false, Brushes.LightGray, true);
            // Bottom border of the header, placed by the measured band height and not by where the
            // last label left height.
            graphics.DrawLine(pen, new PointF(margineLeft, startRow + sizeHight), new PointF(pageWidth + margineLeft, startRow + sizeHight));

            // Rows start right below the header band, and the vertical lines below run from
            // startRow down to this point.
            height = startRow + sizeHight;

            // Six lines give the outer left and right edges plus the four inner column borders, at
            // the same x positions the labels used.
            DrawVerticalLine(ref graphics, startRow, margineLeft, height);
            DrawVerticalLine(ref graphics, startRow, secondPartRow, height);
            DrawVerticalLine(ref graphics, startRow, thirdPartRow, height);
            DrawVerticalLine(ref graphics, startRow, fourthPartRow, height);
            DrawVerticalLine(ref graphics, startRow, fivePartRow, height);
            DrawVerticalLine(ref graphics, startRow, pageWidth + margineLeft, height);


            // i starts at numberOfSkipMeas and jumps from group to group (see the end of the loop
            // body), so each pass handles one Type group.
            for (int i = numberOfSkipMeas; i < valueDetails.Length; i++)
            {
                // itemArray holds every non-null entry of this Type. Entries are removed from it
                // below, so it is a working copy for this group.
                var itemArray = valueDetails.Where(x => x != null && x.Type == valueDetails[i].Type).ToList();
                // Each entry of the group whose Valuev is 2 gives one row. For example, a group
                // with three such entries draws three rows, or six for Type 25, where each entry
                // gives one row per rowKeys item.
                var rowCount = itemArray.Where((x) => x.Valuev == 2).ToList().Count;
                // valueName is only used for the fallback key built in the final else branch
                // below.
                var valueName = ValueDictionary.GetValueName(Enum.Parse(typeof(VALUE_TYPES), valueDetails[i].Type.ToString()));

                List<VALUE_DETAILS_TYPES> rowKeys = new List<VALUE_DETAILS_TYPES>();
                var buildKeyOfValue = string.Empty;
                // buildKeyOfValue is the detail key that holds the measured value for this Type.
                // Types 19 and 20 share TestTime, and any Type not listed uses the value name
                // joined to itself with an underscore.
                if (valueDetails[i].Type == 8)
                {
                    buildKeyOfValue = "VAL_P";
                }
                else if (valueDetails[i].Type == 2)
                {
                    buildKeyOfValue = "Idelta_Idelta";
                }
                else if (valueDetails[i].Type == 16)
                {
                    buildKeyOfValue = VALUE_DETAILS_TYPES.RCD_AType_DelayTime.ToString();
                }
                else if (valueDetails[i].Type == 17)
                {
                    buildKeyOfValue = VALUE_DETAILS_TYPES.RCD_AType_DelayTimeUf.ToString();
                }
                else if (valueDetails[i].Type == 18)
                {
                    buildKeyOfValue = VALUE_DETAILS_TYPES.RCD_ASType_X2Time.ToString();
                }
                else if (valueDetails[i].Type == 19)
                {
                    buildKeyOfValue = VALUE_DETAILS_TYPES.TestTime.ToString();
                }
                else if (valueDetails[i].Type == 20)
                {
                    buildKeyOfValue = VALUE_DETAILS_TYPES.TestTime.ToString();
                }
                else if (valueDetails[i].Type == 15)
                {
                    buildKeyOfValue = VALUE_DETAILS_TYPES.PAT_RisoS.ToString();
                }
                else if (valueDetails[i].Type == 14)
                {
                    buildKeyOfValue = VALUE_DETAILS_TYPES.PAT_Riso.ToString();
                }
                else if (valueDetails[i].Type == 21)
                {
                    buildKeyOfValue = VALUE_DETAILS_TYPES.PAT_Ipe.ToString();
                }
                else if (valueDetails[i].Type == 22)
                {
                    buildKeyOfValue = VALUE_DETAILS_TYPES.PAT_Ipes.ToString();
                }
                else if (valueDetails[i].Type == 5)
                {
                    buildKeyOfValue = VALUE_DETAILS_TYPES.VAL_Max.ToString();
                }
                else if (valueDetails[i].Type == 6)
                {
                    buildKeyOfValue = VALUE_DETAILS_TYPES.VAL_Min.ToString();
                }
                else if (valueDetails[i].Type == 1)
                {
                    buildKeyOfValue = VALUE_DETAILS_TYPES.VAL_Rpe.ToString();
                }
                else if (valueDetails[i].Type == 25)
                {
                    buildKeyOfValue = VALUE_DETAILS_TYPES.PAT_Uweld.ToString();
                    // The order of these two keys sets the row order: the UwPE0 row comes first,
                    // then the UwPE row.
                    rowKeys.Add(VALUE_DETAILS_TYPES.UwPE0_Measured);
                    rowKeys.Add(VALUE_DETAILS_TYPES.UwPE_Measured);
                    rowCount *= rowKeys.Count;
                }
                else
                {
                    buildKeyOfValue = valueName + "_" + valueName;
                }

                string measuredValue = string.Empty;
                string evaluation = string.Empty;
                string lim = string.Empty;

                // Each row reads its measured value, limit and result from itemArray. Several
                // branches remove what they read, so later rows of the group take the next
                // matching entry.
                for (int iterationNumer = 0; iterationNumer < rowCount; iterationNumer++)
                {
                    // For Type 3 the value combines the first VAL_SEQ entry with the first
                    // VAL_RISO entry. Nothing is removed here, so every row of the group shows the
                    // same combined value.
                    if (valueDetails[i].Type == 3)
                    {
                        var MPE_Limit = itemArray.Where(x => x.Valuev == (int)VALUE_TYPES.VAL_SEQ).FirstOrDefault();
                        var MPE_LimitOhm = itemArray.Where(x => x.Valuev == (int)VALUE_TYPES.VAL_RISO).FirstOrDefault();
                        var MPE_Limits = new ValueDetails();
                        MPE_Limits.Key = MPE_Limit.Details.Key;
                        MPE_Limits.Value = MPE_Limit.Details.Value;
                        var MPE_LimitsOhm = new ValueDetails();
                        MPE_LimitsOhm.Value = MPE_LimitOhm.Details.Value;
                        measuredValue = ValueDetailsDictionary.ValueDetalisDictionary(MPE_Limits, MPE_LimitsOhm);
                    }
                    else if (valueDetails[i].Type == 4 || valueDetails[i].Type == 9)
                    {
                        measuredValue = "---";
                    }
                    else if (valueDetails[i].Type == 8)
                    {
                        // Type 8 looks for a VAL_P entry first. If none is found, it switches the
                        // key to VAL_S for this row and every later row of the group. Entries are
                        // not removed here, so each row gets the first match.
                        measuredValue = itemArray.Where((x) => x.Details.Key == buildKeyOfValue).Select(x => x.Details.Value).FirstOrDefault();
                        if (measuredValue == null)
                        {
                            buildKeyOfValue = "VAL_S";
                            measuredValue = itemArray.Where((x) => x.Details.Key == buildKeyOfValue).Select(x => x.Details.Value).FirstOrDefault();
                        }
                    }
                    else if (buildKeyOfValue == VALUE_DETAILS_TYPES.PAT_Uweld.ToString())
                    {
                        // iterationNumer picks which Uweld measurement this row shows, so the row
                        // order follows rowKeys.
                        measuredValue = itemArray.Where((x) => x.Details.Key == rowKeys[iterationNumer].ToString()).Select(x => x.Details.Value).FirstOrDefault();
                    }
                    else
                    {
                        // The matched entry is removed after reading, so the next row with the
                        // same key gets the next measurement.
                        measuredValue = itemArray.Where((x) => x.Details.Key == buildKeyOfValue).Select(x => x.Details.Value).FirstOrDefault();
                        itemArray.Remove(itemArray.Where((x) => x.Details.Key == buildKeyOfValue).FirstOrDefault());
                    }

                    if (valueDetails[i].Type == 4)
                    {
                        // Type 4 shows no limit, just as it shows no measured value.
                        lim = "---";
                    }
                    else if (buildKeyOfValue == VALUE_DETAILS_TYPES.PAT_Uweld.ToString())
                    {
                        // For Uweld the limit comes from the Limit field of the same entry as the
                        // measured value, and not from an MPE_Limit entry.
                        lim = itemArray.Where((x) => x.Details.Key == rowKeys[iterationNumer].ToString()).Select(x => x.Details.Limit).FirstOrDefault();
                    }
                    else
                    {
                        // The limit is shown only when an MPE_Limit entry exists. Otherwise the
                        // cell shows "---". Like the measured entry, the limit used is removed, so
                        // the next row takes its own.
                        lim = itemArray.Where((x) => x.Details.Key == VALUE_DETAILS_TYPES.MPE_Limit.ToString()).FirstOrDefault() != null
                            ? itemArray.Where((x) => x.Details.Key == VALUE_DETAILS_TYPES.MPE_Limit.ToString()).Select(x => x.Details.Value).FirstOrDefault()
                            : "---";
                        itemArray.Remove(itemArray.Where((x) => x.Details.Key == VALUE_DETAILS_TYPES.MPE_Limit.ToString()).FirstOrDefault());
                    }

                    // A PAT_Result of "1" is pass and "-1" is fail. Any other value, including a
                    // missing entry, is shown as skipped. The result used is removed like the
                    // limit, so the next row takes its own.
                    evaluation = itemArray.Where((x) => x.Details.Key == VALUE_DETAILS_TYPES.PAT_Result.ToString()).Select(x => x.Details.Value).FirstOrDefault() == "1"
                        ? Resource.Positive
                        : itemArray.Where((x) => x.Details.Key == VALUE_DETAILS_TYPES.PAT_Result.ToString()).Select(x => x.Details.Value).FirstOrDefault() == "-1"
                            ? Resource.Negative
                            : Resource.Skip;
                    itemArray.Remove(itemArray.Where((x) => x.Details.Key == VALUE_DETAILS_TYPES.PAT_Result.ToString()).FirstOrDefault());

                    // Types 9, 3, 4 and 10 show an empty unit cell. For the others, getUnit is
                    // given the measured value string.
                    string unit = (valueDetails[i].Type == 9 || valueDetails[i].Type == 3 || valueDetails[i].Type == 4 || valueDetails[i].Type == 10) ? "" : getUnit(measuredValue);

                    // DrawTestRow moves height down by ref, so the next row or group starts below
                    // this one. getLimit also gets the Type, so the limit text can depend on it.
                    DrawTestRow(ref graphics, ref height, margineLeft, enter, pageWidth, getName(valueDetails, (VALUE_TYPES)valueDetails[i].Type), getShortName((VALUE_TYPES)valueDetails[i].Type), unit, getValue(measuredValue), getLimit(lim, valueDetails[i].Type), evaluation);
                }
                // numberOfSkipMeas moves past every entry of this Type, and i is set one below it
                // so that the loop's i++ lands on the first index after the group. For example,
                // from 0 with a group of four entries, numberOfSkipMeas becomes 4, i becomes 3,
                // and the next pass runs at 4. This matches the array only when all entries of a
                // Type sit next to each other in valueDetails.
                numberOfSkipMeas += valueDetails.Where(x => x != null && x.Type == valueDetails[i].Type).Count();
                i = numberOfSkipMeas - 1;
            }
            // Resetting the field makes the next call start from the first entry again.
            numberOfSkipMeas = 0;
            // The method returns false on every path through it.
            return false;
        }
    }
}
