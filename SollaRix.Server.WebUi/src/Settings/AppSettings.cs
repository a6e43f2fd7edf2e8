/*
 * Holds one process-wide server base URL and resolves relative paths against it into absolute URL
 * strings.
 */
namespace SollaRix.Server.WebUi.Settings;

public static class AppSettings
{
	public static string ToFullServerUrl(string relativeUrl)
	{
		return new Uri(new Uri(ServerUrl), relativeUrl).ToString();
	}
	public static string ServerUrl { get; set; } = string.Empty;
}
