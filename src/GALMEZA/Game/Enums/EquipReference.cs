namespace GALMEZA.Game.Enums
{
    /// <summary>
    /// The gear slots of the player: one worn item each.
    /// </summary>
    public enum EquipReference
    {
        Head,
        Body,
        Legs,
        Feet
    }

    /// <summary>
    /// How a weapon attacks; None is the unarmed state of the animator.
    /// </summary>
    public enum AttackType
    {
        None,
        Melee,
        Ranged
    }
}
