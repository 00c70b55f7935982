using DataTypes;
using DataTypes.Enums;
using Database;
using Database.Measurement;
using Domain.Settings;
using Helpers;
using System;
using System.Data.SQLite;

namespace MVVM.DataProviders
{
    /// <summary>
    /// Writes a completed appliance test, its measurements and their readings into the client's
    /// local SQLite file.
    /// </summary>
    public class SaveTestInDB
    {
        /// <summary>
        /// 24-hour, zero-padded format shared by every DateTime detail row.
        /// </summary>
        private const string TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Saves one finished test: resolves or creates the meter and inspector, inserts the Test
        /// row, then a Value row with key/value details for each measurement. It returns true
        /// whenever it reaches the end. An exception outside the per-measurement try leaves the
        /// method before Commit, so the outer transaction is not committed.
        /// </summary>
        public static bool SaveTest(ref TestPoint testPoint, int treeID)
        {
            // ForeignKeys=true makes SQLite enforce foreign keys on this connection. A Test row
            // can only be inserted once its tree, meter and inspector ids exist, which is why the
            // meter and inspector are resolved first.
            var connectionStringDevelopment = "Data Source=" + Constants.PathToPatAnalyzeClients + @"\" + Constants.ClientIdName + ";  ForeignKeys = true";
            SQLiteConnection _sqLiteConnetion = new SQLiteConnection(connectionStringDevelopment, true);
            _sqLiteConnetion.Open();
            // A measurement's own transaction in AddDetails becomes a savepoint, so its rollback
            // leaves the Test row and the other measurements in place.
            _sqLiteConnetion.Flags |= SQLiteConnectionFlags.AllowNestedTransactions;

            using (var patAnalyzeCommand = _sqLiteConnetion.CreateCommand())
            {
                using (var patAnalyzeTransaction = _sqLiteConnetion.BeginTransaction())
                {
                    CalculateCycle calculateCycle = new CalculateCycle();

                    // A single timestamp is taken once. It is used both as Test.TestDate and as
                    // the moment passed to the cycle calculation, so the two always agree.
                    DateTime dt = DateTime.Now;
                    int testId = 0;
                    int meterId = 0;
                    int inspectorId = 0;

                    //get the meterid
                    Meter meter = MeterTools.Assembly(testPoint.getMeter());
                    // The serial number is the meter's identity. A meter whose serial number is
                    // already stored reuses that row instead of being added again.
                    Meter returnMeter = DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.GetMeterBySerialNo(meter.SerialNo);
                    if (returnMeter == null)
                    {
                        meterId = DatabaseConnection.DbSettings.SettingsControllerManager.MeterControllers.AddMeter(meter);
                    }
                    else
                    {
                        meterId = returnMeter.Id;
                    }

                    //get the inspectorid
                    string tmpInspector = testPoint.getInspector();
                    // Inspectors are matched by exact name together with the USER type. A name not
                    // yet stored is added as a new USER with Status 0.
                    Person person = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.GetPersonByNameAndType(tmpInspector, PERSON_TYPES.USER);

                    if (person == null)
                    {
                        Person pers = new Domain.Settings.Person
                        {
                            Name = tmpInspector,
                            Status = 0,
                            Type = (int)PERSON_TYPES.USER
                        };
                        inspectorId = DatabaseConnection.DbSettings.SettingsControllerManager.PersonControllers.AddPerson(pers);
                    }
                    else
                    {
                        inspectorId = person.Id;
                    }

                    //create test
                    patAnalyzeCommand.CommandType = System.Data.CommandType.Text;
                    // The INSERT and the SELECT of last_insert_rowid() run in one command on the
                    // same connection. That way ExecuteScalar returns the id of the row just
                    // inserted, which the following inserts need as their foreign key.
                    patAnalyzeCommand.CommandText = "INSERT INTO Test(TreeId,MeterId,InspectorId,Evaluation,Sequence,Description,TestDate) VALUES(@param1,@param2,@param3,@param4,@param5,@param6,@param7);SELECT CAST(last_insert_rowid() as int)";
                    patAnalyzeCommand.Parameters.AddWithValue("@param1", treeID);
                    patAnalyzeCommand.Parameters.AddWithValue("@param2", meterId);
                    patAnalyzeCommand.Parameters.AddWithValue("@param3", inspectorId);
                    patAnalyzeCommand.Parameters.AddWithValue("@param4", (int)testPoint.getEvaluate());
                    patAnalyzeCommand.Parameters.AddWithValue("@param5", string.Empty);
                    patAnalyzeCommand.Parameters.AddWithValue("@param6", testPoint.getDescription());
                    patAnalyzeCommand.Parameters.AddWithValue("@param7", dt);
                    testId = int.Parse(patAnalyzeCommand.ExecuteScalar().ToString());

                    // This runs only after the Test row exists, because the cycle calculation
                    // needs testId. It gets the same command, and with it the same connection and
                    // open transaction.
                    calculateCycle.BeginCalculateCycle(patAnalyzeCommand, testId, dt);
                    foreach (TestResult part in testPoint.getTestsList())
                    {
                        // Each measurement is wrapped on its own, so one that fails is logged and
                        // skipped while the rest and the Test row are still saved.
                        try
                        {
                            //create value
                            int valType = -1;
                            // -1 marks a part with no measurement type. Such parts get no Value
                            // row at all.
                            if ((int)part.getMeasurmentType() != -1)
                            {
                                valType = (int)part.getMeasurmentType();
                            }
                            if (valType != -1)
                            {
                                int valueId = 0;
                                patAnalyzeCommand.CommandType = System.Data.CommandType.Text;
                                patAnalyzeCommand.CommandText = "INSERT INTO Value(TestId,Type) VALUES(@param1,@param2);SELECT CAST(last_insert_rowid() as int)";
                                patAnalyzeCommand.Parameters.AddWithValue("@param1", testId);
                                patAnalyzeCommand.Parameters.AddWithValue("@param2", valType);
                                valueId = int.Parse(patAnalyzeCommand.ExecuteScalar().ToString());
                                AddDetails(_sqLiteConnetion, patAnalyzeCommand, valueId, part, valType);
                            }

                        }
                        catch (Exception ex)
                        {
                            Logger.LogError(ex, "", true);
                        }
                    }
                    // Commits everything inserted through this connection's transaction, including
                    // Value and ValueDetails rows from parts that did not fail.
                    patAnalyzeTransaction.Commit();

                }
            }

            _sqLiteConnetion.Close();

            return true;
        }


        /// <summary>
        /// Writes the ValueDetails rows for one measurement, one per reading, keyed by the
        /// VALUE_DETAILS_TYPES member name. Types whose case only breaks, and unknown types, leave
        /// the Value row with no details.
        /// </summary>
        private static void AddDetails(SQLiteConnection _sqLiteConnetion, SQLiteCommand patAnalyzeCommand, int valueId, TestResult test, int valueType)
        {
            using (var patAnalyzeTransaction = _sqLiteConnetion.BeginTransaction())
            {
                try
                {
                    // Each case casts the result to the class matching its type. A result whose
                    // class does not match throws InvalidCastException, which the catch below
                    // rolls back and logs without rethrowing.
                    switch (test.getMeasurmentType())
                    {
                        //SELF,
                        case VALUE_TYPES.SELV:
                            break;
                        //PELV,
                        case VALUE_TYPES.PELV:
                            break;
                        //ICLAMP
                        case VALUE_TYPES.ICLAMP:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_Iclamp.ToString(), ((IclampTestResult)test).getVAL_Iclamp());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_Iclamp_Limit.ToString(), ((IclampTestResult)test).getVAL_Iclamp_Limit());
                            // The verdict is stored as its integer enum value written as text, not
                            // as the enum name.
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((IclampTestResult)test).getVAL_Verdict()).ToString());
                            // Times are stored as fixed-width 24-hour text, for example 14:05:09
                            // rather than 2:05:09 PM. Text in this form sorts in time order.
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((IclampTestResult)test).getDateTime().ToString(TIME_FORMAT));
                            break;
                        //IDELTA
                        case VALUE_TYPES.IDELTA:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_Idelta_Idelta.ToString(), ((IdeltaTestResult)test).getVAL_Idelta_Idelta());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_Idelta_Idelta_Limit.ToString(), ((IdeltaTestResult)test).getVAL_Idelta_Idelta_Limit());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_Idelta_Idelta_Freq.ToString(), ((IdeltaTestResult)test).getVAL_Idelta_Idelta_Freq());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_Idelta_Idelta_S.ToString(), ((IdeltaTestResult)test).getVAL_Idelta_Idelta_S());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((IdeltaTestResult)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((IdeltaTestResult)test).getDateTime().ToString(TIME_FORMAT));
                            break;
                        //IEC
                        case VALUE_TYPES.IEC:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_Status.ToString(), ((IECTestResult)test).getVAL_Status().ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((IECTestResult)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((IECTestResult)test).getDateTime().ToString(TIME_FORMAT));
                            break;
                        //TEST3F
                        case VALUE_TYPES.TEST3F:
                            break;
                        //IPE
                        case VALUE_TYPES.IPE:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_IPE_IPE.ToString(), ((IpeTestResult)test).getVAL_IPE_IPE());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_IPE_IPE_Limit.ToString(), ((IpeTestResult)test).getVAL_IPE_IPE_Limit());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_IPE_IPE_Freq.ToString(), ((IpeTestResult)test).getVAL_IPE_IPE_Freq());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_IPE_IPE_S.ToString(), ((IpeTestResult)test).getVAL_IPE_IPE_S());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((IpeTestResult)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((IpeTestResult)test).getDateTime().ToString(TIME_FORMAT));
                            break;
                        //ISUB
                        case VALUE_TYPES.ISUB:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_ISUB_ISUB.ToString(), ((IsubTestResult)test).getVAL_ISUB_ISUB());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_ISUB_ISUB_Limit.ToString(), ((IsubTestResult)test).getVAL_ISUB_ISUB_Limit());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((IsubTestResult)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((IsubTestResult)test).getDateTime().ToString(TIME_FORMAT));
                            break;
                        //IT
                        case VALUE_TYPES.IT:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_It_It.ToString(), ((ItTestResult)test).getVAL_It_It());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_It_It_Limit.ToString(), ((ItTestResult)test).getVAL_It_It_Limit());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((ItTestResult)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((ItTestResult)test).getDateTime().ToString(TIME_FORMAT));
                            break;
                        //POWER
                        case VALUE_TYPES.POWER:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_E.ToString(), ((PowerTestResult)test).getVAL_E());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_S.ToString(), ((PowerTestResult)test).getVAL_S());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_I.ToString(), ((PowerTestResult)test).getVAL_I());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_U.ToString(), ((PowerTestResult)test).getVAL_U());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_PF.ToString(), ((PowerTestResult)test).getVAL_PF());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_P.ToString(), ((PowerTestResult)test).getVAL_P());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_Q.ToString(), ((PowerTestResult)test).getVAL_Q());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_THDu.ToString(), ((PowerTestResult)test).getVAL_THDu());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_THDi.ToString(), ((PowerTestResult)test).getVAL_THDi());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_CosPhi.ToString(), ((PowerTestResult)test).getVAL_CosPhi());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((PowerTestResult)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((PowerTestResult)test).getDateTime().ToString(TIME_FORMAT));
                            break;

                        //RCDCHECK
                        case VALUE_TYPES.RCD:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_IaSinNegative.ToString(), ((RCDTestResult)test).getVAL_RCD_IaSinNegative());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_IaSinPositive.ToString(), ((RCDTestResult)test).getVAL_RCD_IaSinPositive());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_taSinNegative05x.ToString(), ((RCDTestResult)test).getVAL_RCD_taSinNegative05x());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_taSinPositive05x.ToString(), ((RCDTestResult)test).getVAL_RCD_taSinPositive05x());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_taSinNegative1x.ToString(), ((RCDTestResult)test).getVAL_RCD_taSinNegative1x());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_taSinPositive1x.ToString(), ((RCDTestResult)test).getVAL_RCD_taSinPositive1x());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_taSinNegative2x.ToString(), ((RCDTestResult)test).getVAL_RCD_taSinNegative2x());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_taSinPositive2x.ToString(), ((RCDTestResult)test).getVAL_RCD_taSinPositive2x());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_taSinNegative5x.ToString(), ((RCDTestResult)test).getVAL_RCD_taSinNegative5x());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_taSinPositive5x.ToString(), ((RCDTestResult)test).getVAL_RCD_taSinPositive5x());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_Metod.ToString(), ((RCDTestResult)test).getVAL_RCD_Metod());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_Idn.ToString(), ((RCDTestResult)test).getVAL_RCD_Idn());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((RCDTestResult)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((RCDTestResult)test).getDateTime().ToString(TIME_FORMAT));
                            break;

                        //PRCD
                        case VALUE_TYPES.PRCD:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_IaSinNegative.ToString(), ((PRCDTestResult)test).getVAL_RCD_IaSinNegative());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_IaSinPositive.ToString(), ((PRCDTestResult)test).getVAL_RCD_IaSinPositive());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_taSinNegative05x.ToString(), ((PRCDTestResult)test).getVAL_RCD_taSinNegative05x());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_taSinPositive05x.ToString(), ((PRCDTestResult)test).getVAL_RCD_taSinPositive05x());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_taSinNegative1x.ToString(), ((PRCDTestResult)test).getVAL_RCD_taSinNegative1x());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_taSinPositive1x.ToString(), ((PRCDTestResult)test).getVAL_RCD_taSinPositive1x());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_taSinNegative2x.ToString(), ((PRCDTestResult)test).getVAL_RCD_taSinNegative2x());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_taSinPositive2x.ToString(), ((PRCDTestResult)test).getVAL_RCD_taSinPositive2x());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_taSinNegative5x.ToString(), ((PRCDTestResult)test).getVAL_RCD_taSinNegative5x());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_taSinPositive5x.ToString(), ((PRCDTestResult)test).getVAL_RCD_taSinPositive5x());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_Metod.ToString(), ((PRCDTestResult)test).getVAL_RCD_Metod());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RCD_Idn.ToString(), ((PRCDTestResult)test).getVAL_RCD_Idn());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((PRCDTestResult)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((PRCDTestResult)test).getDateTime().ToString(TIME_FORMAT));
                            break;
                        //RISO
                        case VALUE_TYPES.RISO:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RISO_RISO.ToString(), ((RisoTestResult)test).getVAL_RISO_RISO());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RISO_RISO_Limit.ToString(), ((RisoTestResult)test).getVAL_RISO_RISO_Limit());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RISO_Un.ToString(), ((RisoTestResult)test).getVAL_RISO_Un());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RISO_UISO.ToString(), ((RisoTestResult)test).getVAL_RISO_UISO());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RISO_IISO.ToString(), ((RisoTestResult)test).getVAL_RISO_IISO());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((RisoTestResult)test).getDateTime().ToString(TIME_FORMAT));
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((RisoTestResult)test).getVAL_Verdict()).ToString());
                            break;
                        //RPE
                        case VALUE_TYPES.RPE:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RPE_RPE.ToString(), ((RpeTestResult)test).getVAL_RPE_RPE());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RPE_RPE_Limit.ToString(), ((RpeTestResult)test).getVAL_RPE_RPE_Limit());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RPE_TestMetod.ToString(), ((RpeTestResult)test).getVAL_RPE_TestMetod());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RPE_In.ToString(), ((RpeTestResult)test).getVAL_RPE_In());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((RpeTestResult)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((RpeTestResult)test).getDateTime().ToString(TIME_FORMAT));
                            break;

                        //Visual
                        case VALUE_TYPES.VISUAL:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_VISUAL_TEXT.ToString(), ((VisualTestResult)test).getVisualText());
                            // The visual issue count is always stored as "0" here, whatever the
                            // result holds.
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VISUAL_ISSUES.ToString(), "0");
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((VisualTestResult)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((VisualTestResult)test).getDateTime().ToString(TIME_FORMAT));
                            break;

                        //UNLOCK
                        case VALUE_TYPES.UNLOCK:
                            break;

                        //UPEAK
                        case VALUE_TYPES.UPEAK:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_U0_U0.ToString(), ((UpPEAK)test).getVAL_U0_U0());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_U0_U0_Limit.ToString(), ((UpPEAK)test).getVAL_U0_U0_Limit());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((UpPEAK)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((UpPEAK)test).getDateTime().ToString(TIME_FORMAT));
                            break;

                        //UPRMS
                        case VALUE_TYPES.UPRMS:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_UR_UR.ToString(), ((UpRMS)test).getVAL_UR_UR());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_UR_UR_Limit.ToString(), ((UpRMS)test).getVAL_UR_UR_Limit());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((UpRMS)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((UpRMS)test).getDateTime().ToString(TIME_FORMAT));
                            break;

                        //VPELV2
                        case VALUE_TYPES.VPELV2:
                            break;

                        //WAIT
                        case VALUE_TYPES.WAIT:
                            break;

                        //M4WRISO
                        case VALUE_TYPES.M4WRISO:
                            break;

                        //RISO_LNW
                        case VALUE_TYPES.RISO_LNW:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RISO_RISO.ToString(), ((RisoLNW)test).getVAL_RISO_RISO());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RISO_RISO_Limit.ToString(), ((RisoLNW)test).getVAL_RISO_RISO_Limit());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RISO_Un.ToString(), ((RisoLNW)test).getVAL_RISO_Un());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((RisoLNW)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((RisoLNW)test).getDateTime().ToString(TIME_FORMAT));
                            break;

                        //RISO_PEW
                        case VALUE_TYPES.RISO_PEW:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RISO_RISO.ToString(), ((RisoPEW)test).getVAL_RISO_RISO());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RISO_RISO_Limit.ToString(), ((RisoPEW)test).getVAL_RISO_RISO_Limit());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_RISO_Un.ToString(), ((RisoPEW)test).getVAL_RISO_Un());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((RisoPEW)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((RisoPEW)test).getDateTime().ToString(TIME_FORMAT));
                            break;

                        //IL
                        case VALUE_TYPES.IL:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_IL_IL.ToString(), ((ILTestResult)test).getVAL_IL_IL());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_IL_IL_Limit.ToString(), ((ILTestResult)test).getVAL_IL_IL_Limit());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((ILTestResult)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((ILTestResult)test).getDateTime().ToString(TIME_FORMAT));
                            break;

                        //IP
                        case VALUE_TYPES.IP:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_Ip_Ip.ToString(), ((IpTestResult)test).getVAL_Ip_Ip());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_Ip_Ip_Limit.ToString(), ((IpTestResult)test).getVAL_Ip_Ip_Limit());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_Ip_Ip_Frequency.ToString(), ((IpTestResult)test).getVAL_Ip_Ip_Frequency());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_Ip_Ip_Method.ToString(), ((IpTestResult)test).getVAL_Ip_Ip_Method());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_Ip_Ip_S.ToString(), ((IpTestResult)test).getVAL_Ip_Ip_S());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((IpTestResult)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((IpTestResult)test).getDateTime().ToString(TIME_FORMAT));
                            break;

                        //UNLOCKKEY
                        case VALUE_TYPES.UNLOCKKEY:
                            break;

                        //SEL/VPEL
                        case VALUE_TYPES.SELVPEL:
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_U_PELV.ToString(), ((SELVPELVTestResult)test).getVAL_U_PELV());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_U_PELV_Limit_DOWN.ToString(), ((SELVPELVTestResult)test).getVAL_U_PELV_Limit_DOWN());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.VAL_U_PELV_Limit_UP.ToString(), ((SELVPELVTestResult)test).getVAL_U_PELV_Limit_UP());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.Verdict.ToString(), ((int)((SELVPELVTestResult)test).getVAL_Verdict()).ToString());
                            AddValue(patAnalyzeCommand, valueId, VALUE_DETAILS_TYPES.DateTime.ToString(), ((SELVPELVTestResult)test).getDateTime().ToString(TIME_FORMAT));
                            break;
                        // Measurement types without a case add no detail rows.
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Rolls back the detail rows written for this measurement, then returns
                    // without rethrowing. The caller's loop therefore carries on with the next
                    // part.
                    patAnalyzeTransaction.Rollback();
                    Logger.LogError(ex, "Brak wyliczenia w enumie, nowa kolumna w bazie", false);

                    return;
                }
                patAnalyzeTransaction.Commit();
            }
        }

        /// <summary>
        /// Inserts one ValueDetails row. The key is the enum member's name, so renaming a
        /// VALUE_DETAILS_TYPES member changes the key written for new rows.
        /// </summary>
        private static void AddValue(SQLiteCommand patAnalyzeCommand, int valueId, string key, string value)
        {
            patAnalyzeCommand.CommandType = System.Data.CommandType.Text;
            patAnalyzeCommand.CommandText = "INSERT INTO ValueDetails(ValueId,Key,Value) VALUES(@param1,@param2,@param3)";
            patAnalyzeCommand.Parameters.AddWithValue("@param1", valueId);
            patAnalyzeCommand.Parameters.AddWithValue("@param2", key);
            patAnalyzeCommand.Parameters.AddWithValue("@param3", value);
            patAnalyzeCommand.ExecuteNonQuery();
        }
    }
}
