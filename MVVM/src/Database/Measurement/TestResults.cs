/*
 * Each class passes its VALUE_TYPES to TestResult's protected constructor. Each reading is a
 * get/set pair that calls Get or Set with no argument, so CallerMemberName fills in the method's
 * own name, and the part after its three-letter prefix becomes the key in the shared dictionary.
 * RisoLNW, RisoPEW and PRCDTestResult add no readings; they reuse their parent's readings under
 * another type through its protected constructor. Only IECTestResult and PowerTestResult also keep
 * a typed field outside the dictionary. Values are strings held as the caller sets them.
 */
using DataTypes.Enums;

namespace Database.Measurement
{
    // The kinds of measurement that MeasureGenerator reads from a meter's report and SaveTestInDB
    // stores; each is saved as a Value of the VALUE_TYPES its constructor names. A meter's report
    // may leave a reading out: its getter then gives null.

    public class RpeTestResult : TestResult
    {
        /// <summary>
        /// Readings start absent: getVAL_RPE_RPE gives null until setVAL_RPE_RPE("0.12") is called,
        /// and then gives "0.12".
        /// </summary>
        public RpeTestResult() : base(VALUE_TYPES.RPE) { }
        public string getVAL_RPE_In() { return Get(); }
        /// <summary>
        /// A pair shares one key only because the two names match after get/set. Both of these use
        /// VAL_RPE_In, so renaming just one of them splits the pair.
        /// </summary>
        public void setVAL_RPE_In(string value) { Set(value); }
        public string getVAL_RPE_RPE() { return Get(); }
        /// <summary>
        /// Setting a reading again overwrites it, and only the last value is kept.
        /// </summary>
        public void setVAL_RPE_RPE(string value) { Set(value); }
        public string getVAL_RPE_RPE_Limit() { return Get(); }
        public void setVAL_RPE_RPE_Limit(string value) { Set(value); }
        /// <summary>
        /// TestMetod is spelled as in the key name; a getter named getVAL_RPE_TestMethod would read
        /// a different key and give null.
        /// </summary>
        public string getVAL_RPE_TestMetod() { return Get(); }
        public void setVAL_RPE_TestMetod(string value) { Set(value); }
    }

    public class RisoTestResult : TestResult
    {
        /// <summary>
        /// This parameterless constructor saves as RISO. The protected one lets the RISO variants
        /// below keep these five readings under another type.
        /// </summary>
        public RisoTestResult() : base(VALUE_TYPES.RISO) { }
        protected RisoTestResult(VALUE_TYPES measurmentType) : base(measurmentType) { }
        public string getVAL_RISO_IISO() { return Get(); }
        public void setVAL_RISO_IISO(string value) { Set(value); }
        public string getVAL_RISO_RISO() { return Get(); }
        public void setVAL_RISO_RISO(string value) { Set(value); }
        public string getVAL_RISO_RISO_Limit() { return Get(); }
        public void setVAL_RISO_RISO_Limit(string value) { Set(value); }
        public string getVAL_RISO_UISO() { return Get(); }
        public void setVAL_RISO_UISO(string value) { Set(value); }
        public string getVAL_RISO_Un() { return Get(); }
        public void setVAL_RISO_Un(string value) { Set(value); }
    }

    public class RisoLNW : RisoTestResult
    {
        /// <summary>
        /// Same five readings as RisoTestResult, saved as RISO_LNW.
        /// </summary>
        public RisoLNW() : base(VALUE_TYPES.RISO_LNW) { }
    }

    public class RisoPEW : RisoTestResult
    {
        /// <summary>
        /// Same readings, saved as RISO_PEW.
        /// </summary>
        public RisoPEW() : base(VALUE_TYPES.RISO_PEW) { }
    }

    /// <summary>
    /// Readings: eight ta readings, two Ia readings, Idn and Metod.
    /// </summary>
    public class RCDTestResult : TestResult
    {
        public RCDTestResult() : base(VALUE_TYPES.RCD) { }
        /// <summary>
        /// Protected for PRCDTestResult, which keeps all these readings under PRCD.
        /// </summary>
        protected RCDTestResult(VALUE_TYPES measurmentType) : base(measurmentType) { }
        public string getVAL_RCD_IaSinNegative() { return Get(); }
        public void setVAL_RCD_IaSinNegative(string value) { Set(value); }
        public string getVAL_RCD_IaSinPositive() { return Get(); }
        public void setVAL_RCD_IaSinPositive(string value) { Set(value); }
        public string getVAL_RCD_Idn() { return Get(); }
        public void setVAL_RCD_Idn(string value) { Set(value); }
        /// <summary>
        /// Metod here, while IpTestResult uses Method; each key follows its own method name.
        /// </summary>
        public string getVAL_RCD_Metod() { return Get(); }
        public void setVAL_RCD_Metod(string value) { Set(value); }
        /// <summary>
        /// Each ta reading has its own key: taSinNegative05x and taSinNegative5x are separate
        /// entries, matched exactly and never by prefix.
        /// </summary>
        public string getVAL_RCD_taSinNegative05x() { return Get(); }
        public void setVAL_RCD_taSinNegative05x(string value) { Set(value); }
        public string getVAL_RCD_taSinNegative1x() { return Get(); }
        public void setVAL_RCD_taSinNegative1x(string value) { Set(value); }
        public string getVAL_RCD_taSinNegative2x() { return Get(); }
        public void setVAL_RCD_taSinNegative2x(string value) { Set(value); }
        public string getVAL_RCD_taSinNegative5x() { return Get(); }
        public void setVAL_RCD_taSinNegative5x(string value) { Set(value); }
        public string getVAL_RCD_taSinPositive05x() { return Get(); }
        public void setVAL_RCD_taSinPositive05x(string value) { Set(value); }
        public string getVAL_RCD_taSinPositive1x() { return Get(); }
        public void setVAL_RCD_taSinPositive1x(string value) { Set(value); }
        public string getVAL_RCD_taSinPositive2x() { return Get(); }
        public void setVAL_RCD_taSinPositive2x(string value) { Set(value); }
        public string getVAL_RCD_taSinPositive5x() { return Get(); }
        public void setVAL_RCD_taSinPositive5x(string value) { Set(value); }
    }

    public class PRCDTestResult : RCDTestResult
    {
        /// <summary>
        /// All RCD readings, saved as PRCD.
        /// </summary>
        public PRCDTestResult() : base(VALUE_TYPES.PRCD) { }
    }

    public class IdeltaTestResult : TestResult
    {
        public IdeltaTestResult() : base(VALUE_TYPES.IDELTA) { }
        public string getVAL_Idelta_Idelta() { return Get(); }
        public void setVAL_Idelta_Idelta(string value) { Set(value); }
        /// <summary>
        /// The frequency key is VAL_Idelta_Idelta_Freq here, but VAL_Ip_Ip_Frequency in
        /// IpTestResult.
        /// </summary>
        public string getVAL_Idelta_Idelta_Freq() { return Get(); }
        public void setVAL_Idelta_Idelta_Freq(string value) { Set(value); }
        public string getVAL_Idelta_Idelta_Limit() { return Get(); }
        public void setVAL_Idelta_Idelta_Limit(string value) { Set(value); }
        public string getVAL_Idelta_Idelta_S() { return Get(); }
        public void setVAL_Idelta_Idelta_S(string value) { Set(value); }
    }

    public class IsubTestResult : TestResult
    {
        public IsubTestResult() : base(VALUE_TYPES.ISUB) { }
        public string getVAL_ISUB_ISUB() { return Get(); }
        public void setVAL_ISUB_ISUB(string value) { Set(value); }
        public string getVAL_ISUB_ISUB_Limit() { return Get(); }
        public void setVAL_ISUB_ISUB_Limit(string value) { Set(value); }
    }

    /// <summary>
    /// Method and Frequency are text readings like the rest.
    /// </summary>
    public class IpTestResult : TestResult
    {
        public IpTestResult() : base(VALUE_TYPES.IP) { }
        public string getVAL_Ip_Ip() { return Get(); }
        public void setVAL_Ip_Ip(string value) { Set(value); }
        public string getVAL_Ip_Ip_Frequency() { return Get(); }
        public void setVAL_Ip_Ip_Frequency(string value) { Set(value); }
        public string getVAL_Ip_Ip_Limit() { return Get(); }
        public void setVAL_Ip_Ip_Limit(string value) { Set(value); }
        public string getVAL_Ip_Ip_Method() { return Get(); }
        public void setVAL_Ip_Ip_Method(string value) { Set(value); }
        public string getVAL_Ip_Ip_S() { return Get(); }
        public void setVAL_Ip_Ip_S(string value) { Set(value); }
    }

    /// <summary>
    /// Four readings: VAL_IPE_IPE itself plus _Freq, _Limit and _S.
    /// </summary>
    public class IpeTestResult : TestResult
    {
        public IpeTestResult() : base(VALUE_TYPES.IPE) { }
        public string getVAL_IPE_IPE() { return Get(); }
        public void setVAL_IPE_IPE(string value) { Set(value); }
        public string getVAL_IPE_IPE_Freq() { return Get(); }
        public void setVAL_IPE_IPE_Freq(string value) { Set(value); }
        public string getVAL_IPE_IPE_Limit() { return Get(); }
        public void setVAL_IPE_IPE_Limit(string value) { Set(value); }
        public string getVAL_IPE_IPE_S() { return Get(); }
        public void setVAL_IPE_IPE_S(string value) { Set(value); }
    }

    public class IECTestResult : TestResult
    {
        public IECTestResult() : base(VALUE_TYPES.IEC) { }
        /// <summary>
        /// A typed field, not a reading: it starts NOT_MEASURED and never enters the dictionary, so
        /// Get and Set do not see it.
        /// </summary>
        private IEC_STATUS_TYPES _status = IEC_STATUS_TYPES.NOT_MEASURED;
        /// <summary>
        /// Read as IEC_STATUS_TYPES, not as a string.
        /// </summary>
        public IEC_STATUS_TYPES getVAL_Status() { return _status; }
        public void setVAL_Status(IEC_STATUS_TYPES status) { _status = status; }
    }

    /// <summary>
    /// Two readings: the value and its limit.
    /// </summary>
    public class ILTestResult : TestResult
    {
        public ILTestResult() : base(VALUE_TYPES.IL) { }
        public string getVAL_IL_IL() { return Get(); }
        public void setVAL_IL_IL(string value) { Set(value); }
        public string getVAL_IL_IL_Limit() { return Get(); }
        public void setVAL_IL_IL_Limit(string value) { Set(value); }
    }

    public class VisualTestResult : TestResult
    {
        public VisualTestResult() : base(VALUE_TYPES.VISUAL) { }
        /// <summary>
        /// The key is VisualText, because Substring(3) drops only the get or set, so this reading
        /// has no VAL_ prefix.
        /// </summary>
        public string getVisualText() { return Get(); }
        public void setVisualText(string value) { Set(value); }
    }

    public class PowerTestResult : TestResult
    {
        public PowerTestResult() : base(VALUE_TYPES.POWER) { }
        /// <summary>
        /// Like the IEC status, this is a field beside the readings; it starts false.
        /// </summary>
        private bool _clamp;
        public bool getVAL_Clamp() { return _clamp; }
        public void setVAL_Clamp(bool clamp) { _clamp = clamp; }
        /// <summary>
        /// The remaining power readings are strings keyed VAL_CosPhi, VAL_E and so on.
        /// </summary>
        public string getVAL_CosPhi() { return Get(); }
        public void setVAL_CosPhi(string value) { Set(value); }
        public string getVAL_E() { return Get(); }
        public void setVAL_E(string value) { Set(value); }
        public string getVAL_I() { return Get(); }
        public void setVAL_I(string value) { Set(value); }
        public string getVAL_P() { return Get(); }
        public void setVAL_P(string value) { Set(value); }
        public string getVAL_PF() { return Get(); }
        public void setVAL_PF(string value) { Set(value); }
        public string getVAL_Q() { return Get(); }
        public void setVAL_Q(string value) { Set(value); }
        public string getVAL_S() { return Get(); }
        /// <summary>
        /// VAL_S here is a power reading. Keys belong to each object, so the same key in another
        /// class is unrelated.
        /// </summary>
        public void setVAL_S(string value) { Set(value); }
        public string getVAL_THDi() { return Get(); }
        public void setVAL_THDi(string value) { Set(value); }
        public string getVAL_THDu() { return Get(); }
        public void setVAL_THDu(string value) { Set(value); }
        public string getVAL_U() { return Get(); }
        public void setVAL_U(string value) { Set(value); }
    }

    public class SELVPELVTestResult : TestResult
    {
        /// <summary>
        /// Saved under VALUE_TYPES.SELVPEL, while the keys begin with VAL_U_PELV.
        /// </summary>
        public SELVPELVTestResult() : base(VALUE_TYPES.SELVPEL) { }
        public string getVAL_U_PELV() { return Get(); }
        public void setVAL_U_PELV(string value) { Set(value); }
        /// <summary>
        /// The down and up limits are separate keys, VAL_U_PELV_Limit_DOWN and VAL_U_PELV_Limit_UP.
        /// </summary>
        public string getVAL_U_PELV_Limit_DOWN() { return Get(); }
        public void setVAL_U_PELV_Limit_DOWN(string value) { Set(value); }
        public string getVAL_U_PELV_Limit_UP() { return Get(); }
        public void setVAL_U_PELV_Limit_UP(string value) { Set(value); }
    }

    /// <summary>
    /// Four readings: VAL_It_It with no suffix, or with _Freq, _Limit or _S.
    /// </summary>
    public class ItTestResult : TestResult
    {
        public ItTestResult() : base(VALUE_TYPES.IT) { }
        public string getVAL_It_It() { return Get(); }
        public void setVAL_It_It(string value) { Set(value); }
        public string getVAL_It_It_Freq() { return Get(); }
        public void setVAL_It_It_Freq(string value) { Set(value); }
        public string getVAL_It_It_Limit() { return Get(); }
        public void setVAL_It_It_Limit(string value) { Set(value); }
        public string getVAL_It_It_S() { return Get(); }
        public void setVAL_It_It_S(string value) { Set(value); }
    }

    public class UpPEAK : TestResult
    {
        /// <summary>
        /// Saved as UPEAK; its keys begin with VAL_U0.
        /// </summary>
        public UpPEAK() : base(VALUE_TYPES.UPEAK) { }
        public string getVAL_U0_U0() { return Get(); }
        public void setVAL_U0_U0(string value) { Set(value); }
        public string getVAL_U0_U0_Limit() { return Get(); }
        public void setVAL_U0_U0_Limit(string value) { Set(value); }
    }

    public class UpRMS : TestResult
    {
        /// <summary>
        /// Saved as UPRMS; its keys begin with VAL_UR.
        /// </summary>
        public UpRMS() : base(VALUE_TYPES.UPRMS) { }
        public string getVAL_UR_UR() { return Get(); }
        public void setVAL_UR_UR(string value) { Set(value); }
        public string getVAL_UR_UR_Limit() { return Get(); }
        public void setVAL_UR_UR_Limit(string value) { Set(value); }
    }

    public class IclampTestResult : TestResult
    {
        public IclampTestResult() : base(VALUE_TYPES.ICLAMP) { }
        /// <summary>
        /// VAL_Iclamp and VAL_Iclamp_Limit are two separate keys, and a getter matches only its
        /// exact name.
        /// </summary>
        public string getVAL_Iclamp() { return Get(); }
        public void setVAL_Iclamp(string value) { Set(value); }
        public string getVAL_Iclamp_Limit() { return Get(); }
        public void setVAL_Iclamp_Limit(string value) { Set(value); }
    }
}
