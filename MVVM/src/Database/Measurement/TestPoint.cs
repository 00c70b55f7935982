using DataTypes.Enums;
using System.Collections.Generic;

namespace Database.Measurement
{
    /// <summary>
    /// One finished test of a device as a meter reports it: the meter ("Name (SerialNo)"), the
    /// inspector, the overall evaluation, a description and the measurements.
    /// </summary>
    public class TestPoint
    {
        private string _meter = string.Empty;
        private string _inspector = string.Empty;
        private string _description = string.Empty;
        private EVALUATION _evaluate = EVALUATION.NOT_MEASURED;
        private List<TestResult> _testsList = new List<TestResult>();

        public string getMeter() { return _meter; }
        public void setMeter(string meter) { _meter = meter; }
        public string getInspector() { return _inspector; }
        public void setInspector(string inspector) { _inspector = inspector; }
        public string getDescription() { return _description; }
        public EVALUATION getEvaluate() { return _evaluate; }
        public void setEvaluate(EVALUATION evaluate) { _evaluate = evaluate; }
        public List<TestResult> getTestsList() { return _testsList; }
        public void setTestsList(List<TestResult> testsList) { _testsList = testsList; }
    }
}
