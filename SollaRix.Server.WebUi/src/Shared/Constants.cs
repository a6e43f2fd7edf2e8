/*
 * Holds one shared string constant, a relative URL path without a leading slash.
 */
namespace SollaRix.Server.WebUi.Shared;

public static class Constants
{
	public const string UptimeUrl = "health/uptime";
}
