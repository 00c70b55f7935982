/*
 * Every member is a const string, so each use is copied into the calling code when that code is
 * built; a changed value reaches other assemblies only after they are rebuilt. The values are the
 * report's exact camelCase spellings and differ from the constant names, for example MEASURE_STEP
 * is "steps" and MEASURE_POWER_COSFI is "powerCosFi".
 */
namespace DataTypes.Devices
{
    /// <summary>
    /// Property names of a measurement in a meter's procedure report (JSON), as MeasureGenerator
    /// reads them. MEASURE_* hold what was measured, CONFIG_* what the procedure was set to.
    /// </summary>
    public static class PropertyName
    {
        public const string MEASURE_DATE = "dateOfMeasurement";
        public const string MEASURE_RESULTS = "results";
        public const string MEASURE_GLOBAL_FLAGS = "globalFlags";
        /// <summary>
        /// FLAGS and FREQUENCY carry neither prefix. FLAGS is "flags", and MEASURE_GLOBAL_FLAGS is
        /// the separate "globalFlags".
        /// </summary>
        public const string FLAGS = "flags";
        public const string MEASURE_STEP = "steps";
        public const string MEASURE_LIMIT_UP = "limitUp";
        public const string MEASURE_LIMIT_DOWN = "limitDown";
        public const string FREQUENCY = "frequency";
        public const string MEASURE_RPE = "rpe";
        public const string MEASURE_RISO = "riso";
        public const string MEASURE_IDELTA = "idelta";
        /// <summary>
        /// Each _S name is a separate key from its unsuffixed one: ideltaS is not idelta.
        /// </summary>
        public const string MEASURE_IDELTA_S = "ideltaS";
        public const string MEASURE_ISUB = "isub";
        public const string MEASURE_IPE = "ipe";
        public const string MEASURE_IPE_S = "ipeS";
        public const string MEASURE_IT = "it";
        public const string MEASURE_IT_S = "itS";
        public const string MEASURE_U = "u";
        /// <summary>
        /// up and ur are keys of their own, distinct from u.
        /// </summary>
        public const string MEASURE_UP = "up";
        public const string MEASURE_UR = "ur";
        public const string MEASURE_CURRENT = "current";
        public const string MEASURE_VOLTAGE = "voltage";
        public const string MEASURE_POWER_P = "powerP";
        public const string MEASURE_POWER_S = "powerS";
        public const string MEASURE_POWER_Q = "powerQ";
        public const string MEASURE_POWER_PF = "powerPF";
        public const string MEASURE_POWER_THDU = "powerTHDu";
        public const string MEASURE_POWER_THDI = "powerTHDi";
        public const string MEASURE_POWER_COSFI = "powerCosFi";
        public const string MEASURE_RCD_IA = "rcdIa";
        public const string MEASURE_RCD_TIME = "rcdTime";
        /// <summary>
        /// Every CONFIG_ value starts with "config" followed by a capital letter, for example
        /// configRcdIdn.
        /// </summary>
        public const string CONFIG_LIMIT_UPPER = "configLimitUpper";
        public const string CONFIG_LIMIT_LOWER = "configLimitLower";
        public const string CONFIG_RCD_IDN = "configRcdIdn";
        public const string CONFIG_RCD_FUSETYPE = "configRcdFuseType";
        public const string CONFIG_VISUALTEXTS = "configVisualTexts";
    }
}
