namespace GALMEZA.Portable.UI
{
    /// <summary>
    /// A UIController that holds other panels as its children (showing or hiding it shows or hides them).
    /// </summary>
    public abstract class UIControllerParent : UIController
    {
    }
}
