namespace Dordevel.UI
{
    /// <summary>
    /// A screen that stays shown beside the others and is not part of the back stack.
    /// </summary>
    public abstract class AbstractPanel : AbstractScreen
    {
    }
}
