namespace GALMEZA.Game.DataBase
{
    /// <summary>
    /// The game's two databases in the persistent data folder: the balance (downloaded by
    /// BalanceLoader) and the player's game data.
    /// </summary>
    public static class DataBaseManager
    {
        public const string balanceDataBaseName = "BalanceUltimate.db";
        public const string gameDataBaseName = "GameData.db";

        public static readonly UltimateDataService BalanceDataBase = new UltimateDataService(balanceDataBaseName);
        public static readonly UltimateDataService GameDataBase = new UltimateDataService(gameDataBaseName);

        /// <summary>
        /// The Resources path of a placed object: objects are stored under their own names.
        /// </summary>
        public static string GetResourcesPath(string objectName)
        {
            return objectName;
        }
    }
}
