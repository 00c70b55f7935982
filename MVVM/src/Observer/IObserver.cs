namespace MVVM.Observer
{
    /// <summary>
    /// Told by a subject (CurrentClientChanged, CurrentTreeSelected, CurrentTestSelected) what changed.
    /// </summary>
    public interface IObserver<T>
    {
        void Update(T flag);
    }
}
