namespace Default.Utils
{
    /// <summary>
    /// An object that reacts to a tap on it.
    /// </summary>
    public interface IClickableObject
    {
        void OnClick();
    }
}
