namespace SollaRix.Server.Hosting;

/// <summary>
/// The listener Kestrel was given; Secure turns on the HTTPS redirect in Startup.
/// </summary>
public record KestrelListener(string Protocol, int Port, bool Secure = false);
