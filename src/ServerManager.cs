using System;

/// <summary>
/// The content server that the loaders download from: the GAME_CONTENT_SERVER setting, or what the
/// host sets.
/// </summary>
public static class ServerManager
{
    public static string ActiveServer { get; set; } = Environment.GetEnvironmentVariable("GAME_CONTENT_SERVER");
}
