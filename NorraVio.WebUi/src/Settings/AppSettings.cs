namespace NorraVio.WebUi.Settings;

public static class AppSettings
{
    /// <summary>
    /// Address of the daemon that serves this UI, ending with a slash; Program sets it to the
    /// page's base address.
    /// </summary>
    public static string ServerUrl { get; set; } = "/";
}
