namespace GALMEZA.Game.DataBase
{
    /// <summary>
    /// An item the player owns (game data): the balance item's Id, its name, how many are worn and
    /// the durability left.
    /// </summary>
    public class InventoryRecord : UltimateData
    {
        public string Name { get; set; }
        public int EquipedCount { get; set; }
        public int Durability { get; set; }

        public override string ToString() => Name + " x" + EquipedCount + " (" + Durability + ")";
    }
}
