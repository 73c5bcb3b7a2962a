namespace GALMEZA.Game.Person
{
    /// <summary>
    /// A character's input; its move states are how fast the character moves.
    /// </summary>
    public class PersonInput
    {
        public enum PersonMoveState
        {
            Walk,
            Run
        }
    }
}
