using GALMEZA.Game.Enums;

namespace GALMEZA.Game.DataBase
{
    /// <summary>
    /// A weapon of the balance: its name (tier prefix and model name) and how it attacks.
    /// </summary>
    public class Weapon : UltimateData
    {
        public string Name { get; set; }
        public AttackType AttackType { get; set; }
    }
}
