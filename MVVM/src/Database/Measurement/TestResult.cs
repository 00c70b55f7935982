using DataTypes.Enums;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Database.Measurement
{
    /// <summary>
    /// One measurement of a test point: its kind (the Value.Type it is saved under), its
    /// verdict, its time and its readings. Each kind of measurement is a class of its own with a
    /// getter and a setter per reading (see TestResults.cs).
    /// </summary>
    public class TestResult
    {
        private readonly VALUE_TYPES _measurmentType;
        private readonly Dictionary<string, string> _readings = new Dictionary<string, string>();
        private EVALUATION _verdict = EVALUATION.NOT_MEASURED;
        private DateTime _dateTime;

        protected TestResult(VALUE_TYPES measurmentType)
        {
            _measurmentType = measurmentType;
        }

        public VALUE_TYPES getMeasurmentType() { return _measurmentType; }
        public EVALUATION getVAL_Verdict() { return _verdict; }
        public void setVAL_Verdict(EVALUATION verdict) { _verdict = verdict; }
        public DateTime getDateTime() { return _dateTime; }
        public void setDateTime(DateTime dateTime) { _dateTime = dateTime; }

        /// <summary>
        /// The reading named by the calling getter ("getVAL_X" reads "VAL_X"); null until set.
        /// </summary>
        protected string Get([CallerMemberName] string getter = null)
        {
            string value;
            _readings.TryGetValue(getter.Substring(3), out value);
            return value;
        }

        /// <summary>
        /// Stores the reading named by the calling setter ("setVAL_X" writes "VAL_X").
        /// </summary>
        protected void Set(string value, [CallerMemberName] string setter = null)
        {
            _readings[setter.Substring(3)] = value;
        }
    }
}
