/// <summary>
/// The game's tip texts. The keys are the English texts, and English is the only language the game
/// holds, so a tip reads as its key.
/// </summary>
public static class Localization
{
    public static string GetTip(string key)
    {
        return key;
    }
}
