namespace MVVM.ExcelImport
{
    /// <summary>
    /// The bounds a field of an Excel row must keep: a length, or for whole numbers a range.
    /// </summary>
    public class RequiredLenghtValidation
    {
        public RequiredLenghtValidation(int minLenght, int maxLenght)
        {
            MinLenght = minLenght;
            MaxLenght = maxLenght;
        }

        public int MinLenght { get; set; }
        public int MaxLenght { get; set; }
    }
}
