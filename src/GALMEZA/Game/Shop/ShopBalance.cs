using GALMEZA.Game.DataBase;

namespace GALMEZA.Game.Shop
{
    /// <summary>
    /// A shop item's record in the balance database, found by its ShopId (daily rewards: 9000 + day).
    /// </summary>
    public class ShopBalance : UltimateData
    {
        public int ShopId { get; set; }
    }
}
