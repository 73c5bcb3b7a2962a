using GALMEZA.Game.Enums;

namespace GALMEZA.Game.Person.Equip
{
    /// <summary>
    /// An item that can be worn: its gear slot and its maximum durability.
    /// </summary>
    public interface IEquipable
    {
        EquipReference EquipReference { get; }
        int Durability { get; }
    }
}
