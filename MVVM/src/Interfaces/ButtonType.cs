namespace MVVM.Interfaces
{
    /// <summary>
    /// Extra buttons of a tree element's dialog, handed to the model's onButtonClick.
    /// </summary>
    public enum ButtonType
    {
        AUTOPROCEDURE
    }
}
