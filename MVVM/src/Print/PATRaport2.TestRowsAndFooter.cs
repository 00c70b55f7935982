/*
 * Draws the pages of a PAT test report with System.Drawing: centered title rows, a three-column
 * header panel, device info lines, one bordered six-column row per measurement, and a footer with
 * hazard checkboxes, test cycle, tester and signature boxes. Most drawing methods share a vertical
 * cursor passed by ref (height, startHeight or top), which each call moves down past what it drew.
 * Callers must therefore draw sections in page order and pass the cursor on; DrawFooter instead
 * returns its bottom. Row text comes from the getName, getShortName, getUnit, getValue and
 * getLimit helpers, which turn a measured string like "0.25 MΩ" into label, number, unit and a "<"
 * or ">" limit. Device data is read from the database as TreeDetails key/value pairs for the
 * device at index numberOfSkipDevice.
 */
using DataTypes.Enums;
using Database;
using Domain.Client;
using Domain.Settings;
using MVVM.Interfaces;
using Spire.Barcode;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Printing;
using Helpers;
using System.Drawing.Printing;
using System.Windows.Forms;
using MVVM.CustomControls;


namespace MVVM.Print
{
    partial class PATRaport2 : PrintMain, IPrintRaport
    {
        #region Get Name Unit Method
        /// <summary>
        /// Maps a measurement kind to the long localized label for the test name column. Several
        /// kinds share a label: VALUE_U0_PEAK and UWELD_PEAK both give ValueU0_peak, VARIANT_4_1
        /// reuses the UWELD_LN_S text and VARIANT_4_2 reuses the UWELD_PE_S text. NONE and any kind
        /// not listed give an empty string, so the cell is left blank instead of failing.
        /// </summary>
        private string getName(object valueDetails, VALUE_TYPES type)
        {

            switch (type)
            {
                case VALUE_TYPES.NONE: return "";
                case VALUE_TYPES.VALUE_HV: return LangDictionary.Properties.Resource.ValueHV;
                case VALUE_TYPES.VALUE_I_CLAMP: return LangDictionary.Properties.Resource.ValueIClamp;
                case VALUE_TYPES.VALUE_I_DELTA: return LangDictionary.Properties.Resource.ValueIdelta;
                case VALUE_TYPES.VALUE_I_EC: return LangDictionary.Properties.Resource.ValueIEC;
                // A literal label rather than a resource, so it reads the same in every language.
                case VALUE_TYPES.VALUE_I_EQUIVALENT: return "IEC";
                case VALUE_TYPES.VALUE_I_PE: return LangDictionary.Properties.Resource.ValueIPE;
                case VALUE_TYPES.VALUE_I_SUB_COMP: return LangDictionary.Properties.Resource.ValueISUB;
                case VALUE_TYPES.VALUE_IT: return LangDictionary.Properties.Resource.ValueIt;
                case VALUE_TYPES.VALUE_POWER: return LangDictionary.Properties.Resource.ValuePower;
                case VALUE_TYPES.VALUE_RCD: return LangDictionary.Properties.Resource.ValueRCD;
                case VALUE_TYPES.VALUE_RCD_IEC: return LangDictionary.Properties.Resource.ValueRCDIEC;
                case VALUE_TYPES.VALUE_RISO: return LangDictionary.Properties.Resource.ValueRISO;
                case VALUE_TYPES.VALUE_R_PE: return LangDictionary.Properties.Resource.ValueRPE;
                case VALUE_TYPES.VALUE_VISUAL_INSP: return LangDictionary.Properties.Resource.ValueVisualInspection;
                case VALUE_TYPES.VALUE_U0_PEAK:
                case VALUE_TYPES.UWELD_PEAK: return LangDictionary.Properties.Resource.ValueU0_peak;
                case VALUE_TYPES.VALUE_U0_RMS: return LangDictionary.Properties.Resource.ValueU0_rms;
                case VALUE_TYPES.UWELD_LNPE: return LangDictionary.Properties.Resource.ValueRISO_LNPE;
                case VALUE_TYPES.UWELD_LN_S: return LangDictionary.Properties.Resource.ValueRISO_LNS;
                case VALUE_TYPES.UWELD_PE_S: return LangDictionary.Properties.Resource.ValueRISO_PES;
                case VALUE_TYPES.VARIANT_4_1: return LangDictionary.Properties.Resource.ValueRISO_LNS;
                case VALUE_TYPES.VARIANT_4_2: return LangDictionary.Properties.Resource.ValueRISO_PES;
                case VALUE_TYPES.VALUE_IL: return LangDictionary.Properties.Resource.ValueIL;
                case VALUE_TYPES.VALUE_IP: return LangDictionary.Properties.Resource.ValueIP;

                // Also a literal, not localized.
                case VALUE_TYPES.UWELD_U0: return "SELV/PELV";
                case VALUE_TYPES.UWELD_U0Full: return LangDictionary.Properties.Resource.UWELD_U0Full;
                default: return "";

            }
        }
        /// <summary>
        /// Same mapping as getName, but to the short symbol shown in the second column. It does not
        /// mirror getName exactly: UWELD_LNPE gives the plain RISO symbol, and UWELD_U0Full gives
        /// the UWELD_U0 resource rather than UWELD_U0Full.
        /// </summary>
        private string getShortName(VALUE_TYPES type)
        {

            switch (type)
            {
                case VALUE_TYPES.NONE: return "";
                case VALUE_TYPES.VALUE_HV: return LangDictionary.Properties.Resource.ShortCutValueHV;
                case VALUE_TYPES.VALUE_I_CLAMP: return LangDictionary.Properties.Resource.ShortCutValueIClamp;
                case VALUE_TYPES.VALUE_I_DELTA: return LangDictionary.Properties.Resource.ShortCutValueIdelta;
                case VALUE_TYPES.VALUE_I_EC: return LangDictionary.Properties.Resource.ShortCutValueIEC;
                case VALUE_TYPES.VALUE_I_EQUIVALENT: return "IEC";
                case VALUE_TYPES.VALUE_I_PE: return LangDictionary.Properties.Resource.ShortCutValueIPE;
                case VALUE_TYPES.VALUE_I_SUB_COMP: return LangDictionary.Properties.Resource.ShortCutValueISUB;
                case VALUE_TYPES.VALUE_IT: return LangDictionary.Properties.Resource.ShortCutValueIt;
                case VALUE_TYPES.VALUE_POWER: return LangDictionary.Properties.Resource.ShortCutValuePower;
                case VALUE_TYPES.VALUE_RCD: return LangDictionary.Properties.Resource.ShortCutValueRCD;
                case VALUE_TYPES.VALUE_RCD_IEC: return LangDictionary.Properties.Resource.ShortCutValueRCDIEC; 
                case VALUE_TYPES.VALUE_RISO: return LangDictionary.Properties.Resource.ShortCutValueRISO;
                case VALUE_TYPES.VALUE_R_PE: return LangDictionary.Properties.Resource.ShortCutValueRPE;
                case VALUE_TYPES.VALUE_VISUAL_INSP: return LangDictionary.Properties.Resource.ShortCutValueVisualInspection;
                case VALUE_TYPES.VALUE_U0_PEAK:
                case VALUE_TYPES.UWELD_PEAK: return LangDictionary.Properties.Resource.ShortCutValueU0_peak;
                case VALUE_TYPES.VALUE_U0_RMS: return LangDictionary.Properties.Resource.ShortCutValueU0_rms;
                case VALUE_TYPES.UWELD_LNPE: return LangDictionary.Properties.Resource.ShortCutValueRISO;
                case VALUE_TYPES.UWELD_LN_S: return LangDictionary.Properties.Resource.ShortCutValueRISO_LNS;
                case VALUE_TYPES.UWELD_PE_S: return LangDictionary.Properties.Resource.ShortCutValueRISO_PES;
                case VALUE_TYPES.VARIANT_4_1: return LangDictionary.Properties.Resource.ShortCutValueRISO_LNS;
                case VALUE_TYPES.VARIANT_4_2: return LangDictionary.Properties.Resource.ShortCutValueRISO_PES;
                case VALUE_TYPES.VALUE_IL: return LangDictionary.Properties.Resource.ShortCutValueIL;
                case VALUE_TYPES.VALUE_IP: return LangDictionary.Properties.Resource.ShortCutValueIP;
                case VALUE_TYPES.UWELD_U0: return "SELV/PELV";
                case VALUE_TYPES.UWELD_U0Full: return LangDictionary.Properties.Resource.UWELD_U0;
                default: return "";

            }
        }
        /// <summary>
        /// Takes the last space-separated word of a measured string and wraps it in brackets, e.g.
        /// "0.25 MΩ" gives "[MΩ]". A null value gives "---". Split always returns at least one
        /// element for a non-null string, so a value with no space is returned whole in brackets,
        /// e.g. "12" gives "[12]".
        /// </summary>
        private string getUnit(string value)
        {
            if (value == null)
                return "---";

            string[] valueSplited = value.Split(' ');

            if (valueSplited.Count() != 0)
                return "[" + valueSplited[valueSplited.Count() - 1] + "]";
            else
                return "---";
        }


        /// <summary>
        /// Returns the numeric part of a measured string, meaning every word before the last
        /// space-separated word, so it pairs with getUnit. A null gives "---"; a single word is
        /// returned unchanged.
        /// </summary>
        private string getValue(string value)
        {
            if (value == null)
                return "---";

            string[] valueSplited = value.Split(' ');
            if (valueSplited.Count() == 1)
                return value;
            else if (valueSplited.Count() > 1)
            {
                string ret = string.Empty;
                // Each kept word is followed by one space, so the result has a trailing space:
                // "0.25 MΩ" gives "0.25 " and "1 000 V" gives "1 000 ".
                for (int i = 0; i < valueSplited.Count() - 1; i++)
                {
                    ret += valueSplited[i] + " ";
                }
                return ret;
            }
            else
                return "---";

        }

        /// <summary>
        /// Builds the limit cell. It strips the unit with getValue and picks the comparison by
        /// measurement kind: "&lt; " for the kinds in the first group and "&gt; " for the second.
        /// For example, "2 mA" with (int)VALUE_TYPES.VALUE_I_PE gives "&lt; 2 ", and "1 MΩ" with
        /// (int)VALUE_TYPES.VALUE_RISO gives "&gt; 1 ". A type not listed gives "---". A null value
        /// with a listed type gives "&lt; ---" or "&gt; ---".
        /// </summary>
        private string getLimit(string value, int type)
        {

            string temp = getValue(value);

            string ret = string.Empty;

            switch (type)
            {
                // Numeric codes and enum casts share one switch, and C# rejects duplicate case
                // labels, so none of these literals equals any of the enum values cast below.
                case 1: return "< " + temp;
                case 2: return "< " + temp;
                case 5: return "< " + temp;
                case 6: return "< " + temp;
                case 7: return "< " + temp;
                case 12: return "< " + temp;
                case 14: return "< " + temp;
                case 15: return "< " + temp;
                case 21: return "< " + temp;
                case 22: return "< " + temp;
                case 23: return "< " + temp;
                case 25: return "< " + temp;
                // The kinds the report's measurements are given under (PATRaport2.DeviceSection.cs).
                case (int)VALUE_TYPES.VALUE_R_PE:
                case (int)VALUE_TYPES.VALUE_I_PE:
                case (int)VALUE_TYPES.VALUE_I_SUB_COMP:
                case (int)VALUE_TYPES.VALUE_IT:
                case (int)VALUE_TYPES.VALUE_IL:
                case (int)VALUE_TYPES.VALUE_IP:
                case (int)VALUE_TYPES.VALUE_I_DELTA:
                case (int)VALUE_TYPES.VALUE_I_CLAMP:
                case (int)VALUE_TYPES.VALUE_U0_PEAK:
                case (int)VALUE_TYPES.VALUE_U0_RMS: return "< " + temp;
                // These literal codes take the "> " prefix, like the RISO and UWELD insulation
                // kinds that follow.
                case 11: return "> " + temp;
                case 16: return "> " + temp;
                case 17: return "> " + temp;
                case 18: return "> " + temp;
                case 19: return "> " + temp;
                case 20: return "> " + temp;
                case (int)VALUE_TYPES.VALUE_RISO:
                case (int)VALUE_TYPES.UWELD_LN_S:
                case (int)VALUE_TYPES.UWELD_PE_S: return "> " + temp;
                default: return "---";
            }

        }
        #endregion // Get Name Unit Method

        /// <summary>
        /// Draws one measurement row as six bordered cells across pageWidth from margineLeft, with
        /// shares of 30, 10, 10, 20, 15 and 15 percent (100 in total). With margineLeft 50 and
        /// pageWidth 700, the cells start at 50, 260, 330, 400, 540 and 645, and the right border
        /// is at 750. On return, startHeight points at the row's bottom line, ready for the next
        /// row.
        /// </summary>
        private void DrawTestRow(ref Graphics graphics, ref float startHeight, int margineLeft, float enter, int pageWidth
            , string testName, string shortName, string unit, string measuredValue, string limit, string evaluate)
        {
            float tempStartWidth = margineLeft;
            // startTempHeight is passed by ref to all six column calls, while each call still gets
            // the original startHeight as its top. Its value after the last call is taken as the
            // row's bottom. startHeightTemp keeps the top for the vertical borders.
            float startTempHeight = startHeight;
            float startHeightTemp = startHeight;
            // Only the test name cell is left-aligned; the other five are centered.
            DrawColumnInRow(ref graphics, testName, startHeight, enter, (int)(0.30f * pageWidth), ref startTempHeight, tempStartWidth);
            DrawColumnInRow(ref graphics, shortName, startHeight, enter, (int)(0.10f * pageWidth), ref startTempHeight, 0.30f * pageWidth + margineLeft, inCenter: true);
            DrawColumnInRow(ref graphics, unit, startHeight, enter, (int)(0.10f * pageWidth), ref startTempHeight, 0.40f * pageWidth + margineLeft, inCenter: true);
            DrawColumnInRow(ref graphics, measuredValue, startHeight, enter, (int)(0.20f * pageWidth), ref startTempHeight, 0.50f * pageWidth + margineLeft, inCenter: true);
            DrawColumnInRow(ref graphics, limit, startHeight, enter, (int)(0.15f * pageWidth), ref startTempHeight, 0.70f * pageWidth + margineLeft, inCenter: true);
            DrawColumnInRow(ref graphics, evaluate, startHeight, enter, (int)(0.15f * pageWidth), ref startTempHeight, 0.85f * pageWidth + margineLeft, inCenter: true);

            // Writing back moves the caller's cursor; the bottom rule and the vertical borders
            // below use this value.
            startHeight = startTempHeight;

            // The bottom rule spans the full row width, from margineLeft to margineLeft +
            // pageWidth.
            graphics.DrawLine(pen, new PointF(margineLeft, startTempHeight), new PointF(pageWidth + margineLeft, startTempHeight));

            tempStartWidth = margineLeft;

            // Seven verticals run from the row top to its bottom, at the same fractions as the
            // cells. The inner x values are cast to int, so a border can sit up to one pixel left
            // of where its cell's text area begins.
            DrawVerticalLine(ref graphics, startHeightTemp, tempStartWidth, startHeight, false);
            DrawVerticalLine(ref graphics, startHeightTemp, margineLeft + (int)(0.30f * pageWidth), startHeight, false);
            DrawVerticalLine(ref graphics, startHeightTemp, margineLeft + (int)(0.40f * pageWidth), startHeight, false);
            DrawVerticalLine(ref graphics, startHeightTemp, margineLeft + (int)(0.50f * pageWidth), startHeight, false);
            DrawVerticalLine(ref graphics, startHeightTemp, margineLeft + (int)(0.70f * pageWidth), startHeight, false);
            DrawVerticalLine(ref graphics, startHeightTemp, margineLeft + (int)(0.85f * pageWidth), startHeight, false);
            DrawVerticalLine(ref graphics, startHeightTemp, margineLeft + pageWidth, startHeight, false);

        }

        /// <summary>
        /// Event handler that shows the next page in the preview by raising
        /// PrintPreviewControl.StartPage by one.
        /// </summary>
        public void PreviewNextPage(object sender, EventArgs e)
        {
            this.dlg.PrintPreviewControl.StartPage += 1;
        }

        /// <summary>
        /// Returns the detail rows of the device at index numberOfSkipDevice in GetTreeDevice's
        /// list, leaving out the ExtendedDevicesType key. The loop returns on its first pass, so
        /// only that one device is read, and SizePrint is set to the total device count on the way.
        /// If numberOfSkipDevice is at or past the end, SizePrint is left unchanged and an empty
        /// array is returned.
        /// </summary>
        private TreeDetails[] GetDeviceDetails()
        {
            using (DatabaseConnection connection = new DatabaseConnection())
            {
                // The connection is opened before the device list is fetched and stays open for
                // the detail query.
                Tree[] trees = GetTreeDevice();
                for (int i = this.numberOfSkipDevice; i < trees.Length; i++)
                {
                    this.SizePrint = trees.Length;
                    int treeId = trees[i].Id;
                    // Keys are compared with the enum name as a string, so a stored key must match
                    // ExtendedDevicesType's name exactly to be excluded.
                    return connection.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails().Where(x => x.TreeId == treeId && x.Key != TREE_DETAILS_DEVICE_TYPES.ExtendedDevicesType.ToString()).ToArray();
                }
            }
            return new TreeDetails[0];

        }


        /// <summary>
        /// Draws the hazard block: a full-width title, then three checkbox-and-label pairs side by
        /// side (flame, electrical, mechanical). Each box is crossed when
        /// printSettingExtension.DangerInfo contains the matching DANGER_INFO_EVALUATE value. On
        /// return, top is below the tallest of the three labels.
        /// </summary>
        private void DrawDangerInfoSection(ref Graphics graphics,
            ref float top,
            int pageWidth,
            int margineLeft,
            int pageWidthMinusMargines,
            float enter)
        {
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2DangerSectionTitle,
                          margineLeft,
                          ref top,
                          pageWidthMinusMargines,
                          enter, 
                          inCenter: false, isBoldFont: false);

            // Each label is drawn from the same tmpTop and may wrap to a different height. So top
            // is reset before every label, and maxTopValue keeps the lowest bottom reached.
            float maxTopValue = top;
            float startWidth = margineLeft + 5;
            float tmpTop = top;

            DrawCheckBox(ref graphics, startWidth, tmpTop, this.printSettingExtension.DangerInfo.Contains(DANGER_INFO_EVALUATE.FLAME_DANGER));
            // Integer division: with pageWidthMinusMargines 700, each column is (700 - 120) / 3 =
            // 193 wide. With margineLeft 50, the boxes start at 55, 268 and 481, and the labels at
            // 75, 288 and 501.
            float availableColumnWidth = (pageWidthMinusMargines - 120) / 3;
            // Each label starts 20 pixels right of its box, which is 15 pixels wide.
            startWidth += 20;
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2FlameDanger,
                          startWidth,
                          ref top,
                          (int)(availableColumnWidth),
                          enter,
                          isBoldFont: false);

            startWidth += availableColumnWidth;
            if (maxTopValue < top)
                maxTopValue = top;

            // Next pair: the cursor goes back to the shared row top, and the box is drawn at the
            // new x.
            top = tmpTop;
            DrawCheckBox(ref graphics, startWidth, tmpTop, this.printSettingExtension.DangerInfo.Contains(DANGER_INFO_EVALUATE.ELECTRICAL_DANGER));
            startWidth += 20;
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2ElectricalDanger,
                  startWidth,
                  ref top,
                  (int)(availableColumnWidth),
                  enter,
                  isBoldFont: false);

            startWidth += availableColumnWidth;
            if (maxTopValue < top)
                maxTopValue = top;

            top = tmpTop;
            DrawCheckBox(ref graphics, startWidth, tmpTop, this.printSettingExtension.DangerInfo.Contains(DANGER_INFO_EVALUATE.MECHANIC_DANGER));
            startWidth += 20;

            // The last label's width is pageWidthMinusMargines minus its absolute x, e.g. 700 -
            // 501 = 199 in the example above, instead of availableColumnWidth.
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2MechanicDanger,
          startWidth,
          ref top,
          pageWidthMinusMargines - (int)startWidth,
          enter,
          isBoldFont: false);

            if (maxTopValue < top)
                maxTopValue = top;

            // Leaves the cursor below the tallest label, so the footer's next rule is drawn under
            // all three.
            top = maxTopValue;

        }


        /// <summary>
        /// Draws a 15-pixel square with its top-left corner at (startX, startY) using the shared
        /// pen, and marks it when isChecked is true. It moves no cursor; callers place the label
        /// and track height themselves.
        /// </summary>
        private void DrawCheckBox(ref Graphics graphics, float startX, float startY, bool isChecked)
        {
            int checkBoxHeight = 15;
            //top
            graphics.DrawLine(pen, new PointF(startX, startY), new PointF(startX + checkBoxHeight, startY));
            //bottom
            graphics.DrawLine(pen, new PointF(startX, startY + checkBoxHeight), new PointF(startX + checkBoxHeight, startY + checkBoxHeight));
            //left
            graphics.DrawLine(pen, new PointF(startX, startY), new PointF(startX, startY + checkBoxHeight));
            //right
            graphics.DrawLine(pen, new PointF(startX + checkBoxHeight, startY), new PointF(startX + checkBoxHeight, startY + checkBoxHeight));

            if (isChecked)
            {
                // The mark is an X made of both diagonals, from corner to corner of the square.
                graphics.DrawLine(pen, new PointF(startX, startY), new PointF(startX + checkBoxHeight, startY + checkBoxHeight));
                graphics.DrawLine(pen, new PointF(startX + checkBoxHeight, startY), new PointF(startX, startY + checkBoxHeight));

            }
        }

        /// <summary>
        /// Returns the value of the first detail whose Key matches. For "Date" and
        /// NextTestDate, only the first space-separated word is kept (e.g. "2024-05-01
        /// 00:00:00" gives "2024-05-01"); a value with three or more words gives an empty string.
        /// </summary>
        private string GetDeviceDetailValue(string key, TreeDetails[] treeDetails)
        {
            // Items are checked in order, and the method returns on the first one that either
            // matches key or, for Name and ShortName, does not match.
            foreach (TreeDetails item in treeDetails)
            {
                if (item.Key == key)
                {
                    if (key == TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString() || key == "Date")
                    {
                        if (string.IsNullOrEmpty(item.Value))
                            return string.Empty;

                        string[] tmp = item.Value.Split(' ');

                        if (tmp.Count() == 1 || tmp.Count() == 2)
                            return tmp[0];
                        else
                            return string.Empty;
                    }
                    else
                    {
                        // Any other key returns the stored value as is.
                        return item.Value.ToString();
                    }
                }
                else if (key == "ShortName" || key == "Name")
                {
                    Tree tree = null;
                    using (DatabaseConnection connection = new DatabaseConnection())
                    {
                        // The connection is disposed right after the lookup; tree is read outside
                        // the using block.
                        tree = connection.DbClient.ClientControllerManager.TreeControllers.GetTreeById(item.TreeId);
                    }
                    if (key == "Name")
                        return tree.Name;
                    else
                        return tree.ShortName;
                }
            }

            // An empty array, or a key that no item has (other than Name and ShortName), gives an
            // empty string.
            return string.Empty;
        }

        /// <summary>The footer from startHeight down; returns the bottom of its signature space.</summary>
        private float DrawFooter(ref Graphics graphics,
            float startHeight,
            int pageWidth,
            int margineLeft,
            int pageWidthMinusMargines,
            float enter,
            TreeDetails[] deviceDetails,
            Test test)
        {
            // startHeight stays untouched as the footer top, for the outer left and right borders
            // drawn at the end; startTempHeight is the working cursor.
            float startTempHeight = startHeight;
            // Thick rules separate the footer sections and run from margineLeft to pageWidth -
            // margineRight.
            graphics.DrawLine(thickPen, new PointF(margineLeft, startTempHeight), new PointF(pageWidth - margineRight, startTempHeight));

            //10.4 Opis niebezpieczeństw

            DrawDangerInfoSection(ref graphics, ref startTempHeight, pageWidth, margineLeft, pageWidthMinusMargines, enter);

            // Rule between the hazard block and the test-term section, at the bottom of the
            // tallest hazard label.
            graphics.DrawLine(thickPen, new PointF(margineLeft, startTempHeight), new PointF(pageWidth - margineRight, startTempHeight));
            #region 11. Wymagania dotyczące terminów badań eksploatacyjnych

            // 11.
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2AccordingToRules,
                                   margineLeft,
                                   ref startTempHeight,
                                   pageWidthMinusMargines,
                                   enter);
            // 11.1
            float heightStart = startTempHeight;

            // The cycle line is built from five pieces on one baseline: caption, cycle value,
            // months word, next-test caption and next-test date. Each piece is drawn from
            // heightStart, with startTempHeight reset in between, and its x is margineLeft plus
            // the measured widths of the earlier pieces.
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2MeasureCycle,
                                   margineLeft,
                                   ref startTempHeight,
                                   pageWidthMinusMargines,
                                   enter);
            // All widths here are measured with FontSize, and placement depends on them: xSize
            // places the cycle value right after its caption.
            float xSize = graphics.MeasureString(LangDictionary.Properties.Resource.PATRaport2MeasureCycle, FontSize).Width;

            startTempHeight = heightStart;

            string term = GetDeviceDetailValue(TREE_DETAILS_DEVICE_TYPES.CYCLE.ToString(), deviceDetails);

            // An empty or missing CYCLE detail prints "-", so the months word still has something
            // before it.
            if (string.IsNullOrEmpty(term))
                term = "-";

            DrawStringInRectangle(ref graphics, term,
            margineLeft + xSize,
                        ref startTempHeight,
                        pageWidthMinusMargines,
                        enter,
                        isBoldFont: true);

            // ySize is the cycle value's width and EditWidth2 the months word's width; both feed
            // the x of the later pieces.
            float ySize = graphics.MeasureString(term, FontSize).Width;
            float EditWidth2 = graphics.MeasureString(LangDictionary.Properties.Resource.PATRaport2Months, FontSize).Width;

            startTempHeight = heightStart;

            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2Months,
         margineLeft + xSize + ySize,
                       ref startTempHeight,
                       pageWidthMinusMargines,
                       enter);

            startTempHeight = heightStart;

            // A 30-pixel gap separates the months word from the next-test caption.
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2NextTestTerm,
            margineLeft + xSize + ySize + EditWidth2 + 30,
                       ref startTempHeight,
                       pageWidthMinusMargines,
                       enter,
                       isBoldFont: true);
            float zSize = graphics.MeasureString(LangDictionary.Properties.Resource.PATRaport2NextTestTerm, FontSize).Width;
            startTempHeight = heightStart;

            // The date sits 50 pixels past the months word plus the caption width, which is 20
            // pixels after the caption ends. GetDeviceDetailValue keeps only the first word of
            // NextTestDate.
            DrawStringInRectangle(ref graphics, GetDeviceDetailValue(TREE_DETAILS_DEVICE_TYPES.NextTestDate.ToString(), deviceDetails),
         margineLeft + xSize + ySize + EditWidth2 + zSize + 50,
                       ref startTempHeight,
                       pageWidthMinusMargines,
                       enter,
                       isBoldFont: true);
            #endregion
            // The rule goes at the bottom left by the date call, the last piece drawn on the line.
            graphics.DrawLine(thickPen, new PointF(margineLeft, startTempHeight), new PointF(pageWidth - margineRight, startTempHeight));

            #region 12. 
            // 12.
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2Testers,
                                   margineLeft,
                                   ref startTempHeight,
                                   pageWidthMinusMargines - margineRight,
                                   enter,
                                   inCenter: true, isBoldFont: true);
            // 12.1
            heightStart = startTempHeight;

            // Manufacturer and meter type share one line: both start at heightStart, and the meter
            // text begins halfway across the inner width.
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2Producent + " Telbetor",
                                   margineLeft,
                                   ref startTempHeight,
                                   pageWidthMinusMargines,
                                   enter);


            startTempHeight = heightStart;
            // The meter is looked up by the test's MeterId. If none is found, only the type
            // caption prints; otherwise name and serial number follow, joined by a space.
            Meter meter = DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.GetMeterById(test.MeterId);
            var meterName = meter == null ? "" : meter.Name + " " + meter.SerialNo;
            // x is margineLeft + pageWidthMinusMargines / 2 in integer division, e.g. 50 + 350 =
            // 400 for an inner width of 700.
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2Type + " " + meterName,
                                   margineLeft + pageWidthMinusMargines / 2,
                                   ref startTempHeight,
                                   pageWidthMinusMargines,
                                   enter);
            #endregion

            #region 13. Podpisy
            // Rule under the tester line; startTempHeight here is the bottom of the meter text,
            // since that was drawn last.
            graphics.DrawLine(thickPen, new PointF(margineLeft, startTempHeight), new PointF(pageWidth - margineRight, startTempHeight));


            // 13.
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2Sings,
                                   margineLeft,
                                   ref startTempHeight,
                                   pageWidthMinusMargines,
                                   enter,
                                   isBoldFont: true);

            #endregion

            graphics.DrawLine(thickPen, new PointF(margineLeft, startTempHeight), new PointF(pageWidth - margineRight, startTempHeight));

            // Top of the signature boxes; the client caption later starts here too, level with the
            // technician caption.
            float heightStartForLineVertical = startTempHeight;

            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2MeasurementTechnician,
                                   margineLeft,
                                   ref startTempHeight,
                                   pageWidthMinusMargines,
                                   enter);
            // The closing rule is 50 pixels under the technician caption, leaving room to sign.
            // The left border then spans the whole footer, from startHeight down to that rule. A
            // middle border at pageWidth / 2 starts one text height above the technician caption's
            // bottom.
            graphics.DrawLine(thickPen, new PointF(margineLeft, startTempHeight + 50), new PointF(pageWidth - margineRight, startTempHeight + 50));

            DrawVerticalLine(ref graphics, startHeight, margineLeft, startTempHeight + 50, false);
            // 13.2
            DrawVerticalLine(ref graphics, startTempHeight - graphics.MeasureString(LangDictionary.Properties.Resource.PATRaport2MeasurementTechnician, FontSize).Height, pageWidth / 2, startTempHeight + 50, false);

            // The client caption restarts at heightStartForLineVertical in the right half, with
            // half the inner width as its width.
            startTempHeight = heightStartForLineVertical;
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2Client,
                                   pageWidth / 2,
                                   ref startTempHeight,
                                   pageWidthMinusMargines / 2,
                                   enter);
            // The right border at pageWidth - margineRight also runs from the footer top.
            DrawVerticalLine(ref graphics, startHeight, pageWidth - margineRight, startTempHeight + 50, false);
            // The result uses the client caption's bottom. If the two captions wrap to different
            // heights, it differs from the rule drawn under the technician caption.
            return startTempHeight + 50;
        }

        /// <summary>
        /// Returns every meter whose Status is not DEVICE_STATUS.DELETED, copied into a new list.
        /// Any exception from the settings database is logged and turned into an empty list, so
        /// callers always get a list and never null.
        /// </summary>
        private List<Meter> GetMetersFromDatabase()
        {
            try
            {
                List<Meter> meters = new List<Meter>();
                List<Meter> tempMeters = DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.GetAllMeters().Where(x => x.Status != (int)DEVICE_STATUS.DELETED).ToList();
                for (int i = 0; i < tempMeters.Count; i++)
                {
                    if (tempMeters.Any())
                    {
                        meters.Add(tempMeters[i]);
                    }
                }
                return meters;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return new List<Meter>();
            }
        }

        /// <summary>
        /// Draws the 150-pixel header box in three equal columns: performer
        /// (Registration.GetFullInfo), client details from the root tree, and a centered logo. With
        /// pageWidth 800 and both margins 50, each column is 700 / 3 ≈ 233.3 wide, so the borders
        /// fall at 50, 283.3, 516.7 and 750. height moves down 150, plus the logo height and two
        /// enters when a logo exists.
        /// </summary>
        private void DrawHeaderInfoPanel(ref Graphics graphics, ref float height, int margineLeft, int pageWidth, int margineTop, float enter)
        {


            float startHeight = height;

            graphics.DrawLine(thickPen, new PointF(margineLeft, height), new PointF(pageWidth - margineRight, height));
            height += 150;
            graphics.DrawLine(thickPen, new PointF(margineLeft, height), new PointF(pageWidth - margineRight, height));

            // The borders span the fixed 150 pixels, whatever the height of the text drawn inside.
            DrawVerticalLine(ref graphics, startHeight, margineLeft, height, true);

            // Float division (3F), so the three columns fill the inner width exactly.
            float width = (pageWidth - margineRight - margineLeft) / 3F;
            DrawVerticalLine(ref graphics, startHeight, margineLeft + width, height, true);

            DrawVerticalLine(ref graphics, startHeight, margineLeft + (2 * width), height, true);

            DrawVerticalLine(ref graphics, startHeight, pageWidth - margineRight, height, true);

            using (DatabaseConnection connection = new DatabaseConnection())
            {
                // The client is the first tree with no ParentId; its TreeDetails are then read by
                // that tree's Id.
                Tree tree = connection.DbClient.ClientControllerManager.TreeControllers.GetTrees().Where(x => x.ParentId == null).FirstOrDefault();
                TreeDetails[] treeDetails = connection.DbClient.ClientControllerManager.TreeDetailsControllers.GetTreeDetails().Where(x => x.TreeId == tree.Id).ToArray();

                string department = "";
                string street = "";
                string number = "";
                string phone = "";
                string email = "";

                // leftHeight holds the x coordinate of the client column, not a height.
                float leftHeight = margineLeft + width;

                // Keys are compared with TREE_DETAILS_CLIENT_TYPES names. If a key appears more
                // than once, the last value wins.
                for (int i = 0; i < treeDetails.Length; i++)
                {

                    if (treeDetails[i].Key.ToString() == TREE_DETAILS_CLIENT_TYPES.COMPANY_DEPARTMENT.ToString())
                        department = treeDetails[i].Value;
                    else if (treeDetails[i].Key.ToString() == TREE_DETAILS_CLIENT_TYPES.ADDRESS.ToString())
                        street = treeDetails[i].Value;
                    else if (treeDetails[i].Key.ToString() == TREE_DETAILS_CLIENT_TYPES.NUMBER.ToString())
                        number = treeDetails[i].Value;
                    else if (treeDetails[i].Key.ToString() == TREE_DETAILS_CLIENT_TYPES.PHONE_NUMBER.ToString())
                        phone = treeDetails[i].Value;
                    else if (treeDetails[i].Key.ToString() == TREE_DETAILS_CLIENT_TYPES.EMAIL.ToString())
                        email = treeDetails[i].Value;
                }
                // Performer column: a bold caption, then the registration text, each advancing
                // startHeight.
                DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.Performer + ":",
                                                       margineLeft,
                                                       ref startHeight,
                                                       (int)width,
                                                       enter,isBoldFont: true);
                DrawStringInRectangle(ref graphics, Registration.GetFullInfo(),
                                                       margineLeft,
                                                       ref startHeight,
                                                       (int)width,
                                                       enter);

                // The client and logo columns restart at margineTop, not at the panel's top. They
                // line up with the performer column only when the panel begins at margineTop.
                startHeight = margineTop;
                DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.Client + ":",
                                                       leftHeight,
                                                       ref startHeight,
                                                       (int)width,
                                                       enter,isBoldFont: true);
                // Each client line is drawn only when its value is not empty, so missing fields
                // leave no blank lines.
                if (tree.Name != "")
                    DrawStringInRectangle(ref graphics, tree.Name,
                                                       leftHeight,
                                                       ref startHeight,
                                                       (int)width,
                                                       enter);
                if (department != "")
                    DrawStringInRectangle(ref graphics, department,
                                                       leftHeight,
                                                       ref startHeight,
                                                       (int)width,
                                                       enter);
                // The number prints only together with a non-empty street.
                if (street != "")
                    DrawStringInRectangle(ref graphics, street + " " + number,
                                                       leftHeight,
                                                       ref startHeight,
                                                       (int)width,
                                                       enter);

                if (phone != "")
                    DrawStringInRectangle(ref graphics, "☎" + phone,
                                                       leftHeight,
                                                       ref startHeight,
                                                       (int)width,
                                                       enter);

                if (email != "")
                    DrawStringInRectangle(ref graphics, "e-mail:" + email,
                                                       leftHeight,
                                                       ref startHeight,
                                                       (int)width,
                                                       enter);

                startHeight = margineTop;

                Image image = PrintLogo();

                if (image != null)
                {
                    // Centers the logo in the third column horizontally and in the 150-pixel box
                    // vertically. For example, a 100×60 logo in a 233.3-wide column starts 66.7
                    // pixels into the column and 45 pixels below margineTop.
                    float startWidthLogo = (width - image.Width) / 2.0f;

                    float startWidth = margineLeft + (2 * width) + startWidthLogo;
                    float startHeightLogo = startHeight + ((150 - image.Height) / 2.0f);

                    graphics.DrawImage(PrintLogo(), new PointF(startWidth, startHeightLogo));

                    // height grows past the box by the logo height plus two enters, although the
                    // logo itself is drawn inside the box.
                    height += image.Height + enter * 2;
                }



            }

        }

        /// <summary>
        /// Draws the centered heading block: the measurement type, a demand number line when
        /// DemandNumber is set, and the report title in 18-point bold Tahoma. Each line is centered
        /// on pageWidth / 2, and startHeight advances by that line's measured height.
        /// </summary>
        private void DrawTitleRows(ref Graphics graphics, ref float startHeight, int pageWidth)
        {

            Font fontBoldHeaders = new Font("Tahoma", 10, FontStyle.Bold);
            Font fontTitle = new Font("Tahoma", 18, FontStyle.Bold);

            string measurementType = this.printSettingExtension.MeasurementType;
            string demandNumber = LangDictionary.Properties.Resource.PATRaport2DemandNumber + " " + this.printSettingExtension.DemandNumber;

            Setting setting = DatabaseConnection.DbSettings.SettingsControllerManager.SettingControllers.GetSettingByType(SETTING_TYPES.PATReportName2);
            // If no PATReportName2 setting is stored, the built-in default title is used.
            string raportTitle = setting == null ? "Raport PAT II" : setting.Value;

            float xSize = graphics.MeasureString(measurementType, fontBoldHeaders).Width;
            // x = pageWidth / 2 - width / 2; e.g. a 200-pixel-wide string on an 800-pixel page
            // starts at 300. Centering uses pageWidth only, so the margins do not shift it.
            graphics.DrawString(measurementType, fontBoldHeaders, TextColor, new PointF(pageWidth / 2f - xSize / 2f, startHeight));
            // Line height comes from MeasureString with the same font, so the next line starts
            // right below.
            startHeight += graphics.MeasureString(measurementType, fontBoldHeaders).Height;

            // An empty or null DemandNumber skips the whole line, caption included.
            if (!string.IsNullOrEmpty(this.printSettingExtension.DemandNumber))
            {
                float requestNumberXSize = graphics.MeasureString(demandNumber, fontBoldHeaders).Width;
                graphics.DrawString(demandNumber, fontBoldHeaders, TextColor, new PointF(pageWidth / 2f - requestNumberXSize / 2f, startHeight));
                startHeight += graphics.MeasureString(demandNumber, fontBoldHeaders).Height;
            }

            float ySize = graphics.MeasureString(raportTitle, fontTitle).Width;
            graphics.DrawString(raportTitle, fontTitle, TextColor, new PointF(pageWidth / 2f - ySize / 2f, startHeight));
            startHeight += graphics.MeasureString(raportTitle, fontTitle).Height;
        }

        /// <summary>
        /// Draws the device info lines: ID number (the tree's ShortName), device name, class,
        /// procedure number from AUTOTEST_METHOD, and the test date. Each bold caption is drawn
        /// with a throwaway copy of the cursor. Its value follows on the same line at margineLeft
        /// plus the caption width, and only the value advances startHeight.
        /// </summary>
        private void DrawLeftInfoDevice(ref Graphics graphics, ref float startHeight, int pageWidth, float enter, int margineLeft, TreeDetails[] deviceDetails, Test test)
        {
            // The caption width is measured with FontSizeBold and a trailing space, which puts one
            // space between caption and value.
            float yEditWidth = graphics.MeasureString(LangDictionary.Properties.Resource.PATRaport2IDNumber + " ", FontSizeBold).Width;
            float height = startHeight;
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2IDNumber,
                                                       margineLeft,
                                                       ref height,
                                                       pageWidth,
                                                       enter,
                                                       isBoldFont: true);
            DrawStringInRectangle(ref graphics, GetDeviceDetailValue("ShortName", deviceDetails),
                                                       margineLeft + yEditWidth,
                                                       ref startHeight,
                                                       pageWidth,
                                                       enter);





            yEditWidth = graphics.MeasureString(LangDictionary.Properties.Resource.PATRaport2DeviceName + " ", FontSizeBold).Width;
            height = startHeight;
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2DeviceName,
                                                       margineLeft,
                                                       ref height,
                                                       pageWidth,
                                                       enter,
                                                       isBoldFont: true);
            DrawStringInRectangle(ref graphics, GetDeviceDetailValue("Name", deviceDetails),
                                                       margineLeft + yEditWidth,
                                                       ref startHeight,
                                                       pageWidth,
                                                       enter);


            yEditWidth = graphics.MeasureString(LangDictionary.Properties.Resource.PATRaport2DeviceClass + " ", FontSizeBold).Width;
            height = startHeight;
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2DeviceClass,
                                                       margineLeft,
                                                       ref height,
                                                       pageWidth,
                                                       enter,
                                                       isBoldFont: true);
            DrawStringInRectangle(ref graphics, GetDeviceDetailValue(TREE_DETAILS_DEVICE_TYPES.CLASS.ToString(), deviceDetails),
                                                       margineLeft + yEditWidth,
                                                       ref startHeight,
                                                       pageWidth,
                                                       enter);
            // The procedure line is a single bold string with caption and value joined, so it
            // needs no separate measurement.
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2ProcedureNumber + " " + GetDeviceDetailValue(TREE_DETAILS_DEVICE_TYPES.AUTOTEST_METHOD.ToString(), deviceDetails),
                                                       margineLeft,
                                                       ref startHeight,
                                                       pageWidth,
                                                       enter,
                                                       isBoldFont: true);


            yEditWidth = graphics.MeasureString(LangDictionary.Properties.Resource.PATRaport2MeasurementDate + " ", FontSizeBold).Width;
            height = startHeight;
            DrawStringInRectangle(ref graphics, LangDictionary.Properties.Resource.PATRaport2MeasurementDate,
                                                       margineLeft,
                                                       ref height,
                                                       pageWidth,
                                                       enter,
                                                       isBoldFont: true);
            // The date comes from the Test record, not from deviceDetails, and is formatted with
            // DataTypes.Constants.DateFormat.
            DrawStringInRectangle(ref graphics, test.TestDate.ToString(DataTypes.Constants.DateFormat),
                                                       margineLeft + yEditWidth,
                                                       ref startHeight,
                                                       pageWidth,
                                                       enter);
        }

        /// <summary>
        /// Draws a section title band: a thick top rule, the text centered in a LightGray-filled
        /// rectangle, a thin bottom rule, and left and right borders. height ends below the band.
        /// The rules and right border reach pageWidth, while the text area is pageWidth -
        /// margineRight wide. It always returns false.
        /// </summary>
        private bool DrawTitle(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter, float pageHeight, string text)
        {
            float startHeight = height;
            // first line
            graphics.DrawLine(thickPen, new PointF(margineLeft, height), new PointF(pageWidth, height));
            // Sample title
            DrawMainStringInRectangle(ref graphics, text,
                                                      margineLeft,
                                                      ref height,
                                                      pageWidth - margineRight,
                                                      enter,
                                                      rectangleColorFill: Brushes.LightGray,
                                                      inCenter: true);
            // end first + start second
            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
            // left vertical
            DrawVerticalLine(ref graphics, startHeight, margineLeft, height, false);
            // right vertical
            DrawVerticalLine(ref graphics, startHeight, pageWidth, height, false);
            return false;
        }

    }
}
