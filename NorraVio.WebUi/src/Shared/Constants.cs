/*
 * Holds the relative path of the uptime health endpoint as a shared static field.
 */
namespace NorraVio.WebUi.Shared;

public static class Constants
{
    public static string UptimeUrl = "health/uptime";
}
