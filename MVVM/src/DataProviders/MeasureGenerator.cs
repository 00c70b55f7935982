/*
 * Turns one test-point JSON object into a list of typed TestResult objects and an overall verdict.
 * getDetails is the entry point: it reads a measured array, a not-measured array and a skipped
 * array, and hands each to its own generator. Each generator parses an entry's measureType into an
 * EPAT8xMasureType and builds the matching result class. Measured entries copy readings, limits
 * and flags from MEASURE_* keys, while not-measured and skipped entries write "---" placeholders
 * and take limits and flags from configuration keys. Small helpers turn flag and result arrays
 * into labels, IEC status and verdicts, and getRCDResult walks the RCD step list to fill trip
 * times. No state is kept; data flows only through parameters and the list passed by reference.
 */
using DataTypes;
using DataTypes.Devices;
using Database;
using Database.Measurement;
using DataTypes.Enums;
using Helpers;
using Newtonsoft.Json.Linq;
using Reader5;
using System;
using System.Collections.Generic;
using System.Linq;
using static Helpers.Logger;

namespace MVVM.DataProviders
{
    /// <summary>
    /// Holds only static members, so it is used without creating an instance.
    /// </summary>
    public class MeasureGenerator
    {

        /// <summary>
        /// Processes the three source arrays in a fixed order, so the list holds all measured
        /// results first, then not-measured, then skipped, each group in JSON order. All three keys
        /// must be present and hold arrays, because each generator iterates its array directly.
        /// testPoint is passed by ref, but only its setters are called, so the caller's object is
        /// the one updated.
        /// </summary>
        public static void getDetails(JObject test, ref TestPoint testPoint)
        {
            // Measured entries carry instrument readings under the MEASURE_* keys plus a results
            // array that gives each verdict.
            JArray measured = (JArray)test.GetValue("measurement");
            // Not-measured entries carry only configuration (CONFIG_* limits and FLAGS), which is
            // why a separate generator reads them.
            JArray unmeasured = (JArray)test.GetValue("notMeasuredMeasurement");
            // Skipped entries have the same configuration-only shape as not-measured ones and
            // differ only in the verdict they get.
            JArray skipped = (JArray)test.GetValue("skippedMeasurement");
            // One list gathers all three groups; each generator appends to it and never clears it.
            List<TestResult> testResults = new List<TestResult>();
            // Runs first, so measured results lead the list.
            generateMeasuredTests(measured, ref testResults);
            // Appends after the measured results; an unknown measureType in the measured array
            // would already have thrown before this call.
            generateNotMeasuredTests(unmeasured, ref testResults);
            // Runs last, so skipped results end the list.
            generateSkippedMeasuredTests(skipped, ref testResults);
            // The list is handed over only after every generator has run, so the test point never
            // receives a partly built list.
            testPoint.setTestsList(testResults);
            // The overall verdict comes from the string "evaluate" field, not from the per-test
            // verdicts built above. Only the exact, case-sensitive text "Pass" gives PASS and any
            // other text gives FAIL, so "pass" gives FAIL. The field must be present, since its
            // value is used directly for the comparison.
            testPoint.setEvaluate((((string)test.GetValue("evaluate")).Equals("Pass") == true) ? EVALUATION.PASS : EVALUATION.FAIL);
        }

        /// <summary>
        /// Turns a Unix time in whole seconds, stored as text or a number, into a DateTime. Entries
        /// without the date key get the current local time instead, so placeholder results built in
        /// one call may carry slightly different times.
        /// </summary>
        private static DateTime getDateTime(JObject test)
        {
            // The value read below must be an integer; long.Parse rejects a fractional or empty
            // text with a FormatException, which would stop the whole getDetails call.
            if (test.ContainsKey(PropertyName.MEASURE_DATE))
            {
                // Seconds are added to midnight at the 1970 base with DateTimeKind.Unspecified, so
                // no time-zone shift is applied. Example: "86400" gives exactly one day after that
                // base, and "0" gives the base itself.
                return new DateTime(1970, 1, 1).AddSeconds(long.Parse((string)test.GetValue("dateOfMeasurement")));
            }
            // Fallback is local wall-clock time, unlike the parsed path, which carries no zone.
            return DateTime.Now;
        }

        /// <summary>
        /// Maps the insulation test-voltage flag to a display label such as "500 V". isNotMeasured
        /// picks the array: configuration FLAGS for not-measured and skipped entries,
        /// MEASURE_GLOBAL_FLAGS for measured ones. The chosen array must exist, because it is
        /// enumerated without a null check.
        /// </summary>
        private static String getRisoVoltage(JObject test, bool isNotMeasured)
        {
            JArray flags = (JArray)test.GetValue((isNotMeasured) ? PropertyName.FLAGS : PropertyName.MEASURE_GLOBAL_FLAGS);
            // Checks run from the lowest to the highest voltage and the first hit wins, so flags
            // ["Riso500V", "Riso1000V"] give "500 V". Matching is exact and case-sensitive, so
            // "riso500V" matches nothing.
            if (flags.Any(t => ((string)t).Equals("Riso100V")))
            {
                return "100 V";
            }
            else if (flags.Any(t => ((string)t).Equals("Riso250V")))
            {
                return "250 V";
            }
            else if (flags.Any(t => ((string)t).Equals("Riso500V")))
            {
                return "500 V";
            }
            else if (flags.Any(t => ((string)t).Equals("Riso1000V")))
            {
                return "1000 V";
            }
            // With no known voltage flag the label is an empty string, not null.
            return "";
        }

        /// <summary>
        /// Derives the IEC cord status from the results array of a measured entry, the same array
        /// getEvaluate reads for the verdict.
        /// </summary>
        private static IEC_STATUS_TYPES getIECStatus(JObject iecResult)
        {
            // The results array must be present, because it is enumerated directly.
            JArray IEC_RES = (JArray)iecResult.GetValue(PropertyName.MEASURE_RESULTS);
            // "Pass" anywhere in the array wins over every other entry, so ["Fail", "Pass"] still
            // gives OK.
            if (IEC_RES.Any(t => ((string)t).Equals("Pass")))
            {
                return IEC_STATUS_TYPES.OK;
            }
            else if (IEC_RES.Any(t => ((string)t).Equals("Fail")))
            {
                // Fault codes are looked at only when "Fail" is present, and they are tested in
                // this order with the first match returned, so ["Fail", "IecContL", "IecLNInv"]
                // gives L_N_INVERTED.
                if (IEC_RES.Any(t => ((string)t).Equals("IecLNInv")))
                {
                    return IEC_STATUS_TYPES.L_N_INVERTED;
                }
                else if (IEC_RES.Any(t => ((string)t).Equals("IecContLton")))
                {
                    return IEC_STATUS_TYPES.L_N_JUMPERED;
                }
                else if (IEC_RES.Any(t => ((string)t).Equals("IecContL")))
                {
                    return IEC_STATUS_TYPES.CONTINUITY_BETWEEN_L;
                }
                else if (IEC_RES.Any(t => ((string)t).Equals("IecContN")))
                {
                    return IEC_STATUS_TYPES.CONTINUITY_BETWEEN_N;
                }
            }
            // Reached when neither "Pass" nor "Fail" is in the array, or when "Fail" comes without
            // any of the four known codes. In that second case the status reads NOT_MEASURED while
            // the verdict from getEvaluate says FAIL.
            return IEC_STATUS_TYPES.NOT_MEASURED;
        }

        /// <summary>
        /// Reports whether the power reading used current clamps: true when the chosen flag array
        /// holds the exact "Power_CLAMPS" entry. The array is chosen by the same isNotMeasured rule
        /// as in getRisoVoltage.
        /// </summary>
        private static bool getClampUsage(JObject clamp, bool isNotMeasured)
        {
            return ((JArray)((isNotMeasured) ? clamp.GetValue(PropertyName.FLAGS) : clamp.GetValue(PropertyName.MEASURE_GLOBAL_FLAGS)))
                .Any(t => ((string)t).Equals("Power_CLAMPS"))
            ? true : false;
        }

        /// <summary>
        /// Builds one result per measured entry. Each case creates the concrete result type, sets
        /// the verdict through getEvaluate, copies readings and limits as strings, stamps the time
        /// and appends. An entry whose measureType parses to a value without a case here is dropped
        /// without a result or a log entry.
        /// </summary>
        private static void generateMeasuredTests(JArray testArray, ref List<TestResult> list)
        {

            // The foreach casts each element to JObject, so every element of the measured array
            // must be an object.
            foreach (JObject testJObject in testArray)
            {
                // Enum.Parse is case-sensitive here and throws on a name that EPAT8xMasureType
                // does not define, which ends the whole getDetails call; a numeric string parses
                // to the enum value with that number.
                EPAT8xMasureType currentTestType = (EPAT8xMasureType)Enum.Parse(typeof(EPAT8xMasureType), (string)testJObject.GetValue("measureType"));

                switch (currentTestType)
                {
                    // The protective-earth reading comes from MEASURE_RPE and its limit from the
                    // upper-limit key. The test-current label comes from the measured global
                    // flags, because isNotMeasured is false.
                    case EPAT8xMasureType.PEARTH:
                        {
                            RpeTestResult RpeTestResult = new RpeTestResult();
                            RpeTestResult.setVAL_Verdict(getEvaluate(testJObject));
                             // Casting a JToken to string gives null when the key is absent, so a
                             // missing reading is stored as null rather than raising an error.
                             RpeTestResult.setVAL_RPE_RPE((string)testJObject.GetValue(PropertyName.MEASURE_RPE));
                             RpeTestResult.setVAL_RPE_RPE_Limit((string)testJObject.GetValue(PropertyName.MEASURE_LIMIT_UP));
                             RpeTestResult.setVAL_RPE_In(getRpeCurrent(testJObject, false));
                            RpeTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(RpeTestResult);
                        }
                        break;
                    // The three insulation types read MEASURE_LIMIT_DOWN, while most other types
                    // here use the upper limit. RISO, RISOLWN and RISOWPE differ only in the
                    // result class they create.
                    case EPAT8xMasureType.RISO:
                        {
                            RisoTestResult RisoTestResult = new RisoTestResult();
                            RisoTestResult.setVAL_Verdict(getEvaluate(testJObject));
                             RisoTestResult.setVAL_RISO_RISO((string)testJObject.GetValue(PropertyName.MEASURE_RISO));
                             RisoTestResult.setVAL_RISO_RISO_Limit((string)testJObject.GetValue(PropertyName.MEASURE_LIMIT_DOWN));
                             // The voltage label comes from the measured global flags and is empty
                             // when no Riso voltage flag is set.
                             RisoTestResult.setVAL_RISO_Un(getRisoVoltage(testJObject, false));
                            RisoTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(RisoTestResult);
                        }
                        break;
                    // Same field set as RISO, stored in a RisoLNW object.
                    case EPAT8xMasureType.RISOLWN:
                        {
                            RisoLNW RisoLNW = new RisoLNW();
                            RisoLNW.setVAL_Verdict(getEvaluate(testJObject));
                             RisoLNW.setVAL_RISO_RISO((string)testJObject.GetValue(PropertyName.MEASURE_RISO));
                             RisoLNW.setVAL_RISO_RISO_Limit((string)testJObject.GetValue(PropertyName.MEASURE_LIMIT_DOWN));
                             RisoLNW.setVAL_RISO_Un(getRisoVoltage(testJObject, false));
                            RisoLNW.setDateTime(getDateTime(testJObject));
                            list.Add(RisoLNW);
                        }
                        break;
                    // Same field set again, stored in a RisoPEW object.
                    case EPAT8xMasureType.RISOWPE:
                        {
                            RisoPEW RisoPEW = new RisoPEW();
                            RisoPEW.setVAL_Verdict(getEvaluate(testJObject));
                             RisoPEW.setVAL_RISO_RISO((string)testJObject.GetValue(PropertyName.MEASURE_RISO));
                             RisoPEW.setVAL_RISO_RISO_Limit((string)testJObject.GetValue(PropertyName.MEASURE_LIMIT_DOWN));
                             RisoPEW.setVAL_RISO_Un(getRisoVoltage(testJObject, false));
                            RisoPEW.setDateTime(getDateTime(testJObject));
                            list.Add(RisoPEW);
                        }
                        break;
                    // RCD and PRCD hand the whole entry to getRCDResult, which also sets the
                    // verdict. The cast has to match the isPrcd argument, because that flag
                    // decides which class getRCDResult creates.
                    case EPAT8xMasureType.RCD:
                        {
                            RCDTestResult RCDTestResult = (RCDTestResult)getRCDResult(testJObject, false);
                            // The time is stamped here because getRCDResult never sets it.
                            RCDTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(RCDTestResult);
                        }
                        break;
                    // isPrcd true makes getRCDResult create and return a PRCDTestResult, matching
                    // this cast.
                    case EPAT8xMasureType.PRCD:
                        {
                            PRCDTestResult PRCDTestResult = (PRCDTestResult)getRCDResult(testJObject, true);
                            PRCDTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(PRCDTestResult);
                        }
                        break;
                    // Besides the reading and upper limit, this type stores the S variant of the
                    // reading and the FREQUENCY value.
                    case EPAT8xMasureType.IdeltaX:
                        {
                            IdeltaTestResult IdeltaTestResult = new IdeltaTestResult();
                            IdeltaTestResult.setVAL_Verdict(getEvaluate(testJObject));
                             IdeltaTestResult.setVAL_Idelta_Idelta((string)testJObject.GetValue(PropertyName.MEASURE_IDELTA));
                             // The upper limit is used, so a higher reading is the one checked
                             // against this bound.
                             IdeltaTestResult.setVAL_Idelta_Idelta_Limit((string)testJObject.GetValue(PropertyName.MEASURE_LIMIT_UP));
                             IdeltaTestResult.setVAL_Idelta_Idelta_S((string)testJObject.GetValue(PropertyName.MEASURE_IDELTA_S));
                             IdeltaTestResult.setVAL_Idelta_Idelta_Freq((string)testJObject.GetValue(PropertyName.FREQUENCY));
                            IdeltaTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IdeltaTestResult);
                        }
                        break;
                    // Only the reading and its upper limit are stored for this type.
                    case EPAT8xMasureType.ISUB:
                        {
                            IsubTestResult IsubTestResult = new IsubTestResult();
                            IsubTestResult.setVAL_Verdict(getEvaluate(testJObject));
                             IsubTestResult.setVAL_ISUB_ISUB((string)testJObject.GetValue(PropertyName.MEASURE_ISUB));
                             IsubTestResult.setVAL_ISUB_ISUB_Limit((string)testJObject.GetValue(PropertyName.MEASURE_LIMIT_UP));
                            IsubTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IsubTestResult);
                        }
                        break;
                    // IP and IPE both read MEASURE_IPE and MEASURE_IPE_S; IP differs in its result
                    // class and in the extra method field.
                    case EPAT8xMasureType.IP:
                        {
                            IpTestResult IpTestResult = new IpTestResult();
                            IpTestResult.setVAL_Verdict(getEvaluate(testJObject));
                             IpTestResult.setVAL_Ip_Ip((string)testJObject.GetValue(PropertyName.MEASURE_IPE));
                             // The method is not in the measurement data, so it is an empty string
                             // on every path, measured or not.
                             IpTestResult.setVAL_Ip_Ip_Method("");
                             IpTestResult.setVAL_Ip_Ip_S((string)testJObject.GetValue(PropertyName.MEASURE_IPE_S));
                             IpTestResult.setVAL_Ip_Ip_Limit((string)testJObject.GetValue(PropertyName.MEASURE_LIMIT_UP));
                             IpTestResult.setVAL_Ip_Ip_Frequency((string)testJObject.GetValue(PropertyName.FREQUENCY));
                            IpTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IpTestResult);
                        }
                        break;
                    // Same keys as IP, but stored in IpeTestResult and with no method field.
                    case EPAT8xMasureType.IPE:
                        {
                            IpeTestResult IpeTestResult = new IpeTestResult();
                            IpeTestResult.setVAL_Verdict(getEvaluate(testJObject));
                             IpeTestResult.setVAL_IPE_IPE((string)testJObject.GetValue(PropertyName.MEASURE_IPE));
                             IpeTestResult.setVAL_IPE_IPE_Limit((string)testJObject.GetValue(PropertyName.MEASURE_LIMIT_UP));
                             IpeTestResult.setVAL_IPE_IPE_Freq((string)testJObject.GetValue(PropertyName.FREQUENCY));
                             IpeTestResult.setVAL_IPE_IPE_S((string)testJObject.GetValue(PropertyName.MEASURE_IPE_S));
                            IpeTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IpeTestResult);
                        }
                        break;
                    // No numeric reading exists for this type; the status is taken from the same
                    // results array that gives the verdict, see getIECStatus.
                    case EPAT8xMasureType.IEC:
                        {
                            IECTestResult IECTestResult = new IECTestResult();
                            IECTestResult.setVAL_Verdict(getEvaluate(testJObject));
                            // For a failed check the status names the specific wiring fault code
                            // found, or NOT_MEASURED when none of the four codes is present.
                            IECTestResult.setVAL_Status(getIECStatus(testJObject));
                            IECTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IECTestResult);
                        }
                        break;
                    // The reading comes from the MEASURE_IT key, the same key the It case below
                    // uses for its value.
                    case EPAT8xMasureType.IL:
                        {
                            ILTestResult ILTestResult = new ILTestResult();
                            ILTestResult.setVAL_Verdict(getEvaluate(testJObject));
                             ILTestResult.setVAL_IL_IL((string)testJObject.GetValue(PropertyName.MEASURE_IT));
                             ILTestResult.setVAL_IL_IL_Limit((string)testJObject.GetValue(PropertyName.MEASURE_LIMIT_UP));
                            ILTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(ILTestResult);
                        }
                        break;
                    // Packs the checklist into one string: each item becomes its label, a U+0001
                    // separator, "1" or "-1", and a U+0002 terminator. An empty checklist gives an
                    // empty string.
                    case EPAT8xMasureType.VISUAL:
                        {
                            VisualTestResult VisualTestResult = new VisualTestResult();
                            string text = "";
                            // The checklist sits under a configuration key even for measured
                            // entries, and it must be an array of objects.
                            JArray visualTests = (JArray)testJObject.GetValue(PropertyName.CONFIG_VISUALTEXTS);
                            for (int i = 0; i < visualTests.Count; i++)
                            {
                                JObject item = (JObject)visualTests.ElementAt(i);
                                // Measured items take the label from "testName", unlike the
                                // not-measured and skipped paths, which read "value".
                                text += (string)item.GetValue("testName") + "\u0001";
                                // Here "evaluate" is text and only exact "positive" gives "1";
                                // anything else, "negative" included, gives "-1". Example: items A
                                // positive and B negative produce "A", U+0001, "1", U+0002, "B",
                                // U+0001, "-1", U+0002.
                                text += ((string)item.GetValue("evaluate")).Equals("positive") ? "1" : "-1";
                                text += "\u0002";
                            }
                            VisualTestResult.setVisualText(text);
                            VisualTestResult.setDateTime(getDateTime(testJObject));
                            VisualTestResult.setVAL_Verdict(getEvaluate(testJObject));
                            list.Add(VisualTestResult);
                        }
                        break;
                    // Power results copy nine readings from MEASURE_* keys, set the clamp flag,
                    // and leave the energy field E as an empty string, because no key supplies it.
                    case EPAT8xMasureType.POWER:
                        {
                            PowerTestResult PowerTestResult = new PowerTestResult();
                            PowerTestResult.setVAL_Verdict(getEvaluate(testJObject));
                            // E is not in the measurement data, so it is set to an empty string on
                            // every path.
                            PowerTestResult.setVAL_E("");
                             PowerTestResult.setVAL_S((string)testJObject.GetValue(PropertyName.MEASURE_POWER_S));
                             PowerTestResult.setVAL_P((string)testJObject.GetValue(PropertyName.MEASURE_POWER_P));
                             PowerTestResult.setVAL_PF((string)testJObject.GetValue(PropertyName.MEASURE_POWER_PF));
                             PowerTestResult.setVAL_I((string)testJObject.GetValue(PropertyName.MEASURE_CURRENT));
                             PowerTestResult.setVAL_U((string)testJObject.GetValue(PropertyName.MEASURE_VOLTAGE));
                            // Read from the measured global flags, since isNotMeasured is false.
                            PowerTestResult.setVAL_Clamp(getClampUsage(testJObject, false));
                             PowerTestResult.setVAL_Q((string)testJObject.GetValue(PropertyName.MEASURE_POWER_Q));
                             PowerTestResult.setVAL_THDu((string)testJObject.GetValue(PropertyName.MEASURE_POWER_THDU));
                             PowerTestResult.setVAL_THDi((string)testJObject.GetValue(PropertyName.MEASURE_POWER_THDI));
                             PowerTestResult.setVAL_CosPhi((string)testJObject.GetValue(PropertyName.MEASURE_POWER_COSFI));
                            PowerTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(PowerTestResult);
                        }
                        break;
                    // This is the only type that stores both an upper and a lower limit around its
                    // voltage reading.
                    case EPAT8xMasureType.PELV:
                        {
                            SELVPELVTestResult SELVPELVTestResult = new SELVPELVTestResult();
                            SELVPELVTestResult.setVAL_Verdict(getEvaluate(testJObject));
                             SELVPELVTestResult.setVAL_U_PELV((string)testJObject.GetValue(PropertyName.MEASURE_U));
                             SELVPELVTestResult.setVAL_U_PELV_Limit_UP((string)testJObject.GetValue(PropertyName.MEASURE_LIMIT_UP));
                             SELVPELVTestResult.setVAL_U_PELV_Limit_DOWN((string)testJObject.GetValue(PropertyName.MEASURE_LIMIT_DOWN));
                            SELVPELVTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(SELVPELVTestResult);
                        }
                        break;
                    // Like IdeltaX, this type stores the reading, its S variant, the upper limit
                    // and the frequency.
                    case EPAT8xMasureType.It:
                        {
                            ItTestResult ItTestResult = new ItTestResult();
                            ItTestResult.setVAL_Verdict(getEvaluate(testJObject));
                             ItTestResult.setVAL_It_It((string)testJObject.GetValue(PropertyName.MEASURE_IT));
                             ItTestResult.setVAL_It_It_Limit((string)testJObject.GetValue(PropertyName.MEASURE_LIMIT_UP));
                             ItTestResult.setVAL_It_It_S((string)testJObject.GetValue(PropertyName.MEASURE_IT_S));
                             ItTestResult.setVAL_It_It_Freq((string)testJObject.GetValue(PropertyName.FREQUENCY));
                            ItTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(ItTestResult);
                        }
                        break;
                    // The reading comes from MEASURE_UP and is checked against the upper limit
                    // only.
                    case EPAT8xMasureType.UPEAK:
                        {
                            UpPEAK UpPEAK = new UpPEAK();
                            UpPEAK.setVAL_Verdict(getEvaluate(testJObject));
                             UpPEAK.setVAL_U0_U0((string)testJObject.GetValue(PropertyName.MEASURE_UP));
                             UpPEAK.setVAL_U0_U0_Limit((string)testJObject.GetValue(PropertyName.MEASURE_LIMIT_UP));
                            UpPEAK.setDateTime(getDateTime(testJObject));
                            list.Add(UpPEAK);
                        }
                        break;
                    // The reading comes from MEASURE_UR with an upper limit only.
                    case EPAT8xMasureType.URMS:
                        {
                            UpRMS UpRMS = new UpRMS();
                            UpRMS.setVAL_Verdict(getEvaluate(testJObject));
                             UpRMS.setVAL_UR_UR((string)testJObject.GetValue(PropertyName.MEASURE_UR));
                             UpRMS.setVAL_UR_UR_Limit((string)testJObject.GetValue(PropertyName.MEASURE_LIMIT_UP));
                            UpRMS.setDateTime(getDateTime(testJObject));
                            list.Add(UpRMS);
                        }
                        break;
                    // The clamp current reuses MEASURE_CURRENT, the same key the POWER case reads
                    // for its current.
                    case EPAT8xMasureType.ICLAMP:
                        {
                            IclampTestResult IclampTestResult = new IclampTestResult();
                            IclampTestResult.setVAL_Verdict(getEvaluate(testJObject));
                             IclampTestResult.setVAL_Iclamp((string)testJObject.GetValue(PropertyName.MEASURE_CURRENT));
                             IclampTestResult.setVAL_Iclamp_Limit((string)testJObject.GetValue(PropertyName.MEASURE_LIMIT_UP));
                            IclampTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IclampTestResult);
                        }
                        break;
                }
            }
             
        }

        /// <summary>
        /// Per-entry verdict: PASS when the results array holds the exact string "Pass", otherwise
        /// FAIL, so an empty array gives FAIL. The array must be present, because it is cast and
        /// enumerated directly.
        /// </summary>
        private static EVALUATION getEvaluate(JObject test)
        {
            if (((JArray)test.GetValue(PropertyName.MEASURE_RESULTS)).Any(t => ((string)t).Equals("Pass")))
                return EVALUATION.PASS;
            else return EVALUATION.FAIL; 
        }

        /// <summary>
        /// Builds a placeholder RCD or PRCD result for entries that carry only configuration. Every
        /// trip-time slot gets "---", the verdict is SKIPPED or NOT_MEASURED according to
        /// isSkipped, and the rated current and method come from configuration keys instead of step
        /// flags. The Ia slots and the date are not set here; the caller stamps the date.
        /// </summary>
        private static TestResult getNotMeasuredRCDResult(JObject test, bool isPrcd, bool isSkipped)
        {
            if (isPrcd)
            {
                PRCDTestResult RCDTestResult = new PRCDTestResult();
                // Eight slots are filled: the 0.5x, 1x, 2x and 5x multipliers, each with a
                // Positive and a Negative variant.
                RCDTestResult.setVAL_RCD_taSinNegative05x("---");
                RCDTestResult.setVAL_RCD_taSinPositive05x("---");
                RCDTestResult.setVAL_RCD_taSinNegative1x("---");
                RCDTestResult.setVAL_RCD_taSinPositive1x("---");
                RCDTestResult.setVAL_RCD_taSinNegative2x("---");
                RCDTestResult.setVAL_RCD_taSinPositive2x("---");
                RCDTestResult.setVAL_RCD_taSinNegative5x("---");
                RCDTestResult.setVAL_RCD_taSinPositive5x("---");
                // isSkipped alone chooses between the two verdicts, so this builder serves both
                // the not-measured and the skipped generators.
                RCDTestResult.setVAL_Verdict((isSkipped == true) ? EVALUATION.SKIPPED : EVALUATION.NOT_MEASURED);
                // The configured value must be present and at least four characters long, since
                // the first "Prcd".Count() = 4 characters are cut off; a shorter value makes
                // Substring throw. Example: a six-character value keeps its last two characters.
                RCDTestResult.setVAL_RCD_Idn(test.GetValue(PropertyName.CONFIG_RCD_IDN).ToString().Substring("Prcd".Count()));
                // Method is "Short" only when the configured value is exactly "PrcdAC_Hi"; every
                // other value gives "Normal".
                RCDTestResult.setVAL_RCD_Metod((test.GetValue(PropertyName.CONFIG_RCD_FUSETYPE).ToString().Equals("PrcdAC_Hi")) ? "Short" : "Normal");
                   
                return RCDTestResult;
            }
            else if (isPrcd == false)
            {
                // Same layout as the PRCD branch, including the four-character cut on the Idn
                // value; only the result class differs.
                RCDTestResult RCDTestResult = new RCDTestResult();
                RCDTestResult.setVAL_RCD_taSinNegative05x("---");
                RCDTestResult.setVAL_RCD_taSinPositive05x("---");
                RCDTestResult.setVAL_RCD_taSinNegative1x("---");
                RCDTestResult.setVAL_RCD_taSinPositive1x("---");
                RCDTestResult.setVAL_RCD_taSinNegative2x("---");
                RCDTestResult.setVAL_RCD_taSinPositive2x("---");
                RCDTestResult.setVAL_RCD_taSinNegative5x("---");
                RCDTestResult.setVAL_RCD_taSinPositive5x("---");
                RCDTestResult.setVAL_Verdict((isSkipped == true) ? EVALUATION.SKIPPED : EVALUATION.NOT_MEASURED);
                RCDTestResult.setVAL_RCD_Idn(test.GetValue(PropertyName.CONFIG_RCD_IDN).ToString().Substring("Prcd".Count()));
                RCDTestResult.setVAL_RCD_Metod((test.GetValue(PropertyName.CONFIG_RCD_FUSETYPE).ToString().Equals("PrcdAC_Hi"))  ? "Short" : "Normal");
                return RCDTestResult;
            }
            return null;
        }

        /// <summary>
        /// Public, unlike the other flag helpers. It picks the flag array the same way as
        /// getRisoVoltage and returns the label of the first matching current flag, checked in the
        /// order 10 A, 25 A, 200 mA. Example: ["Rpe25A", "Rpe200mA"] gives "25 A". With none
        /// present the label is an empty string.
        /// </summary>
        public static string getRpeCurrent(JObject test, bool isNotMeasured)
        {
            JArray flags = (JArray)test.GetValue((isNotMeasured) ? PropertyName.FLAGS : PropertyName.MEASURE_GLOBAL_FLAGS);
            if (flags.Any(t => ((string)t).Equals("Rpe10A")))
            {
                return "10 A";
            }
            else if (flags.Any(t => ((string)t).Equals("Rpe25A")))
            {
                return "25 A";
            }
            else if (flags.Any(t => ((string)t).Equals("Rpe200mA")))
            {
                return "200 mA";
            }
            return "";
        }

        /// <summary>
        /// Builds placeholder results for tests that were configured but not run. Every case sets
        /// verdict NOT_MEASURED, writes "---" into the reading fields, and takes limits from
        /// CONFIG_LIMIT_UPPER or CONFIG_LIMIT_LOWER and flags from FLAGS, because these entries
        /// have no measurement keys. It covers the same 19 types as the measured generator and
        /// drops other types the same way.
        /// </summary>
        private static void generateNotMeasuredTests(JArray testArray, ref List<TestResult> list)
        {
            foreach (JObject testJObject in testArray)
            {
                // Same case-sensitive parse as the measured path; an unknown name throws and stops
                // the remaining work of getDetails.
                EPAT8xMasureType currentTestType = (EPAT8xMasureType)Enum.Parse(typeof(EPAT8xMasureType), (string)testJObject.GetValue("measureType"));
                switch (currentTestType)
                {
                    // The limit is the configured upper one, because no measured limit exists.
                    case EPAT8xMasureType.PEARTH:
                        {
                            RpeTestResult RpeTestResult = new RpeTestResult();
                            RpeTestResult.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            RpeTestResult.setVAL_RPE_RPE("---");
                            RpeTestResult.setVAL_RPE_RPE_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            // isNotMeasured true makes getRpeCurrent read the configuration FLAGS
                            // array.
                            RpeTestResult.setVAL_RPE_In(getRpeCurrent(testJObject, true));
                            RpeTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(RpeTestResult);
                        }
                        break;
                    // Insulation placeholders use the configured lower limit and take the voltage
                    // label from the configuration flags.
                    case EPAT8xMasureType.RISO:
                        {
                            RisoTestResult RisoTestResult = new RisoTestResult();
                            RisoTestResult.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            RisoTestResult.setVAL_RISO_RISO("---");
                            RisoTestResult.setVAL_RISO_RISO_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_LOWER));
                            RisoTestResult.setVAL_RISO_Un(getRisoVoltage(testJObject, true));
                            RisoTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(RisoTestResult);
                        }
                        break;
                    // Same placeholder layout as RISO, stored in a RisoLNW object.
                    case EPAT8xMasureType.RISOLWN:
                        {
                            RisoLNW RisoLNW = new RisoLNW();
                            RisoLNW.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            RisoLNW.setVAL_RISO_RISO("---");
                            RisoLNW.setVAL_RISO_RISO_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_LOWER));
                            RisoLNW.setVAL_RISO_Un(getRisoVoltage(testJObject, true));
                            RisoLNW.setDateTime(getDateTime(testJObject));
                            list.Add(RisoLNW);
                        }
                        break;
                    // Same placeholder layout as RISO, stored in a RisoPEW object.
                    case EPAT8xMasureType.RISOWPE:
                        {
                            RisoPEW RisoPEW = new RisoPEW();
                            RisoPEW.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            RisoPEW.setVAL_RISO_RISO("---");
                            RisoPEW.setVAL_RISO_RISO_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_LOWER));
                            RisoPEW.setVAL_RISO_Un(getRisoVoltage(testJObject, true));
                            RisoPEW.setDateTime(getDateTime(testJObject));
                            list.Add(RisoPEW);
                        }
                        break;
                    // No step data exists, so RCD goes through getNotMeasuredRCDResult with
                    // isSkipped false, which gives NOT_MEASURED.
                    case EPAT8xMasureType.RCD:
                        {
                            RCDTestResult RCDTestResult = (RCDTestResult)getNotMeasuredRCDResult(testJObject, false, false);
                            RCDTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(RCDTestResult);
                        }
                        break;
                    case EPAT8xMasureType.PRCD:
                        {
                            // Passing isPrcd true makes getNotMeasuredRCDResult return a
                            // PRCDTestResult, matching this cast.
                            PRCDTestResult RCDTestResult = (PRCDTestResult)getNotMeasuredRCDResult(testJObject, true, false);
                            RCDTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(RCDTestResult);
                        }
                        break;
                    // The reading, its S variant and the frequency are all placeholders; only the
                    // configured upper limit is real.
                    case EPAT8xMasureType.IdeltaX:
                        {
                            IdeltaTestResult IdeltaTestResult = new IdeltaTestResult();
                            IdeltaTestResult.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            IdeltaTestResult.setVAL_Idelta_Idelta("---");
                            IdeltaTestResult.setVAL_Idelta_Idelta_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            IdeltaTestResult.setVAL_Idelta_Idelta_S("---");
                            IdeltaTestResult.setVAL_Idelta_Idelta_Freq("---");
                            IdeltaTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IdeltaTestResult);
                        }
                        break;
                    case EPAT8xMasureType.ISUB:
                        {
                            IsubTestResult IsubTestResult = new IsubTestResult();
                            IsubTestResult.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            IsubTestResult.setVAL_ISUB_ISUB("---");
                            IsubTestResult.setVAL_ISUB_ISUB_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            IsubTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IsubTestResult);
                        }
                        break;
                    case EPAT8xMasureType.IP:
                        {
                            IpTestResult IpTestResult = new IpTestResult();
                            IpTestResult.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            IpTestResult.setVAL_Ip_Ip("---");
                            // The method stays empty, as on the measured path.
                            IpTestResult.setVAL_Ip_Ip_Method("");
                            IpTestResult.setVAL_Ip_Ip_S("---");
                            IpTestResult.setVAL_Ip_Ip_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            IpTestResult.setVAL_Ip_Ip_Frequency("---");
                            IpTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IpTestResult);
                        }
                        break;
                    case EPAT8xMasureType.IPE:
                        {
                            IpeTestResult IpeTestResult = new IpeTestResult();
                            IpeTestResult.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            IpeTestResult.setVAL_IPE_IPE("---");
                            IpeTestResult.setVAL_IPE_IPE_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            IpeTestResult.setVAL_IPE_IPE_Freq("---");
                            IpeTestResult.setVAL_IPE_IPE_S("---");
                            IpeTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IpeTestResult);
                        }
                        break;
                    // The status is fixed to NOT_MEASURED without reading any results array.
                    case EPAT8xMasureType.IEC:
                        {
                            IECTestResult IECTestResult = new IECTestResult();
                            IECTestResult.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            IECTestResult.setVAL_Status(IEC_STATUS_TYPES.NOT_MEASURED);
                            IECTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IECTestResult);
                        }
                        break;
                    // Unlike the other placeholders, the reading here is taken from MEASURE_IT
                    // instead of "---", so it holds whatever that key carries, or null when the
                    // entry has no such key.
                    case EPAT8xMasureType.IL:
                        {
                            ILTestResult ILTestResult = new ILTestResult();
                            ILTestResult.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            ILTestResult.setVAL_IL_IL((string)testJObject.GetValue(PropertyName.MEASURE_IT));
                            ILTestResult.setVAL_IL_IL_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            ILTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(ILTestResult);
                        }
                        break;
                    // Not-measured checklist items take the label from "value" and read "evaluate"
                    // as a boolean, not as the text used on the measured path.
                    case EPAT8xMasureType.VISUAL:
                        {
                            VisualTestResult VisualTestResult = new VisualTestResult();
                            string text = "";
                            JArray visualTests = (JArray)testJObject.GetValue(PropertyName.CONFIG_VISUALTEXTS);
                            for (int i = 0; i < visualTests.Count; i++)
                            {
                                JObject item = (JObject)visualTests.ElementAt(i);
                                text += (string)item.GetValue("value") + "\u0001";
                                // Adding an int to the string appends its decimal text, so true
                                // gives "1" and false gives "-1", the same encoding the measured
                                // path produces.
                                text += ((bool)item.GetValue("evaluate")) ? 1 : -1;
                                text += "\u0002";
                            }
                            VisualTestResult.setVisualText(text);
                            VisualTestResult.setDateTime(getDateTime(testJObject));
                            VisualTestResult.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            list.Add(VisualTestResult);
                        }
                        break;
                    // Apart from the verdict, clamp usage is the only Power field filled from
                    // data, because it comes from the configuration flags.
                    case EPAT8xMasureType.POWER:
                        {
                            PowerTestResult PowerTestResult = new PowerTestResult();
                            PowerTestResult.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            PowerTestResult.setVAL_E("");
                            PowerTestResult.setVAL_S("---");
                            PowerTestResult.setVAL_P("---");
                            PowerTestResult.setVAL_PF("---");
                            PowerTestResult.setVAL_I("---");
                            PowerTestResult.setVAL_U("---");
                            // isNotMeasured true selects the configuration FLAGS array for the
                            // clamp check.
                            PowerTestResult.setVAL_Clamp(getClampUsage(testJObject, true));
                            PowerTestResult.setVAL_Q("---");
                            PowerTestResult.setVAL_THDu("---");
                            PowerTestResult.setVAL_THDi("---");
                            PowerTestResult.setVAL_CosPhi("---");
                            PowerTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(PowerTestResult);
                        }
                        break;
                    // Both configured limits are copied, matching the two-limit layout of the
                    // measured PELV case.
                    case EPAT8xMasureType.PELV:
                        {
                            SELVPELVTestResult SELVPELVTestResult = new SELVPELVTestResult();
                            SELVPELVTestResult.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            SELVPELVTestResult.setVAL_U_PELV("---");
                            SELVPELVTestResult.setVAL_U_PELV_Limit_UP((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            SELVPELVTestResult.setVAL_U_PELV_Limit_DOWN((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_LOWER));
                            SELVPELVTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(SELVPELVTestResult);
                        }
                        break;
                    // All three readings are placeholders; only the configured upper limit is
                    // real.
                    case EPAT8xMasureType.It:
                        {
                            ItTestResult ItTestResult = new ItTestResult();
                            ItTestResult.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            ItTestResult.setVAL_It_It("---");
                            ItTestResult.setVAL_It_It_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            ItTestResult.setVAL_It_It_S("---");
                            ItTestResult.setVAL_It_It_Freq("---");
                            ItTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(ItTestResult);
                        }
                        break;
                    // Only the configured upper limit is real here; the reading is a placeholder.
                    case EPAT8xMasureType.UPEAK:
                        {
                            UpPEAK UpPEAK = new UpPEAK();
                            UpPEAK.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            UpPEAK.setVAL_U0_U0("---");
                            UpPEAK.setVAL_U0_U0_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            UpPEAK.setDateTime(getDateTime(testJObject));
                            list.Add(UpPEAK);
                        }
                        break;
                    // Same layout as UPEAK, with the reading placeholder in the UR field.
                    case EPAT8xMasureType.URMS:
                        {
                            UpRMS UpRMS = new UpRMS();
                            UpRMS.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            UpRMS.setVAL_UR_UR("---");
                            UpRMS.setVAL_UR_UR_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            UpRMS.setDateTime(getDateTime(testJObject));
                            list.Add(UpRMS);
                        }
                        break;
                    // The clamp current is a placeholder and the limit is the configured upper
                    // one.
                    case EPAT8xMasureType.ICLAMP:
                        {
                            IclampTestResult IclampTestResult = new IclampTestResult();
                            IclampTestResult.setVAL_Verdict(EVALUATION.NOT_MEASURED);
                            IclampTestResult.setVAL_Iclamp("---");
                            IclampTestResult.setVAL_Iclamp_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            IclampTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IclampTestResult);
                        }
                        break;
                }
            }

        }
        
        /// <summary>
        /// Mirrors generateNotMeasuredTests for entries from the skipped array: same keys,
        /// placeholders and helpers, but every verdict is SKIPPED. Keeping the two placeholder
        /// layouts identical means both groups show the same fields to whatever displays the list.
        /// </summary>
        private static void generateSkippedMeasuredTests(JArray testArray, ref List<TestResult> list)
        {
            foreach (JObject testJObject in testArray)
            {
                // Same parse as the other generators; an unknown name throws and ends the
                // getDetails call.
                EPAT8xMasureType currentTestType = (EPAT8xMasureType)Enum.Parse(typeof(EPAT8xMasureType), (string)testJObject.GetValue("measureType"));
                switch (currentTestType)
                {
                    // Flags are read with isNotMeasured true, because skipped entries carry
                    // configuration FLAGS rather than measured global flags.
                    case EPAT8xMasureType.PEARTH:
                        {
                            RpeTestResult RpeTestResult = new RpeTestResult();
                            RpeTestResult.setVAL_Verdict(EVALUATION.SKIPPED);
                            RpeTestResult.setVAL_RPE_RPE("---");
                            RpeTestResult.setVAL_RPE_RPE_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            RpeTestResult.setVAL_RPE_In(getRpeCurrent(testJObject, true));
                            RpeTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(RpeTestResult);
                        }
                        break;
                    case EPAT8xMasureType.RISO:
                        {
                            RisoTestResult RisoTestResult = new RisoTestResult();
                            RisoTestResult.setVAL_Verdict(EVALUATION.SKIPPED);
                            RisoTestResult.setVAL_RISO_RISO("---");
                            RisoTestResult.setVAL_RISO_RISO_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_LOWER));
                            RisoTestResult.setVAL_RISO_Un(getRisoVoltage(testJObject, true));
                            RisoTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(RisoTestResult);
                        }
                        break;
                    // The local is spelled RisoLWN here but holds a RisoLNW object, the same class
                    // the other generators use for this type.
                    case EPAT8xMasureType.RISOLWN:
                        {
                            RisoLNW RisoLWN = new RisoLNW();
                            RisoLWN.setVAL_Verdict(EVALUATION.SKIPPED);
                            RisoLWN.setVAL_RISO_RISO("---");
                            RisoLWN.setVAL_RISO_RISO_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_LOWER));
                            RisoLWN.setVAL_RISO_Un(getRisoVoltage(testJObject, true));
                            RisoLWN.setDateTime(getDateTime(testJObject));
                            list.Add(RisoLWN);
                        }
                        break;
                    case EPAT8xMasureType.RISOWPE:
                        {
                            RisoPEW RisoPEW = new RisoPEW();
                            RisoPEW.setVAL_Verdict(EVALUATION.SKIPPED);
                            RisoPEW.setVAL_RISO_RISO("---");
                            RisoPEW.setVAL_RISO_RISO_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_LOWER));
                            RisoPEW.setVAL_RISO_Un(getRisoVoltage(testJObject, true));
                            RisoPEW.setDateTime(getDateTime(testJObject));
                            list.Add(RisoPEW);
                        }
                        break;
                    // getNotMeasuredRCDResult with isSkipped true gives the SKIPPED verdict, with
                    // the same "---" trip times as the not-measured path.
                    case EPAT8xMasureType.RCD:
                        {
                            RCDTestResult RCDTestResult = (RCDTestResult)getNotMeasuredRCDResult(testJObject, false, true);
                            RCDTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(RCDTestResult);
                        }
                        break;
                    case EPAT8xMasureType.PRCD:
                        {
                            // isPrcd true makes getNotMeasuredRCDResult create a PRCDTestResult,
                            // matching this cast.
                            PRCDTestResult RCDTestResult = (PRCDTestResult)getNotMeasuredRCDResult(testJObject, true, true);
                            RCDTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(RCDTestResult);
                        }
                        break;
                    case EPAT8xMasureType.IdeltaX:
                        {
                            IdeltaTestResult IdeltaTestResult = new IdeltaTestResult();
                            IdeltaTestResult.setVAL_Verdict(EVALUATION.SKIPPED);
                            IdeltaTestResult.setVAL_Idelta_Idelta("---");
                            IdeltaTestResult.setVAL_Idelta_Idelta_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            IdeltaTestResult.setVAL_Idelta_Idelta_S("---");
                            IdeltaTestResult.setVAL_Idelta_Idelta_Freq("---");
                            IdeltaTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IdeltaTestResult);
                        }
                        break;
                    case EPAT8xMasureType.ISUB:
                        {
                            IsubTestResult IsubTestResult = new IsubTestResult();
                            IsubTestResult.setVAL_Verdict(EVALUATION.SKIPPED);
                            IsubTestResult.setVAL_ISUB_ISUB("---");
                            IsubTestResult.setVAL_ISUB_ISUB_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            IsubTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IsubTestResult);
                        }
                        break;
                    case EPAT8xMasureType.IP:
                        {
                            IpTestResult IpTestResult = new IpTestResult();
                            IpTestResult.setVAL_Verdict(EVALUATION.SKIPPED);
                            IpTestResult.setVAL_Ip_Ip("---");
                            IpTestResult.setVAL_Ip_Ip_Method("");
                            IpTestResult.setVAL_Ip_Ip_S("---");
                            IpTestResult.setVAL_Ip_Ip_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            IpTestResult.setVAL_Ip_Ip_Frequency("---");
                            IpTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IpTestResult);
                        }
                        break;
                    case EPAT8xMasureType.IPE:
                        {
                            IpeTestResult IpeTestResult = new IpeTestResult();
                            IpeTestResult.setVAL_Verdict(EVALUATION.SKIPPED);
                            IpeTestResult.setVAL_IPE_IPE("---");
                            IpeTestResult.setVAL_IPE_IPE_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            IpeTestResult.setVAL_IPE_IPE_Freq("---");
                            IpeTestResult.setVAL_IPE_IPE_S("---");
                            IpeTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IpeTestResult);
                        }
                        break;
                    // Status is fixed to NOT_MEASURED even though the verdict is SKIPPED, as it is
                    // for not-measured entries.
                    case EPAT8xMasureType.IEC:
                        {
                            IECTestResult IECTestResult = new IECTestResult();
                            IECTestResult.setVAL_Verdict(EVALUATION.SKIPPED);
                            IECTestResult.setVAL_Status(IEC_STATUS_TYPES.NOT_MEASURED);
                            IECTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IECTestResult);
                        }
                        break;
                    // As in the not-measured generator, the reading is taken from MEASURE_IT
                    // rather than set to "---".
                    case EPAT8xMasureType.IL:
                        {
                            ILTestResult ILTestResult = new ILTestResult();
                            ILTestResult.setVAL_Verdict(EVALUATION.SKIPPED);
                            ILTestResult.setVAL_IL_IL((string)testJObject.GetValue(PropertyName.MEASURE_IT));
                            ILTestResult.setVAL_IL_IL_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            ILTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(ILTestResult);
                        }
                        break;
                    // Uses the same "value" label and boolean "evaluate" format as the
                    // not-measured checklist.
                    case EPAT8xMasureType.VISUAL:
                        {
                            VisualTestResult VisualTestResult = new VisualTestResult();
                            string text = "";
                            JArray visualTests = (JArray)testJObject.GetValue(PropertyName.CONFIG_VISUALTEXTS);
                            for (int i = 0; i < visualTests.Count; i++)
                            {
                                JObject item = (JObject)visualTests.ElementAt(i);
                                text += (string)item.GetValue("value") + "\u0001";
                                text += ((bool)item.GetValue("evaluate")) ? 1 : -1;
                                text += "\u0002";
                            }
                            VisualTestResult.setVisualText(text);
                            VisualTestResult.setDateTime(getDateTime(testJObject));
                            VisualTestResult.setVAL_Verdict(EVALUATION.SKIPPED);
                            list.Add(VisualTestResult);
                        }
                        break;
                    // Only the clamp flag is read from data; every reading is a placeholder and E
                    // stays empty.
                    case EPAT8xMasureType.POWER:
                        {
                            PowerTestResult PowerTestResult = new PowerTestResult();
                            PowerTestResult.setVAL_Verdict(EVALUATION.SKIPPED);
                            PowerTestResult.setVAL_E("");
                            PowerTestResult.setVAL_S("---");
                            PowerTestResult.setVAL_P("---");
                            PowerTestResult.setVAL_PF("---");
                            PowerTestResult.setVAL_I("---");
                            PowerTestResult.setVAL_U("---");
                            PowerTestResult.setVAL_Clamp(getClampUsage(testJObject, true));
                            PowerTestResult.setVAL_Q("---");
                            PowerTestResult.setVAL_THDu("---");
                            PowerTestResult.setVAL_THDi("---");
                            PowerTestResult.setVAL_CosPhi("---");
                            PowerTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(PowerTestResult);
                        }
                        break;
                    // Both configured limits are copied, as on the other PELV paths.
                    case EPAT8xMasureType.PELV:
                        {
                            SELVPELVTestResult SELVPELVTestResult = new SELVPELVTestResult();
                            SELVPELVTestResult.setVAL_Verdict(EVALUATION.SKIPPED);
                            SELVPELVTestResult.setVAL_U_PELV("---");
                            SELVPELVTestResult.setVAL_U_PELV_Limit_UP((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            SELVPELVTestResult.setVAL_U_PELV_Limit_DOWN((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_LOWER));
                            SELVPELVTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(SELVPELVTestResult);
                        }
                        break;
                    case EPAT8xMasureType.It:
                        {
                            ItTestResult ItTestResult = new ItTestResult();
                            ItTestResult.setVAL_Verdict(EVALUATION.SKIPPED);
                            ItTestResult.setVAL_It_It("---");
                            ItTestResult.setVAL_It_It_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            ItTestResult.setVAL_It_It_S("---");
                            ItTestResult.setVAL_It_It_Freq("---");
                            ItTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(ItTestResult);
                        }
                        break;
                    case EPAT8xMasureType.UPEAK:
                        {
                            UpPEAK UpPEAK = new UpPEAK();
                            UpPEAK.setVAL_Verdict(EVALUATION.SKIPPED);
                            UpPEAK.setVAL_U0_U0("---");
                            UpPEAK.setVAL_U0_U0_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            UpPEAK.setDateTime(getDateTime(testJObject));
                            list.Add(UpPEAK);
                        }
                        break;
                    case EPAT8xMasureType.URMS:
                        {
                            UpRMS UpRMS = new UpRMS();
                            UpRMS.setVAL_Verdict(EVALUATION.SKIPPED);
                            UpRMS.setVAL_UR_UR("---");
                            UpRMS.setVAL_UR_UR_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            UpRMS.setDateTime(getDateTime(testJObject));
                            list.Add(UpRMS);
                        }
                        break;
                    case EPAT8xMasureType.ICLAMP:
                        {
                            IclampTestResult IclampTestResult = new IclampTestResult();
                            IclampTestResult.setVAL_Verdict(EVALUATION.SKIPPED);
                            IclampTestResult.setVAL_Iclamp("---");
                            IclampTestResult.setVAL_Iclamp_Limit((string)testJObject.GetValue(PropertyName.CONFIG_LIMIT_UPPER));
                            IclampTestResult.setDateTime(getDateTime(testJObject));
                            list.Add(IclampTestResult);
                        }
                        break;
                }
            }

        }

        /// <summary>
        /// Builds a measured RCD or PRCD result from the entry's step list. isPrcd decides which
        /// class is created, and only that instance is filled and returned. Each step contributes
        /// through its flags: PrcdIA writes the trip current, PrcdM05, PrcdM1, PrcdM2 and PrcdM5
        /// write the trip time, and PrcdPhase180 picks the Positive slot over the Negative one. The
        /// Idn comes from the last flag of the first usable step, the method from the first stored
        /// step, and the verdict from the entry's own results array.
        /// </summary>
        private static TestResult getRCDResult(JObject test, bool isPrcd)
        {
            // Starts as an empty array, so a failed read below still leaves an empty list to
            // iterate.
            JArray results = new JArray();
            // Exactly one of the two locals is created below; the other stays null and is never
            // touched, because every write is guarded by the same isPrcd test.
            RCDTestResult RCDTestResult = null;
            PRCDTestResult PRCDTestResult = null;
            if (isPrcd)
            {
                PRCDTestResult = new PRCDTestResult();
            }
            else
            {
                RCDTestResult = new RCDTestResult();
            }
            try
            {
                // If the value is not an array the cast throws, the error is logged, and results
                // stays the empty array created above.
                results = (JArray)test.GetValue(PropertyName.MEASURE_STEP);
            }
            catch(Exception ex)
            {
                LogError(ex, "getRCDResult Error");
            }
            // With no steps, the entry itself becomes the only step, so its top-level flags and
            // time are read directly.
            if (results.Count() == 0)
            {
                // When the step array was read without error, results is that same JArray object
                // inside the entry, so the added entry also appears in the entry's step array, and
                // the method lookup at the end finds it at index 0.
                results.Add(test);
            }
            // Empty until a step supplies the rated current; the check near the end of the loop
            // uses this to fill it only once.
            string compensationIdn = "";
            for (int i = 0; i < results.Count(); i++)
            {
                JObject resultObject = null;
                try
                {
                    // Each step must be an object; a failed cast is logged and leaves resultObject
                    // null.
                    resultObject = (JObject)results.ElementAt(i);
                }
                catch (Exception ex)
                {
                    LogError(ex, "getRCDResult Error");
                }

                JArray flags = null;
                try
                {
                    // The flag array of this step selects which slots the step fills; a failed
                    // read is logged and leaves flags null.
                    flags = (JArray)resultObject.GetValue(PropertyName.MEASURE_GLOBAL_FLAGS);
                }
                catch (Exception ex)
                {
                    LogError(ex, "getRCDResult Error");
                }

                string time = null; 
                try
                {
                    // The trip time is kept as the JSON text of MEASURE_RCD_TIME and is written
                    // into every time slot this step's flags select.
                    time = (resultObject.GetValue(PropertyName.MEASURE_RCD_TIME)).ToString();
                }
                catch (Exception ex)
                {
                    LogError(ex, "getRCDResult Error");
                }


                // PrcdIA marks a trip-current step; together with PrcdPhase180 the reading goes to
                // the Positive Ia slot.
                if (flags.Any(t => ((string)t).Equals("PrcdIA")))
                {
                    if (flags.Any(t => ((string)t).Equals("PrcdPhase180")))
                    {
                        if (isPrcd)
                        {
                            try
                            {
                                // Each Ia write is guarded on its own, so a missing MEASURE_RCD_IA
                                // value is logged and the slot stays unset without stopping the
                                // loop.
                                PRCDTestResult.setVAL_RCD_IaSinPositive(resultObject.GetValue(PropertyName.MEASURE_RCD_IA).ToString());
                            }
                            catch (Exception ex)
                            {
                                LogError(ex, "getRCDResult Error");
                            }
                        }
                        else
                        {
                            try
                            {
                                RCDTestResult.setVAL_RCD_IaSinPositive(resultObject.GetValue(PropertyName.MEASURE_RCD_IA).ToString());
                            }
                            catch (Exception ex)
                            {
                                LogError(ex, "getRCDResult Error");
                            }
                        }
                    }
                }
                    // The same flag without PrcdPhase180 fills the Negative Ia slot; the two
                    // blocks exclude each other, so one step writes at most one Ia slot.
                    if (flags.Any(t => ((string)t).Equals("PrcdIA")))
                {
                    if (!flags.Any(t => ((string)t).Equals("PrcdPhase180")))
                    {
                        if (isPrcd)
                        {
                            try
                            {
                                PRCDTestResult.setVAL_RCD_IaSinNegative(resultObject.GetValue(PropertyName.MEASURE_RCD_IA).ToString());
                            }
                            catch (Exception ex)
                            {
                                LogError(ex, "getRCDResult Error");
                            }
                        }
                        else
                        {
                            try
                            {
                                RCDTestResult.setVAL_RCD_IaSinNegative(resultObject.GetValue(PropertyName.MEASURE_RCD_IA).ToString());
                            }
                            catch (Exception ex)
                            {
                                LogError(ex, "getRCDResult Error");
                            }
                        }
                    }
                }

                // Each multiplier follows the same pattern: the flag plus PrcdPhase180 gives the
                // Positive slot, the flag alone gives the Negative slot. Example: step flags
                // ["PrcdM05", "PrcdPhase180"] with time "25" set taSinPositive05x to "25". A step
                // with several multiplier flags fills several slots with the same time, and a
                // later step with the same flags overwrites an earlier one.
                if (flags.Any(t => ((string)t).Equals("PrcdM05")))
                {
                    if (flags.Any(t => ((string)t).Equals("PrcdPhase180")))
                    {
                        if (isPrcd)
                        {
                            PRCDTestResult.setVAL_RCD_taSinPositive05x((time));
                        }
                        else
                        {
                            RCDTestResult.setVAL_RCD_taSinPositive05x(( time));
                        }
                    }
                }
                // Without PrcdPhase180 the 0.5x time goes to the Negative slot instead.
                if (flags.Any(t => ((string)t).Equals("PrcdM05")))
                {
                    if (!flags.Any(t => ((string)t).Equals("PrcdPhase180")))
                    {
                        if (isPrcd)
                        {
                            PRCDTestResult.setVAL_RCD_taSinNegative05x((time));
                        }
                        else
                        {
                            RCDTestResult.setVAL_RCD_taSinNegative05x((time));
                        }
                    }
                }

                // One-times multiplier, Positive slot when PrcdPhase180 is present.
                if (flags.Any(t => ((string)t).Equals("PrcdM1")))
                {
                    if (flags.Any(t => ((string)t).Equals("PrcdPhase180")))
                    {
                        if (isPrcd)
                        {
                            PRCDTestResult.setVAL_RCD_taSinPositive1x((time));
                        }
                        else
                        {
                            RCDTestResult.setVAL_RCD_taSinPositive1x((time));
                        }
                    }
                }
                // One-times multiplier, Negative slot when PrcdPhase180 is absent.
                if (flags.Any(t => ((string)t).Equals("PrcdM1")))
                {
                    if (!flags.Any(t => ((string)t).Equals("PrcdPhase180")))
                    {
                        if (isPrcd)
                        {
                            PRCDTestResult.setVAL_RCD_taSinNegative1x((time));
                        }
                        else
                        {
                            RCDTestResult.setVAL_RCD_taSinNegative1x((time));
                        }
                    }
                }

                // Two-times multiplier, Positive slot when PrcdPhase180 is present.
                if (flags.Any(t => ((string)t).Equals("PrcdM2")))
                {
                    if (flags.Any(t => ((string)t).Equals("PrcdPhase180")))
                    {
                        if (isPrcd)
                        {
                            PRCDTestResult.setVAL_RCD_taSinPositive2x((time));
                        }
                        else
                        {
                            RCDTestResult.setVAL_RCD_taSinPositive2x((time));
                        }
                    }
                }
                // Two-times multiplier, Negative slot when PrcdPhase180 is absent.
                if (flags.Any(t => ((string)t).Equals("PrcdM2")))
                {
                    if (!flags.Any(t => ((string)t).Equals("PrcdPhase180")))
                    {
                        if (isPrcd)
                        {
                            PRCDTestResult.setVAL_RCD_taSinNegative2x((time));
                        }
                        else
                        {
                            RCDTestResult.setVAL_RCD_taSinNegative2x((time));
                        }
                    }
                }

                // Five-times multiplier, Positive slot when PrcdPhase180 is present.
                if (flags.Any(t => ((string)t).Equals("PrcdM5")))
                {
                    if (flags.Any(t => ((string)t).Equals("PrcdPhase180")))
                    {
                        if (isPrcd)
                        {
                            PRCDTestResult.setVAL_RCD_taSinPositive5x((time));
                        }
                        else
                        {
                            RCDTestResult.setVAL_RCD_taSinPositive5x((time));
                        }
                    }
                } 
                // Five-times multiplier, Negative slot when PrcdPhase180 is absent.
                if (flags.Any(t => ((string)t).Equals("PrcdM5")))
                {
                    if (!flags.Any(t => ((string)t).Equals("PrcdPhase180")))
                    {
                        if (isPrcd)
                        {
                            PRCDTestResult.setVAL_RCD_taSinNegative5x((time));
                        }
                        else
                        {
                            RCDTestResult.setVAL_RCD_taSinNegative5x((time));
                        }
                    }
                }


                // Runs on each step until compensationIdn becomes non-empty; after that the value
                // stays fixed for the rest of the loop.
                if (string.IsNullOrEmpty(compensationIdn))
                {
                    // The rated-current flag is expected at the end of the step's flag list, so
                    // the last index is taken.
                    int lastId = flags.Count() - 1;
                    string lastFlag = null;
                    try
                    {
                        // An empty flag list gives index -1, which makes ElementAt throw; the
                        // error is logged and lastFlag stays null.
                        lastFlag = (string)flags.ElementAt(lastId);
                    }
                    catch (Exception ex)
                    {
                        LogError(ex, "getRCDResult Error");
                    }

                    // Cuts the length of "Prcd", four characters, from the front, so a last flag
                    // "PrcdABC" gives "ABC". If the last flag is exactly "Prcd" the result is
                    // empty, and the next step is tried again.
                    compensationIdn = lastFlag.Substring("Prcd".Count());
                    if (isPrcd)
                    {
                        // The same value is written to the chosen result type, so RCD and PRCD
                        // store their rated current the same way.
                        PRCDTestResult.setVAL_RCD_Idn(compensationIdn);
                    }
                    else
                    {
                        RCDTestResult.setVAL_RCD_Idn(compensationIdn);
                    } 
                }

            }


            // Always true at this point, because an empty list received the entry itself above.
            if (results.Count() > 0)
            {
                JArray flags = null;
                try
                {
                    // Reads the step array again from the entry rather than using results, so the
                    // method comes from the first step stored in the entry.
                    flags = (JArray)test.GetValue(PropertyName.MEASURE_STEP);
                }
                catch (Exception ex)
                {
                    LogError(ex, "getRCDResult Error");
                }

                JArray flags2 = null;
                try
                {
                    // Only the first step's flags decide the method: "PrcdAC_Hi" among them gives
                    // "Short", anything else gives "Normal". A missing or non-array value is
                    // logged and the method stays unset.
                    flags2 = (JArray)((JObject)flags.ElementAt(0)).GetValue(PropertyName.MEASURE_GLOBAL_FLAGS);
                    if (isPrcd)
                    {
                        PRCDTestResult.setVAL_RCD_Metod((flags2.Any(t => ((string)t).Equals("PrcdAC_Hi"))) ? "Short" : "Normal");
                    }
                    else
                    {
                        RCDTestResult.setVAL_RCD_Metod((flags2.Any(t => ((string)t).Equals("PrcdAC_Hi"))) ? "Short" : "Normal");
                    }

                }
                catch (Exception ex)
                {
                    LogError(ex, "getRCDResult Error");
                }
            }
            // The verdict ignores the step data and comes from the entry's own results array, with
            // the same "Pass" rule as getEvaluate; a read failure is logged and leaves the verdict
            // unset.
            try
            {
                if (isPrcd)
                {
                    PRCDTestResult.setVAL_Verdict((((JArray)test.GetValue(PropertyName.MEASURE_RESULTS)).Any(t => ((string)t).Equals("Pass"))) ? EVALUATION.PASS : EVALUATION.FAIL);
                }
                else
                {
                    RCDTestResult.setVAL_Verdict((((JArray)test.GetValue(PropertyName.MEASURE_RESULTS)).Any(t => ((string)t).Equals("Pass"))) ? EVALUATION.PASS : EVALUATION.FAIL);
                }
            }
            catch (Exception ex)
            {
                LogError(ex, "getRCDResult Error");
            }

            // Returns the instance that matches isPrcd, which is the class the caller casts it to.
            if (isPrcd)
            {
                return PRCDTestResult;
            }
            return RCDTestResult;
            
        }
    }
}
