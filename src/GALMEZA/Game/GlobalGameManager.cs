namespace GALMEZA.Game
{
    public static class GlobalGameManager
    {
        /// <summary>
        /// True while the player plays a game that has no saves to load.
        /// </summary>
        public static bool IsNewGame { get; set; }
    }
}
