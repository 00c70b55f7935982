using DataTypes.Enums;
using LangDictionary.Properties;

namespace MVVM.Dictionary
{
    /// <summary>
    /// Display text of the evaluation of a test and of the verdict of a measured value.
    /// </summary>
    public static class VerdictDictionary
    {
        public static string GetValueName(EVALUATION evaluation)
        {
            switch (evaluation)
            {
                case EVALUATION.PASS: return Resource.Positive;
                case EVALUATION.FAIL: return Resource.Negative;
                case EVALUATION.NOT_MEASURED: return Resource.NotMeasured;
                case EVALUATION.SKIPPED: return Resource.Skip;
                default: return string.Empty;
            }
        }

        public static string GetVerdictName(VERDICT verdict)
        {
            return GetValueName((EVALUATION)verdict);
        }
    }
}
