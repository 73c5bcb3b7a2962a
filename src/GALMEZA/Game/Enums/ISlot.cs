namespace GALMEZA.Game.Enums
{
    /// <summary>
    /// Marks an inventory slot of the UI.
    /// </summary>
    public interface ISlot
    {
    }
}
