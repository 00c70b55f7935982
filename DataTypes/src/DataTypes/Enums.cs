/*
 * Numeric codes and key names shared by the settings store, the client databases, the language
 * setup and the screens. Many enums give one number several names, so members written in different
 * styles compare equal. The smaller enums are built from members of a main enum such as
 * TREE_TYPES, STATUS_TYPES, PERSON_TYPES or EVALUATION, so a cast between them keeps the number.
 * SETTING_TYPES is looked up in the Setting table by member name, and PERSON_TYPES is written to
 * the Person table as its number, so renaming matters for the first and renumbering for the
 * second.
 */
namespace DataTypes.Enums
{
    /// <summary>
    /// Keys of the Setting table; a setting is stored under the member name.
    /// </summary>
    public enum SETTING_TYPES
    {
        /// <summary>
        /// Members have no explicit numbers, so they run from 0 upward in this order; the Setting
        /// table keeps the name, since SettingControllers.GetSettingByType passes type.ToString(),
        /// so adding or reordering members leaves stored rows reachable while renaming one loses
        /// its row.
        /// </summary>
        ATTACHMENTS,
        AUTOSAVE_INFORMATION,
        AutoprocedureNotes,
        CATALOG_CONTAINING_PDF_OPEN,
        Client,
        CurrentPrintNumber,
        DATABASE_VERSION,
        DAYS_BEFORE_REMINDER,
        DEVICE_ID,
        DEVICE_NAME,
        DetailReportName,
        DeviceApplication,
        DeviceApplicationPoint,
        DeviceFactoryNummerPrint,
        DeviceInspectionType,
        DeviceInstallationDate,
        DevicePhase,
        DevicePowerType,
        DeviceWarrantyStatus,
        END_SERTIFICATE_IN,
        GeneralReportName,
        HAD_EXPORT_FROM_PATPLUS,
        IMAGE,
        IS_CLIENT_WARNINGS,
        LANGUAGE,
        LAST_CLIENT_ID,
        LAST_SAVE_ALL_FILTER_NUMBER,
        LAST_SAVE_FAIL_FILTER_NUMBER,
        LAST_SAVE_MISSING_FILTER_NUMBER,
        LAST_SAVE_PASS_FILTER_NUMBER,
        LAST_START_APLICATION,
        LOC_TREE_VIEW,
        LOGIN_EMAIL,
        LOGO,
        MARGIN_BOTTOM,
        MARGIN_LEFT,
        MARGIN_RIGHT,
        MARGIN_TOP,
        NumberDetailReport,
        NumberGeneralReport,
        NumberPATReport,
        NumberSummaryReport,
        NumberingReports,
        Object,
        PASSWORD_EMAIL,
        PATPin,
        PATReportName,
        PATReportName2,
        PDF_FILE_NAME_TYPES,
        PORT_SERVER,
        PRINTING_REPORT_APPROVED_SIGNATURE,
        PRINTING_SUMMARY_CLIENT_EMAIL,
        PRINTING_SUMMARY_CLIENT_PHONE,
        PRINTING_SUMMARY_INSPECTION_BASIS,
        PRINTING_SUMMARY_INSPECTION_DATE_DUEDATE,
        PRINTING_SUMMARY_PERMIT_DUEDATE,
        PRINTING_SUMMARY_PERMIT_ID,
        PRINTING_SUMMARY_SECTION_METER,
        PRINTING_SUMMARY_STATEMENT_STAMP,
        PRINT_ON_REPORTS_LOGO,
        PrintTestInstalationLocation,
        PrintTestInstalationLocationAssetId,
        REGISTRATION_STATUS,
        REPORT_NAME_ALL_FILTER,
        REPORT_NAME_FAIL_FILTER,
        REPORT_NAME_PASS_FILTER,
        REPORT_NAME_UNTESTED_FILTER,
        SAVE_DIRECTORY,
        SAVE_TO_SM_FILE,
        SEND_MAIL_ON_CLIENT,
        SEND_MAIL_ON_USER,
        SERVER_EMAIL,
        SHOULD_USE_WELCOME_WINDOW,
        SORT_TREE_ELEMENTS_TYPE,
        SummaryReportName
    }

    /// <summary>
    /// Languages of the program and of the prints; the long names stand for the same languages.
    /// </summary>
    public enum LANGUAGE_TYPES
    {
        /// <summary>
        /// LangConfigurator gives only PL, DE, NL and CS their own cultures, so DEFAUT_NAN, EN,
        /// FRENCH and SPANISH all end up as en-GB.
        /// </summary>
        DEFAUT_NAN = -1,
        PL = 0,
        EN = 1,
        DE = 2,
        NL = 3,
        CS = 4,
        FRENCH = 5,
        SPANISH = 6,
        /// <summary>
        /// The long names are aliases with the same number, so LANGUAGE_TYPES.GERMAN ==
        /// LANGUAGE_TYPES.DE is true; ToString on such a value can return either name, since .NET
        /// does not fix which alias it picks.
        /// </summary>
        POLISH = PL,
        ENGLISH = EN,
        DEUTSCH = DE,
        GERMAN = DE,
        CZECH = CS
    }

    /// <summary>
    /// Person.Type. 1 and 2 are accounts with a login (user, administrator), 3 inspectors, 4 contact persons;
    /// ADMIN (0) is the first entry of the account type list that the persons screen shows.
    /// </summary>
    public enum PERSON_TYPES
    {
        /// <summary>
        /// PersonControllers.GetPersonByNameAndType filters on (int)type, so the Type column holds
        /// these numbers and changing a number makes lookups miss rows stored under the old one.
        /// </summary>
        SELECT_PERSON_TYPE = -1,
        ADMIN = 0,
        USER = 1,
        SACHVERSTAENDIGE = 2,
        INSPECTOR = 3,
        CONTACT_PERSON = 4,
        BOTH_USERS = 5,
        SELLER = 6,
        /// <summary>
        /// Aliases share numbers: Admin and ADMINISTRATORS are 2 (SACHVERSTAENDIGE), not ADMIN's 0,
        /// and four names map to CONTACT_PERSON (4), so a switch cannot list two aliases of one
        /// number as separate cases.
        /// </summary>
        SERVICE_TECHNICIANS = USER,
        Admin = SACHVERSTAENDIGE,
        ADMINISTRATORS = SACHVERSTAENDIGE,
        INSPECTORS = INSPECTOR,
        LSD = INSPECTOR,
        ContactPerson = CONTACT_PERSON,
        CONTACTING_PERSON = CONTACT_PERSON,
        CLIENT_CONTACT_PERSON = CONTACT_PERSON,
        CUSTOMER = CONTACT_PERSON
    }

    /// <summary>
    /// Account types that may administer the program.
    /// </summary>
    public enum USER_TYPE
    {
        /// <summary>
        /// Built from PERSON_TYPES so a cast keeps the stored number: ADMIN is 2 and SUPERADMIN is
        /// 5 (BOTH_USERS).
        /// </summary>
        ADMIN = PERSON_TYPES.SACHVERSTAENDIGE,
        SUPERADMIN = PERSON_TYPES.BOTH_USERS
    }

    /// <summary>
    /// Its single member Inspector is PERSON_TYPES.INSPECTOR (3), so (int) of either gives the same
    /// Type value.
    /// </summary>
    public enum TYPE_OF_PERSON
    {
        Inspector = PERSON_TYPES.INSPECTOR
    }

    /// <summary>
    /// Status of a person or a meter.
    /// </summary>
    public enum STATUS_TYPES
    {
        /// <summary>
        /// ACTIVE is 0, which is also what default(STATUS_TYPES) gives.
        /// </summary>
        ACTIVE = 0,
        DELETED = 1
    }

    /// <summary>
    /// DEVICE_STATUS, STATUS_ELEMENT and PERSON_STATUSES each take one member of STATUS_TYPES, so
    /// DEVICE_STATUS.DELETED is 1 and the two ACTIVE members are 0.
    /// </summary>
    public enum DEVICE_STATUS
    {
        DELETED = STATUS_TYPES.DELETED
    }

    public enum STATUS_ELEMENT
    {
        ACTIVE = STATUS_TYPES.ACTIVE
    }

    public enum PERSON_STATUSES
    {
        ACTIVE = STATUS_TYPES.ACTIVE
    }

    /// <summary>
    /// Kind of a message popup: its icon and its buttons.
    /// </summary>
    public enum MESSAGE_POPUP_TYPES
    {
        /// <summary>
        /// OK is 0, the default; the lower-case and longer names are aliases, so YesNo equals
        /// YES_OR_NO (4) and CANCEL_OK equals OK_CANCEL (5).
        /// </summary>
        OK = 0,
        INFO = 1,
        WARNING = 2,
        QUESTION = 3,
        YES_OR_NO = 4,
        OK_CANCEL = 5,
        ONLY_ONE_OPTION = 6,
        SUCCESS = 7,
        YES = 8,
        Info = INFO,
        INFORMATION = INFO,
        Warning = WARNING,
        YesNo = YES_OR_NO,
        CANCEL_OK = OK_CANCEL
    }

    /// <summary>
    /// Tree.Type: the client (root), a localization (object) and a device; the same numbers are the meter's TRE_ElementType.
    /// </summary>
    public enum TREE_TYPES
    {
        /// <summary>
        /// The aliases collapse onto three numbers: MAIN_TREE_ELEMENT and CENTRAL_UNIT are 1 like
        /// OBJECT, and FULL and TREE_TYPE_DEVICE are 2 like DEVICE.
        /// </summary>
        CLIENT = 0,
        OBJECT = 1,
        DEVICE = 2,
        Client_ROOT_TYPE = CLIENT,
        TREE_TYPE_CLIENT = CLIENT,
        MAIN_TREE_ELEMENT = OBJECT,
        CENTRAL_UNIT = OBJECT,
        TREE_TYPE_DEVICE = DEVICE,
        FULL = DEVICE
    }

    /// <summary>
    /// ELEMENT_TYPE, ELEMENT_TYPES, TREE_TYPE, NODE_TYPE and TREE_ELEMENT_TYPES reuse TREE_TYPES
    /// numbers, so casting any of them to int gives the Tree.Type value; for example
    /// TREE_ELEMENT_TYPES.Test is 2, a device.
    /// </summary>
    public enum ELEMENT_TYPE
    {
        CLIENT = TREE_TYPES.CLIENT,
        LOCALIZATION = TREE_TYPES.OBJECT,
        DEVICE = TREE_TYPES.DEVICE
    }

    public enum ELEMENT_TYPES
    {
        DEVICE = TREE_TYPES.DEVICE
    }

    public enum TREE_TYPE
    {
        DEVICE = TREE_TYPES.DEVICE
    }

    public enum NODE_TYPE
    {
        DEVICE = TREE_TYPES.DEVICE
    }

    public enum TREE_ELEMENT_TYPES
    {
        Root = TREE_TYPES.CLIENT,
        Test = TREE_TYPES.DEVICE
    }

    /// <summary>
    /// ROOT, LOCALIZATION and DEVICE match TREE_TYPES; the others are how the tree labels its elements.
    /// </summary>
    public enum TREE_VIEW_TYPES
    {
        /// <summary>
        /// ONLY_ID, ONLY_NAME, BOTH and Tree (3 to 6) have no TREE_TYPES counterpart, so casting
        /// one of them to TREE_TYPES gives an unnamed value.
        /// </summary>
        ROOT = 0,
        LOCALIZATION = 1,
        DEVICE = 2,
        ONLY_ID = 3,
        ONLY_NAME = 4,
        BOTH = 5,
        Tree = 6
    }

    public enum TREE_VALIDATION_TYPES
    {
        /// <summary>
        /// Implicit numbers in this order: CORRECT 0, CLIENT_WITH_CHANGES 1, LOCALIZATION 2,
        /// LOCALIZATION_WITH_CHANGES 3, DEVICE 4, DEVICE_WITH_CHANGES 5.
        /// </summary>
        CORRECT,
        CLIENT_WITH_CHANGES,
        LOCALIZATION,
        LOCALIZATION_WITH_CHANGES,
        DEVICE,
        DEVICE_WITH_CHANGES
    }

    /// <summary>
    /// Keys of a client's TreeDetails. 7 to 11 are the meter's TRE_Value1 to TRE_Value5 of a client.
    /// </summary>
    public enum TREE_DETAILS_CLIENT_TYPES
    {
        /// <summary>
        /// By the TRE_Value rule above, a member's number minus 6 gives its position, so ADDRESS 7
        /// is TRE_Value1 and EMAIL 11 is TRE_Value5; ADDRESS_NUMBER, COMPANY_DEPARTMENT, NUMBER and
        /// TYPE (1, 2, 4, 13) lie outside that run, and since members are not in number order, each
        /// number must be read from its own member.
        /// </summary>
        None = 0,
        ADDRESS = 7,
        POSTAL_CODE = 8,
        CITY = 9,
        EMAIL = 11,
        ADDRESS_NUMBER = 1,
        COMPANY_DEPARTMENT = 2,
        NUMBER = 4,
        PHONE_NUMBER = 10,
        TYPE = 13
    }

    /// <summary>
    /// Keys of a localization's TreeDetails. 7 to 12 are the meter's TRE_Value1 to TRE_Value6 of a localization.
    /// </summary>
    public enum TREE_DETAILS_LOCALIZATION_TYPES
    {
        /// <summary>
        /// Default (-1) differs from None (0), which is what
        /// default(TREE_DETAILS_LOCALIZATION_TYPES) gives; CONTACT_PERSON 12 is TRE_Value6 by the
        /// rule above.
        /// </summary>
        Default = -1,
        None = 0,
        ADDRESS = 7,
        CITY = 9,
        EMAIL = 11,
        CONTACT_PERSON = 12,
        /// <summary>
        /// DUT_Fuse_Type, DUT_Part_Number and DUT_Serial_Number share names with
        /// TREE_DETAILS_DEVICE_TYPES but are 3, 5 and 6 here and 126 to 128 there, so the two enums
        /// cannot be cast into each other by number.
        /// </summary>
        DUT_Fuse_Type = 3,
        DUT_Height_AC = 4,
        DUT_Part_Number = 5,
        DUT_Serial_Number = 6,
        DatePerformed = 13,
        Description = 14,
        Examination = 16,
        Operator = 17,
        PHONE_NUMBER = 10,
        POSTAL_CODE = 8,
        Protection = 21,
        Realizer = 22,
        /// <summary>
        /// description (27) and Description (14) are separate members that differ only in letter
        /// case.
        /// </summary>
        description = 27
    }

    /// <summary>
    /// Keys of a device's TreeDetails. 7 to 23 are the meter's TRE_Value1 to TRE_Value17 of a device; TRE_Value12, a date, is 100.
    /// </summary>
    public enum TREE_DETAILS_DEVICE_TYPES
    {
        Default = -1,
        None = 0,
        /// <summary>
        /// SERIAL_NUMBER 8 is TRE_Value2 and YEAR_OF_MANUFACTURE 12 is TRE_Value6; no member has 7,
        /// and 18, which TRE_Value12 would get in the 7-to-23 run, is unused because that value is
        /// 100.
        /// </summary>
        SERIAL_NUMBER = 8,
        MANUFACTURER = 9,
        MODEL = 10,
        MODE = 11,
        OPERATOR_POINT_ADDRESS = 13,
        OPERATOR_POINT_NAME = 14,
        VOLTAGE = 15,
        PHASE = 16,
        FREQUENCY = 17,
        AUTOTEST_METHOD = 19,
        MEASUREMENT_METHOD_TYPE = 20,
        NOMINALV = 22,
        /// <summary>
        /// INTERVAL is 100; the members from 101 upward and the three below 7 (3, 5 and 6) lie
        /// outside the TRE_Value run.
        /// </summary>
        INTERVAL = 100,
        AUTOPROCEDURE_NAME = 3,
        ActualVoltageMax = 5,
        ActualVoltageMin = 6,
        AllowableDeviation = 101,
        AutoSequence = 102,
        CLASS = 104,
        CYCLE = 109,
        Created = 111,
        CurrentCalibrate = 113,
        /// <summary>
        /// DESCRIPTION (116) and Description (131), and likewise DESCRIPTION1 to 3 and Description1
        /// to 3, are distinct members told apart only by letter case.
        /// </summary>
        DESCRIPTION = 116,
        DESCRIPTION1 = 117,
        DESCRIPTION2 = 118,
        DESCRIPTION3 = 119,
        DEVICE_REGISTRATION_ITEM = 124,
        DUT_Fuse_Type = 126,
        DUT_Part_Number = 127,
        DUT_Serial_Number = 128,
        Date = 129,
        Description = 131,
        Description1 = 132,
        Description2 = 133,
        Description3 = 134,
        DeviceCycle = 136,
        DeviceManufacturer = 137,
        DeviceModel = 138,
        DeviceNominalCurrent = 139,
        DevicePower = 140,
        DeviceProtectionClass = 141,
        DeviceSerialNumber = 142,
        DeviceVoltage = 143,
        DeviceYear = 144,
        EXPIRATION_DATE = 145,
        ExtendedDevicesType = 146,
        INSERTION_FREQUENCY = 148,
        INTERVAL_UTCTIME = 150,
        INVALID = 151,
        LastTestResult = 158,
        /// <summary>
        /// NOMINAL_I 21 and POWER 23 sit among the higher numbers but belong to the TRE_Value run,
        /// POWER 23 being TRE_Value17, the last.
        /// </summary>
        NOMINAL_I = 21,
        NextTestDate = 171,
        POWER = 23,
        Picture = 177,
        Place = 178,
        PlugDepth = 179,
        PowerCalibrate = 181,
        REPAIRED_ON_FREQUENCY = 184,
        SEQUENCE_ID = 187,
        Start_Date = 190,
        TESTPAT_TREE_DETAIL_DEVICE_NEXT_TEST_DATE = 191,
        TEST_DATE = 193,
        Title = 196,
        YEAR_OF_MANUFACTURE = 12
    }

    /// <summary>
    /// Value.Type: the kind of a measurement. The name is the meter's table of that measurement; stored numbers lie between 0 and 1000.
    /// </summary>
    public enum VALUE_TYPES
    {
        /// <summary>
        /// NONE is -1, outside the stored range; 8 and 24 have no member, so a stored 8 cast to
        /// VALUE_TYPES prints as the number itself.
        /// </summary>
        NONE = -1,
        CurrentZeroDriftValue = 0,
        DEM = 1,
        ELTest = 2,
        ErrorIndication = 3,
        FrictionAngle = 4,
        HV = 5,
        HorizontalMovement = 6,
        ICLAMP = 7,
        IDELTA = 9,
        IEC = 10,
        /// <summary>
        /// IECComplete (11) and IEC_COMPLETE (12) are two separate kinds, as are VISUAL (89),
        /// VISUALINSPECTION (90) and Visual (94); similar names do not mean equal numbers.
        /// </summary>
        IECComplete = 11,
        IEC_COMPLETE = 12,
        IL = 13,
        IP = 14,
        IPE = 15,
        ISUB = 16,
        IT = 17,
        Interval = 18,
        M4WRISO = 19,
        MULTIPLE_CHOICE = 20,
        MeasurementValue = 21,
        ModelValue = 22,
        ONE_CHOICE = 23,
        PELV = 25,
        PELV_IP = 26,
        POWER = 27,
        PRCD = 28,
        RCD = 29,
        RCDIEC = 30,
        RISO = 31,
        RISO_LNPE = 32,
        RISO_LNS = 33,
        RISO_LNS_Alt = 34,
        RISO_LNW = 35,
        RISO_NPE = 36,
        RISO_NS = 37,
        RISO_PES = 38,
        RISO_PES_Alt = 39,
        RISO_PEW = 40,
        RISO_SPE = 41,
        RPE = 42,
        RThreshold = 43,
        ResolutionDigital = 44,
        SELV = 45,
        SELVPEL = 46,
        ScaleIntervals = 47,
        ScaleResolutionInterval = 48,
        SensitivityReferenceError = 49,
        TEST3F = 50,
        TorqueMomentSensitivityTest = 51,
        TorqueTest = 52,
        UNLOCK = 53,
        UNLOCKKEY = 54,
        UOUT = 55,
        UP = 56,
        UPEAK = 57,
        UPRMS = 58,
        UP_Alt = 59,
        UR = 60,
        UWELD_LNPE = 61,
        UWELD_LN_S = 62,
        UWELD_PEAK = 63,
        UWELD_PE_S = 64,
        UWELD_U0 = 65,
        UWELD_U0Full = 66,
        VALUE_HV = 67,
        VALUE_IL = 68,
        VALUE_IP = 69,
        VALUE_IT = 70,
        VALUE_I_CLAMP = 71,
        VALUE_I_DELTA = 72,
        VALUE_I_EC = 73,
        VALUE_I_EQUIVALENT = 74,
        VALUE_I_PE = 75,
        VALUE_I_SUB_COMP = 76,
        VALUE_POWER = 77,
        VALUE_RCD = 78,
        VALUE_RCD_IEC = 79,
        VALUE_RISO = 80,
        VALUE_R_PE = 81,
        VALUE_U0_PEAK = 82,
        VALUE_U0_RMS = 83,
        VALUE_VISUAL_INSP = 84,
        VAL_RISO = 85,
        VAL_SEQ = 86,
        VARIANT_4_1 = 87,
        VARIANT_4_2 = 88,
        VISUAL = 89,
        VISUALINSPECTION = 90,
        VISUAL_TASK = 91,
        VPELV2 = 92,
        VerticalMovement = 93,
        Visual = 94,
        WAIT = 95
    }

    /// <summary>
    /// Keys of ValueDetails.
    /// </summary>
    public enum VALUE_DETAILS_TYPES
    {
        /// <summary>
        /// Default is -1 and the members after it run from 0 in declaration order: Comment 0, DEM
        /// 1, DEM_DEVIATION 2 and so on to Verdict, so inserting a member shifts every later
        /// number.
        /// </summary>
        Default = -1,
        Comment,
        DEM,
        DEM_DEVIATION,
        Date,
        DateTime,
        ELTEST,
        ERROR_INDICATION,
        Evaluation,
        FRICTION_ANGLE,
        HORIZONTAL_MOVEMENT,
        HV_IHV_MAX,
        HV_UOUT,
        HV_UOUT_LIMIT,
        HV_UOUT_NOMINAL,
        ICLAMP,
        IDELTA_IDELTA,
        IDELTA_IDELTA_LIMIT,
        IEC_TEST_METHOD,
        IL_IL,
        IL_IL_LIMIT,
        IPE_LIMIT,
        IPE_RESULT,
        ISUB_ISUB,
        ISUB_ISUB_LIMIT,
        IT_IT,
        IT_IT_LIMIT,
        MEASUREMENT_UNCERTAINTY,
        MPE_Limit,
        NUMBER_DATE,
        NUMBER_VERDICT,
        NominalVoltage,
        OWN_PATTIME,
        OWN_TIME,
        OWN_UNOM,
        PAT_Ipe,
        PAT_Ipes,
        PAT_Result,
        PAT_Riso,
        PAT_RisoS,
        PAT_Uweld,
        POWER_ACTIVE,
        POWER_APPARENT,
        POWER_CURRENT,
        POWER_ENERGY,
        POWER_POWER_FACTOR,
        POWER_VOLTAGE,
        RCD_ASType_X2Time,
        RCD_AType_DelayTime,
        RCD_AType_DelayTimeUf,
        RCD_IDN,
        RCD_IISO_NEGATIVE,
        RCD_IISO_POSITIVE,
        RCD_METHOD_A,
        RCD_TIME_NEGATIVE_05X,
        RCD_TIME_NEGATIVE_1X,
        RCD_TIME_NEGATIVE_2X,
        RCD_TIME_NEGATIVE_5X,
        RCD_TIME_POSITIVE_05X,
        RCD_TIME_POSITIVE_1X,
        RCD_TIME_POSITIVE_2X,
        RCD_TIME_POSITIVE_5X,
        RESOLUTION_DIGITAL,
        RISO_IISO,
        RISO_LNPE,
        RISO_LNS,
        RISO_NPE_LIMIT,
        RISO_NPE_RESULT,
        RISO_NS_LIMIT,
        RISO_NS_RESULT,
        RISO_PES,
        RISO_PE_LIMIT,
        RISO_PE_RESULT,
        RISO_RISO,
        RISO_RISO_LIMIT,
        RISO_UISO,
        RISO_UNOM,
        RPE_IN,
        RPE_RPE,
        RPE_RPE_LIMIT,
        RPE_TEST_METHOD,
        RTHRESHOLD,
        SCALE_INTERVALS,
        SCALE_RESOLUTION_INTERVAL,
        SENSITIVITY_REFERENCE_ERROR,
        SMALLMETER_IDELTA_LIMIT,
        SMALLMETER_IDELTA_RESULT,
        SMALLMETER_IPE_LIMIT,
        SMALLMETER_IPE_RESULT,
        SMALLMETER_ISUB_LIMIT,
        SMALLMETER_ISUB_RESULT,
        SMALLMETER_IT_LIMIT,
        SMALLMETER_IT_RESULT,
        SMALLMETER_RCD_IISO_NEGATIVE,
        SMALLMETER_RCD_IISO_POSITIVE,
        SMALLMETER_RCD_TIME_NEGATIVE,
        SMALLMETER_RCD_TIME_POSITIVE,
        SMALLMETER_RISO_CURRENT,
        SMALLMETER_RISO_LIMIT,
        SMALLMETER_RISO_RESULT,
        SMALLMETER_RISO_VOLTAGE,
        SMALLMETER_RPE_LIMIT,
        SMALLMETER_RPE_RESULT,
        SpecialFail,
        Start_Date,
        TORQUE_MOMENT_SENSITIVITY_TEST,
        TestTime,
        TestVoltage,
        UPResult,
        UP_UP,
        UP_UP_LIMIT,
        URResult,
        UR_UOUT,
        UR_UOUT_LIMIT,
        UwPE0_Measured,
        UwPE_Measured,
        VAL_CosPhi,
        VAL_E,
        VAL_I,
        VAL_IL_IL,
        VAL_IL_IL_Limit,
        VAL_IPE_IPE,
        VAL_IPE_IPE_Freq,
        VAL_IPE_IPE_Limit,
        VAL_IPE_IPE_S,
        VAL_ISUB_ISUB,
        VAL_ISUB_ISUB_Limit,
        VAL_Iclamp,
        VAL_Iclamp_Limit,
        VAL_Idelta_Idelta,
        VAL_Idelta_Idelta_Freq,
        VAL_Idelta_Idelta_Limit,
        VAL_Idelta_Idelta_S,
        VAL_Ip_Ip,
        VAL_Ip_Ip_Frequency,
        VAL_Ip_Ip_Limit,
        VAL_Ip_Ip_Method,
        VAL_Ip_Ip_S,
        VAL_It_It,
        VAL_It_It_Limit,
        VAL_Max,
        VAL_Min,
        VAL_P,
        VAL_PF,
        VAL_Q,
        VAL_RCD_IaSinNegative,
        VAL_RCD_IaSinPositive,
        VAL_RCD_Idn,
        VAL_RCD_Metod,
        VAL_RCD_taSinNegative05x,
        VAL_RCD_taSinNegative1x,
        VAL_RCD_taSinNegative2x,
        VAL_RCD_taSinNegative5x,
        VAL_RCD_taSinPositive05x,
        VAL_RCD_taSinPositive1x,
        VAL_RCD_taSinPositive2x,
        VAL_RCD_taSinPositive5x,
        VAL_RISO_IISO,
        VAL_RISO_RISO,
        VAL_RISO_RISO_Limit,
        VAL_RISO_UISO,
        VAL_RISO_Un,
        VAL_RPE_In,
        VAL_RPE_RPE,
        VAL_RPE_RPE_Limit,
        VAL_RPE_TestMetod,
        VAL_Rpe,
        VAL_S,
        VAL_Status,
        VAL_THDi,
        VAL_THDu,
        VAL_U,
        VAL_U0_U0,
        VAL_U0_U0_Limit,
        VAL_UR_UR,
        VAL_UR_UR_Limit,
        VAL_U_PELV,
        VAL_U_PELV_Limit_DOWN,
        VAL_U_PELV_Limit_UP,
        VAL_VISUAL_TEXT,
        VERTICAL_MOVEMENT,
        VISUAL_INSPECTION_COMPLETE,
        VISUAL_ISSUES,
        Verdict
    }

    /// <summary>
    /// Test.Evaluation and the verdicts of values.
    /// </summary>
    public enum EVALUATION
    {
        /// <summary>
        /// NOT_MEASURED is 0, so default(EVALUATION) means not measured, with FAIL below it at -1
        /// and PASS and SKIPPED above.
        /// </summary>
        FAIL = -1,
        NOT_MEASURED = 0,
        PASS = 1,
        SKIPPED = 2
    }

    /// <summary>
    /// Each member is defined from EVALUATION, so (VERDICT)evaluation and the reverse cast keep the
    /// same verdict.
    /// </summary>
    public enum VERDICT
    {
        FAIL = EVALUATION.FAIL,
        NOT_MEASURED = EVALUATION.NOT_MEASURED,
        PASS = EVALUATION.PASS,
        SKIPPED = EVALUATION.SKIPPED
    }

    /// <summary>
    /// Connection verdicts of the IEC test, stored as numbers.
    /// </summary>
    public enum VALUE_CONNECTION_VERDICT
    {
        /// <summary>
        /// Implicit numbers 0 to 4 in this order; since the verdicts are stored as numbers,
        /// inserting or reordering members changes what existing stored values mean.
        /// </summary>
        L_N_OK,
        L_N_SHORT,
        L_N_SWAP,
        L_OPEN,
        PE_OPEN
    }

    public enum IEC_STATUS_TYPES
    {
        /// <summary>
        /// OK is 0 and NOT_MEASURED is 5, unlike EVALUATION, where NOT_MEASURED is 0.
        /// </summary>
        OK,
        L_N_INVERTED,
        L_N_JUMPERED,
        CONTINUITY_BETWEEN_L,
        CONTINUITY_BETWEEN_N,
        NOT_MEASURED
    }

    public enum SORT_TREE_ELEMENTS_TYPE
    {
        /// <summary>
        /// AS_WERE_ADDED is 0, the default, then BY_ID 1, BY_NAME 2 and FIRST_OBJECTS_FIRST 3.
        /// </summary>
        AS_WERE_ADDED,
        BY_ID,
        BY_NAME,
        FIRST_OBJECTS_FIRST
    }

    /// <summary>
    /// Same numbers as System.Windows.Visibility.
    /// </summary>
    public enum VISIBILITY_TYPES
    {
        /// <summary>
        /// Visible is an alias of VISIBLE, so both cast to the same Visibility value.
        /// </summary>
        VISIBLE = 0,
        HIDDEN = 1,
        COLLAPSED = 2,
        Visible = VISIBLE
    }

    public enum RAPORT_TYPES
    {
        /// <summary>
        /// None is 0 and so the default, then PAT 1 and RAPORTPAT2 2.
        /// </summary>
        None,
        PAT,
        RAPORTPAT2
    }

    public enum WINDOW_CLOSE_TYPES
    {
        /// <summary>
        /// default(WINDOW_CLOSE_TYPES) is OK, since OK is 0.
        /// </summary>
        OK,
        CANCEL,
        REFRESH_TREEVIEW,
        SHOW_ADD_DEVICE,
        ADD_DEVICE
    }

    public enum PDF_FILE_NAME_TYPES
    {
        /// <summary>
        /// Name is 0 and ID is 1, in declaration order.
        /// </summary>
        Name,
        ID
    }

    public enum TESTS_TAB_ITEM_SELECTED
    {
        TESTS,
        GALLERY
    }

    /// <summary>
    /// What an observer is told: the selected tree element, the client or the selected test changed.
    /// </summary>
    public enum OBSERVER
    {
        /// <summary>
        /// Three numbers carry many names: the five tree aliases are 0, CHANGED_CLIENT and
        /// OBSERVER_UPDATE_CLIENT_CHANGED are 1, and the two test aliases are 2, so any alias
        /// compares equal to its base member.
        /// </summary>
        CURRENT_TREE_OBSERVER = 0,
        CLIENT_CHANGED_OBSERVER = 1,
        CURRENT_TEST_OBSERVER = 2,
        OBSERVER_UPDATE_TREE_SELECTED = CURRENT_TREE_OBSERVER,
        TreeSelectedObserver = CURRENT_TREE_OBSERVER,
        SELECTED_TREE = CURRENT_TREE_OBSERVER,
        CURRENT_TREE = CURRENT_TREE_OBSERVER,
        TREE_SELECTED = CURRENT_TREE_OBSERVER,
        OBSERVER_UPDATE_CLIENT_CHANGED = CLIENT_CHANGED_OBSERVER,
        CHANGED_CLIENT = CLIENT_CHANGED_OBSERVER,
        OBSERVER_UPDATE_TEST_SELECTED = CURRENT_TEST_OBSERVER,
        TestSelectedObserver = CURRENT_TEST_OBSERVER
    }

    /// <summary>
    /// Hazards ticked on the PAT II report.
    /// </summary>
    public enum DANGER_INFO_EVALUATE
    {
        /// <summary>
        /// FLAME_DANGER, ELECTRICAL_DANGER and MECHANIC_DANGER are aliases of FIRE 0, ELECTRIC 1
        /// and MECHNICAL 2.
        /// </summary>
        FIRE = 0,
        ELECTRIC = 1,
        MECHNICAL = 2,
        FLAME_DANGER = FIRE,
        ELECTRICAL_DANGER = ELECTRIC,
        MECHANIC_DANGER = MECHNICAL
    }
}
