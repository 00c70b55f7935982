/*
 * Sealed data holder with Id, Localization, TestDate, NextTestDate and Evaluation, all kept as
 * strings.
 */
namespace MVVM.CustomControls
{
    public sealed class GeneralRaportExtension
    {
        public string Id { get; set; }
        public string Localization { get; set; }
        public string TestDate { get; set; }
        public string NextTestDate { get; set; }
        public string Evaluation { get; set; }
    }
}
