namespace GALMEZA.Game.SaveLoadModule
{
    /// <summary>
    /// A saved object's key: its handler id within its scene.
    /// </summary>
    public interface IInstanceSave
    {
        int HandlerId { get; set; }
        string Scene { get; set; }
    }
}
