/*
 * Draws the lower parts of a PAT test report page with System.Drawing: a grid of test images, a
 * summary of meter, dates and verdict, the inspector's details, and an optional stamp and approval
 * line. It also has a helper that picks a header label and value from a checkbox setting. Each
 * drawing method takes the Graphics and a ref height that acts as the running vertical cursor.
 * DrawImage can stop at a page end and return true, keeping its progress in numberOfSkipImage so
 * the next call resumes at the following image. DrawSummary draws its rows on the right of the
 * page, resets height to where it began, then calls PrintSummary and PrintStamp to fill the left
 * side. Optional rows appear only when their entry in printSettingExtension.Settings, keyed by a
 * SETTING_TYPES name, is checked.
 */
using Database;
using DataTypes;
using DataTypes.Enums;
using Domain.Client;
using Helpers;
using LangDictionary.Properties;
using MVVM.CustomControls;
using MVVM.Dictionary;
using System;
using System.Drawing;
using System.Linq;

namespace MVVM.Print
{
    /// <summary>
    /// Class that prints a PAT test report
    /// </summary>
    public partial class PatRaport : PrintMain, Interfaces.IPrintRaport
    {
        private bool printTitle = true;
        /// <summary>
        /// Inside DrawSummary a parameter with the same name hides this field.
        /// </summary>
        private string cultureInfo = String.Empty;

        /// <summary>
        /// Draw images from the test on a report
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="height"></param>
        /// <param name="pageWidth"></param>
        /// <param name="margineLeft"></param>
        /// <param name="enter"></param>
        /// <param name="pageHeight"></param>
        /// <param name="treeId"></param>
        /// <param name="images"></param>
        /// <returns></returns>
        private bool DrawImage(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter,
            float pageHeight, int treeId, TreeDetails[] images)
        {
            // Row capacity assumes 64 px slots, though each image advances x by 66. For example,
            // pageWidth 600 and margin 40 give 560 / 64 = 8.
            int countOfImagePerRow = (pageWidth - margineLeft) / 64;
            float widthOfImage = margineLeft;
            float testHeight = height;
            ImageProcessing imageProcessing = new ImageProcessing(64, 64);
            // Starting at numberOfSkipImage makes a call on a new page skip the images already
            // drawn on the previous page.
            for (int i = numberOfSkipImage; i < images.Length; i++)
            {
                PointF location = new PointF(widthOfImage, height + 1);
                // Each Value is base64 image data, decoded into a bitmap and resized by the
                // ImageProcessing built with 64 by 64. It is drawn one pixel below the current row
                // line.
                graphics.DrawImage(
                    imageProcessing.ImageResize(new Bitmap(imageProcessing.ConvertImageToBitMapImage(Convert.FromBase64String(images[i].Value)).StreamSource)),
                    location);
                // numberOfSkipImage counts each image once, right after it is drawn. It records
                // where the next page resumes drawing when the method returns true.
                numberOfSkipImage++;

                // Moves x one slot right: 64 px of image plus a 2 px gap.
                widthOfImage = widthOfImage + 66;
                // A row closes when i is a nonzero multiple of countOfImagePerRow - 1. With 8
                // slots that is after i = 7, 14 and so on, so the first row holds indices 0 to 7
                // and later rows hold seven each.
                if (i % (countOfImagePerRow - 1) == 0 && i != 0)
                {
                    // The 68 px row pitch clears the 64 px image drawn at height + 1 before the
                    // separator line.
                    height = height + 68;
                    graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
                    widthOfImage = margineLeft;
                    graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));

                    // At a page end the left and right borders run from testHeight, the top of
                    // this image block, down to the current height. The method then returns true,
                    // with numberOfSkipImage already pointing at the next undrawn image.
                    if (CheckIfEndOfPage(height, pageHeight))
                    {
                        DrawVerticalLine(ref graphics, testHeight, margineLeft, height, false);
                        DrawVerticalLine(ref graphics, testHeight, pageWidth, height, false);
                        return true;
                    }
                }
            }
            // The last row, full or partial, is closed by moving down one row pitch and drawing
            // both borders and the bottom line. Then enter is added as spacing before the next
            // section.
            height = height + 68;
            DrawVerticalLine(ref graphics, testHeight, margineLeft, height, false);
            DrawVerticalLine(ref graphics, testHeight, pageWidth, height, false);
            graphics.DrawLine(pen, new PointF(margineLeft, height), new PointF(pageWidth, height));
            height = height + enter;
            // Reset so the next test's images start again from index 0.
            numberOfSkipImage = 0;
            return false;
        }

        /// <summary>
        /// Draw a summary at the end of the page on a report
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="height"></param>
        /// <param name="pageWidth"></param>
        /// <param name="margineLeft"></param>
        /// <param name="enter"></param>
        /// <param name="pageHeight"></param>
        /// <param name="test"></param>
        /// <param name="nextTestDay"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        private bool DrawSummary(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter,
            float pageHeight,  Test test, TreeDetails nextTestDay,string cultureInfo)
        {
            // Splits the printable width into five columns, and every x below is margineLeft plus
            // a multiple of columnSize. For example, width 600 and margin 40 give 112, so the
            // right-hand labels sit at x 376.
            int columnSize = (pageWidth - margineLeft) / 5;
            // testHeight keeps the top of the summary for the inspector block. DrawColumnInRow
            // fills testHeight2 with the bottom of the row just drawn, and testHeight3 is the x of
            // the next cell.
            float testHeight = height;
            float testHeight2 = height;
            float testHeight3 = margineLeft;
            testHeight3 += columnSize * 3;
            Domain.Settings.Meter meter = DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.GetMeterById(test.MeterId);

            // Meter row: the label sits in the fourth column and the meter name with serial number
            // fills two columns from the fifth. When GetMeterById finds no meter, the value cell
            // is empty.
            if (printSettingExtension.Settings.Where(x => x.Key == SETTING_TYPES.PRINTING_SUMMARY_SECTION_METER.ToString()).FirstOrDefault().IsChecked)
            {
                DrawColumnInRow(ref graphics, Resource.Meter + ":", height, enter, columnSize, ref testHeight2, testHeight3);

                testHeight3 += columnSize;

                if (meter != null)
                {
                    DrawColumnInRow(ref graphics, meter.Name + " " + Resource.SN + ": " + meter.SerialNo, height, enter, columnSize*2, ref testHeight2,
                        testHeight3);
                }
                else
                {
                    DrawColumnInRow(ref graphics, "", height, enter, columnSize * 2, ref testHeight2,
                            testHeight3);
                }

              
                // Moves height to the row bottom and returns x to the label column so the next row
                // lines up.
                height = testHeight2;
                testHeight3 -= columnSize;
            }

            // The next calibration date shown here is the meter's TestDate, or empty text without
            // a meter.
            if (printSettingExtension.Settings.Where(x => x.Key == SETTING_TYPES.PRINTING_SUMMARY_INSPECTION_DATE_DUEDATE.ToString()).FirstOrDefault().IsChecked)
            {
                DrawColumnInRow(ref graphics, Resource.DateOfNextCalibration + ":", height, enter, columnSize, ref testHeight2, testHeight3);

                testHeight3 += columnSize;
                
               DrawColumnInRow(ref graphics, meter != null ? meter.TestDate.ToString(Constants.DateFormat) : "", height, enter, columnSize * 2, ref testHeight2,
                    testHeight3);
                testHeight3 -= columnSize;
                height = testHeight2;
            }

            DrawColumnInRow(ref graphics, Resource.TestDate + ":", height, enter, columnSize, ref testHeight2, testHeight3);

            testHeight3 += columnSize;

            DrawColumnInRow(ref graphics, test.TestDate.ToString(Constants.DateFormat), height, enter, columnSize, ref testHeight2,
                testHeight3);
            // The test date row is always printed, whatever the settings.
            height = testHeight2;

            testHeight3 = margineLeft;

            // Takes the first 10 characters of the detail's value as the date text. A null detail
            // or empty value gives an empty string, and the row prints a blank value.
            string nextDate = nextTestDay != null ? string.IsNullOrEmpty(nextTestDay.Value) ? string.Empty : nextTestDay.Value.Substring(0, 10): string.Empty;
            testHeight3 += columnSize * 3;
            DrawColumnInRow(ref graphics, Resource.TestNextDate + ":", height, enter, columnSize, ref testHeight2, testHeight3);

            testHeight3 += columnSize;
            if (!nextDate.Equals(string.Empty))
            {
                // For en-US the text is parsed with the current thread culture, and for any other
                // name with that named culture. Text that fails to parse prints today's date
                // instead.
                if (cultureInfo == "en-US")
                {
                    string date = string.Empty;
                    try
                    {
                        date = DateTime.Parse(nextDate).ToString(Constants.DateFormat);
                    }
                    catch (FormatException)
                    {
                        date = DateTime.Now.ToString(Constants.DateFormat);
                    }
                    DrawColumnInRow(ref graphics, date, height, enter, columnSize, ref testHeight2,
                        testHeight3);
                }
                else
                {
                    string date = string.Empty;
                    try
                    {
                        date = DateTime.Parse(nextDate, new System.Globalization.CultureInfo(cultureInfo)).ToString(Constants.DateFormat);
                    }
                    catch (FormatException)
                    {
                        date = DateTime.Now.ToString(Constants.DateFormat);
                    }
                    
                    DrawColumnInRow(ref graphics, date, height, enter, columnSize, ref testHeight2,
                        testHeight3);
                }

            }
            else
            {
                DrawColumnInRow(ref graphics, nextDate, height, enter, columnSize, ref testHeight2,
                       testHeight3);
            }

            height = testHeight2;
            // Returns x to the fourth column (margin + one column + two columns) for the overall
            // rating label, which spans two columns.
            testHeight3 = margineLeft+columnSize;

            testHeight3 += columnSize * 2;

            DrawColumnInRow(ref graphics, Resource.OverallRating + ":", height, enter, columnSize * 2, ref testHeight2, testHeight3);
            testHeight3 += columnSize;

            // For nl-NL the verdict value is drawn 20 px further right than for other cultures.
            if (cultureInfo == "nl-NL")
            {
                testHeight3 += 20;
            }
            // The numeric test.Evaluation is turned into the EVALUATION enum, and its display text
            // is looked up in VerdictDictionary.
            DrawColumnInRow(ref graphics, VerdictDictionary.GetValueName((EVALUATION)Enum.ToObject(typeof(EVALUATION), test.Evaluation)), height, enter, columnSize * 2, ref testHeight2,
                testHeight3);

            // Resets height to the top of the summary so the inspector details print beside the
            // right-hand rows rather than below them.
            height = testHeight;

            Domain.Settings.Person inspector = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetPersonById(test.InspectorId);

            PrintSummary(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, inspector);
            PrintStamp(ref graphics, ref height, pageWidth, margineLeft, enter, pageHeight, inspector);
            // Always returns false.
            return false;
        }

        /// <summary>
        /// Print stamp at the end of a report
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="height"></param>
        /// <param name="pageWidth"></param>
        /// <param name="margineLeft"></param>
        /// <param name="enter"></param>
        /// <param name="pageHeight"></param>
        /// <param name="inspector"></param>
        private void PrintStamp(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter,
            float pageHeight, Domain.Settings.Person inspector)
        {
            // Positions advance in a local copy, so the caller's height is not moved by the stamp
            // or the approval line.
            float testHeight = height;

            if (printSettingExtension.Settings.Where(x => x.Key == SETTING_TYPES.PRINTING_SUMMARY_STATEMENT_STAMP.ToString()).FirstOrDefault().IsChecked)
            {
                // The stamp image comes from the inspector's attachment. A found image reserves
                // 150 px below it, and a missing one leaves a 50 px gap.
                Image stamp = GetInspectorAttachment(inspector);
                if (stamp != null)
                {
                    graphics.DrawImage(stamp, new PointF(margineLeft, testHeight));
                    testHeight += 150;
                }
                else
                {
                    testHeight += 50;
                }

            }

            if (printSettingExtension.Settings.Where(x => x.Key == SETTING_TYPES.PRINTING_REPORT_APPROVED_SIGNATURE.ToString()).FirstOrDefault().IsChecked)
            {
                // Prints the Approved label followed by a dotted signature line at the left
                // margin, below any stamp space.
                DrawStringInRectangle(ref graphics, Resource.Approved + " .......................................................................", margineLeft, ref testHeight, pageWidth, enter, false, false);
            }
        }

        /// <summary>
        /// Print summary about Inspector
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="height"></param>
        /// <param name="pageWidth"></param>
        /// <param name="margineLeft"></param>
        /// <param name="enter"></param>
        /// <param name="pageHeight"></param>
        /// <param name="inspector"></param>
        /// <returns></returns>
        private bool PrintSummary(ref Graphics graphics, ref float height, int pageWidth, int margineLeft, float enter,
            float pageHeight, Domain.Settings.Person inspector)
        {
            // Uses the same five-column split as DrawSummary, with labels at margineLeft and
            // values starting 1.5 columns in.
            int columnSize = (pageWidth - margineLeft) / 5;
            float testHeight = height;
            

            // The inspector row is always printed, while the rows after it depend on their
            // settings.
            DrawColumnInRow(ref graphics, Resource.Inspector + ":", height, enter, columnSize, ref testHeight,
                margineLeft);

           
            // With a null inspector the ?. operator passes null as the value text, and the same
            // holds for the rows below.
            DrawColumnInRow(ref graphics, inspector?.Name, height, enter, columnSize, ref testHeight,
                margineLeft + columnSize*1.5f);

            height = testHeight;

            if (printSettingExtension.Settings.Where(x => x.Key == SETTING_TYPES.PRINTING_SUMMARY_PERMIT_ID.ToString()).FirstOrDefault().IsChecked)
            {
                DrawColumnInRow(ref graphics, Resource.PermitID + ":", height, enter, columnSize, ref testHeight,
                    margineLeft);

                DrawColumnInRow(ref graphics, inspector?.PermissionsNumber, height, enter, columnSize, ref testHeight,
                    margineLeft + columnSize * 1.5f);

                height = testHeight;
            }

            if (printSettingExtension.Settings.Where(x => x.Key == SETTING_TYPES.PRINTING_SUMMARY_PERMIT_DUEDATE.ToString()).FirstOrDefault().IsChecked)
            {
                DrawColumnInRow(ref graphics, Resource.ExpirationDateOfPermit + ":", height, enter, columnSize * 2, ref testHeight,
                    margineLeft);


                // The permit expiry prints as the first 10 characters of
                // TermOfValidity.ToString(). With a null inspector, null differs from
                // string.Empty, so the ?. chain again yields null.
                DrawColumnInRow(ref graphics, inspector?.TermOfValidity.ToString() != string.Empty ? inspector?.TermOfValidity.ToString().Substring(0, 10) : string.Empty, height, enter, columnSize, ref testHeight,
                    margineLeft + columnSize * 1.5f);

                height = testHeight;
            }

            // The CLIENT_EMAIL and CLIENT_PHONE settings show the inspector's own email and phone,
            // not a client's.
            if (printSettingExtension.Settings.Where(x => x.Key == SETTING_TYPES.PRINTING_SUMMARY_CLIENT_EMAIL.ToString()).FirstOrDefault().IsChecked)
            {
                DrawColumnInRow(ref graphics, Resource.Email + ":", height, enter, columnSize, ref testHeight,
                    margineLeft);

                DrawColumnInRow(ref graphics, inspector?.Email, height, enter, columnSize, ref testHeight,
                    margineLeft + columnSize * 1.5f);

                height = testHeight;
            }
            
            if (printSettingExtension.Settings.Where(x => x.Key == SETTING_TYPES.PRINTING_SUMMARY_CLIENT_PHONE.ToString()).FirstOrDefault().IsChecked)
            {
                DrawColumnInRow(ref graphics, Resource.PhoneNumber + ":", height, enter, columnSize, ref testHeight,
                    margineLeft);

                DrawColumnInRow(ref graphics, inspector?.PhoneNumber, height, enter, columnSize, ref testHeight,
                    margineLeft + columnSize * 1.5f);

                height = testHeight;
            }
            // Always returns false.
            return false;
        }

        /// <summary>
        /// Check if can print a header
        /// </summary>
        /// <param name="treeDetails"></param>
        /// <param name="check"></param>
        /// <returns></returns>
        private Tuple<string, string> CheckIfDrawHeader(TreeDetails[] treeDetails, CheckBoxExtended check)
        {
            // Returns a (label, value) pair for a header row, with the checkbox Content as label,
            // or null when the row should not print.
            for (int i = 0; i < treeDetails.Length; i++)
            {
                // Location settings are decided on the first detail alone, because this branch
                // returns on every path while i is 0. An empty array skips straight to the final
                // check.
                if (check.Key == SETTING_TYPES.PrintTestInstalationLocationAssetId.ToString() || check.Key == SETTING_TYPES.PrintTestInstalationLocation.ToString())
                {
                    if (!check.IsChecked)
                    {
                        return null;
                    }
                    Tree tree = null;
                    // A short-lived connection opens only to read the tree of the first detail.
                    // Name is used for the location and ShortName for the asset id.
                    using (var DbClient = new DatabaseConnection())
                    {
                        tree = DbClient.DbClient.ClientControllerManager.TreeControllers.GetTreeById(treeDetails[i].TreeId);
                    }
                    if (check.Key == SETTING_TYPES.PrintTestInstalationLocation.ToString())
                    {
                        return new Tuple<string, string>(check.Content, tree.Name);
                    }
                    else
                    {
                        return new Tuple<string, string>(check.Content, tree.ShortName);
                    }
                }

                // Other checkboxes match a detail whose Key parses to the checkbox's
                // TREE_DETAILS_DEVICE_TYPES value. The first match decides, and an unchecked box
                // returns null.
                if (check.Typ == EnumTools.TryParseEnum<TREE_DETAILS_DEVICE_TYPES>(treeDetails[i].Key))
                {
                    if (!check.IsChecked)
                    {
                        return null;
                    }
                    return new Tuple<string, string>(check.Content, treeDetails[i].Value);
                }

            }
            // If no detail matched, a checked, non-ignored checkbox still prints with its own
            // Value, and a null Value becomes an empty string.
            if (check.IsChecked && !check.Ignore)
            {
                return new Tuple<string, string>(check.Content, check.Value != null ? check.Value : "");

            }
            return null;
        }
    }
}
