namespace Dordevel.UI
{
    /// <summary>
    /// A screen that opens on top of the others and leaves them visible.
    /// </summary>
    public abstract class AbstractPopup : AbstractScreen
    {
    }
}
