/*
 * Gives each kind of meter value a fixed integer code. Default is -1, and the other members run
 * from 0 to 69 with no gaps or repeats. Nothing else is defined here, so a value stored as its
 * integer keeps its meaning only while these numbers stay unchanged.
 */
namespace DataTypes.MeterDatabaseSchemaTypes
{
    public enum METER_VALUE_TYPES
    {
        /// <summary>
        /// A zero-initialized field or default(METER_VALUE_TYPES) is 0, which is VALk_1_ID and not
        /// Default, so an unassigned variable never reads as Default.
        /// </summary>
        Default                 = -1,
        VALk_1_ID               =  0,
        TES_ID                  =  1,
        VAL_Verdict             =  2,
        VAL_DateTime            =  3,
        VAL_Status              =  4,
        VAL_Clamp               =  5,
        VAL_HV_IHV              =  6,
        VAL_HV_IHV_Limit        =  7,
        VAL_HV_Un               =  8,
        VAL_HV_UHV_Max          =  9,
        VAL_Iclamp              = 10,
        VAL_Iclamp_Limit        = 11,
        VAL_RPE_RPE             = 12,
        VAL_RPE_Limit           = 13,
        VAL_RPE_In              = 14,
        VAL_RISO_RISO           = 15,
        VAL_RISO_RISO_Limit     = 16,
        VAL_RISO_Un             = 17,
        VAL_RISO_UISO           = 18,
        VAL_RISO_IISO           = 19,
        /// <summary>
        /// This is a separate code from VAL_RPE_Limit at 13, because the numbers follow declaration
        /// order rather than name.
        /// </summary>
        VAL_RPE_RPE_Limit       = 20,
        VAL_RPE_TestMetod       = 21,
        VAL_Idelta_Idelta       = 22,
        VAL_Idelta_Idelta_Limit = 23,
        VAL_IPE_IPE             = 24,
        VAL_IPE_IPE_Limit       = 25,
        VAL_ISUB_ISUB           = 26,
        VAL_ISUB_ISUB_Limit     = 27,
        VAL_It_It               = 28,
        VAL_It_It_Limit         = 29,
        VAL_P                   = 30,
        VAL_S                   = 31,
        VAL_I                   = 32,
        VAL_U                   = 33,
        VAL_PF                  = 34,
        VAL_E                   = 35,
        VAL_RCD_IaSinNegative   = 36,
        VAL_RCD_IaSinPositive   = 37,
        VAL_RCD_taSinPositive05x= 38,
        VAL_RCD_taSinNegative05x = 39,
        VAL_RCD_taSinPositive1x = 40,
        VAL_RCD_taSinNegative1x = 41,
        VAL_RCD_taSinPositive2x = 42,
        VAL_RCD_taSinNegative2x = 43,
        VAL_RCD_taSinPositive5x = 44,
        VAL_RCD_taSinNegative5x = 45,
        VAL_RCD_Metod           = 46,
        VAL_RCD_Idn             = 47,
        VAL_RCD_IECTest         = 48,
        VIS_Values              = 49,
        VAL_RPE_Offset          = 50,
        VAL_U0_U0               = 51,
        VAL_U0_U0_Limit         = 52,
        VAL_Q                   = 53,    
        VAL_THDu                = 54,     
        VAL_THDi                = 55,     
        VAL_cosPhi              = 56,
        /// <summary>
        /// The _S and _Frequency members for Idelta, IPE and It take codes 57 to 62, apart from
        /// their base members at 22 to 29, so a numeric range cannot group members by prefix.
        /// </summary>
        VAL_Idelta_Idelta_S     = 57,
        VAL_Idelta_Idelta_Frequency = 58,
        VAL_IPE_IPE_S           = 59,
        VAL_IPE_IPE_Frequency   = 60,
        VAL_It_It_S             = 61,
        VAL_It_It_Frequency     = 62,
        VIS_Image_Contains = 63,
        VAL_Ip_Ip_S               = 64,
        VAL_Ip_Ip_Frequency       = 65,
        VAL_Ip_Ip_Method          = 66,
        // PELV
        VAL_PELV_U = 67,
        VAL_PELV_Lower_Limit = 68,
        /// <summary>
        /// 69 is the highest code. Casting an int such as 70 gives an unnamed value without an
        /// error.
        /// </summary>
        VAL_PELV_Upper_Limit = 69
    }
}
