using GALMEZA.Game.Enums;
using GALMEZA.Game.Person.Equip;

namespace GALMEZA.Game.DataBase
{
    /// <summary>
    /// A wearable item of the balance: its gear slot and its maximum durability.
    /// </summary>
    public class Armour : UltimateData, IEquipable
    {
        public EquipReference EquipReference { get; set; }
        public int Durability { get; set; }
    }
}
