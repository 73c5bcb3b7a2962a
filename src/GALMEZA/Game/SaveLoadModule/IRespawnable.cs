namespace GALMEZA.Game.SaveLoadModule
{
    /// <summary>
    /// An object that comes back RespawnTime seconds after it was taken, when Respawn is on.
    /// </summary>
    public interface IRespawnable
    {
        bool Respawn { get; set; }
        float RespawnTime { get; set; }
    }
}
