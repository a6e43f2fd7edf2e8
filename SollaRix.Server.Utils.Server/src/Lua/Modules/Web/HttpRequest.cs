namespace SollaRix.Server.Utils.Server.Lua.Modules.Web;

/// <summary>
/// An HTTP request a temperature controller script hands to <see cref="LuaWebModule"/>.
/// </summary>
public class HttpRequest
{
    public string Url { get; set; } = string.Empty;

    /// <summary>
    /// GET, POST, PUT or DELETE.
    /// </summary>
    public string Method { get; set; } = "GET";

    public IDictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();

    public IDictionary<string, string> Cookies { get; set; } = new Dictionary<string, string>();

    public IDictionary<string, string> QueryParameters { get; set; } = new Dictionary<string, string>();

    /// <summary>
    /// Sent as JSON when set.
    /// </summary>
    public string? Body { get; set; }

    /// <summary>
    /// Basic authentication, when set.
    /// </summary>
    public HttpAuthentication? Authentication { get; set; }

    public bool IgnoreInvalidCertificate { get; set; }
}

public class HttpAuthentication
{
    public string Username { get; set; } = string.Empty;

    public string Password { get; set; } = string.Empty;
}
