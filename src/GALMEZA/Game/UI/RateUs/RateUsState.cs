namespace GALMEZA.Game.UI.RateUs
{
    /// <summary>
    /// The player's answer to the rate-us window (kept as an int in PlayerPrefs).
    /// </summary>
    public enum RateUsState
    {
        None = 0,
        Later,
        No,
        Yes
    }
}
