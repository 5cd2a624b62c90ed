namespace EvraRen.Utilities
{
    /// <summary>
    /// Property change notification naming the property by a value of T (usually an enum).
    /// </summary>
    public delegate void TypeSafePropertyChangedEventHandler<T>(object sender, T name);

    public interface ITypeSafePropertyChanged<T>
    {
        event TypeSafePropertyChangedEventHandler<T> PropertyChanged;
    }
}
