/*
 * Settings object with a single switch for demo mode.
 */
namespace NorraVio.Settings;

public class DemoSettings
{
    public bool IsDemoMode { get; set; }
}
