/*
 * Protects every request whose path starts with the /api segment with HTTP Basic authentication
 * and passes other requests straight on. It decodes the Authorization header's credentials, splits
 * them into user name and password, and checks them against the UserPasswords read model. On
 * success the request continues down the pipeline; otherwise it stops with a 401 and a
 * WWW-Authenticate challenge.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.UserContext.Queries.Users;

namespace SollaRix.Server.Tools;

public class BasicAuthMiddleware
{
    private const string Realm = "ElCell";
    private readonly ILogger _logger;
    private readonly RequestDelegate _next;
    private readonly IReadModelReader<UserPasswords> _reader;

    public BasicAuthMiddleware(
        RequestDelegate next,
        IReadModelReader<UserPasswords> reader,
        ILogger<BasicAuthMiddleware> logger)
    {
        _next = next;
        _reader = reader;
        _logger = logger;
    }

    public async Task Invoke(HttpContext context)
    {
        // StartsWithSegments matches whole segments, so /api and /api/users match but /apiary does
        // not.
        if (context.Request.Path.StartsWithSegments("/api"))
        {
            var authHeader = (string)context.Request.Headers["Authorization"];

            if (authHeader != null && authHeader.StartsWith("Basic "))
            {
                var encodedCreds = authHeader.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries)[1].Trim();
                var decodedCreds = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(encodedCreds));

                // The limit of two keeps later colons in the password, so "bob:a:b" gives user
                // "bob" and password "a:b".
                var username = decodedCreds.Split(':', 2, StringSplitOptions.None)[0];
                var password = decodedCreds.Split(':', 2, StringSplitOptions.None)[1];

                if (IsAuthorized(username, password))
                {
                    await _next.Invoke(context).ConfigureAwait(false);
                    return;
                }
            }

            // Reached both for a missing or non-Basic header and for rejected credentials.
            context.Response.Headers["WWW-Authenticate"] = "Basic";
            if (!string.IsNullOrWhiteSpace(Realm))
            {
                context.Response.Headers["WWW-Authenticate"] += $" realm=\"{Realm}\"";
            }

            // _next is not called here, so later middleware never runs for this request.
            context.Response.StatusCode = 401;
        }
        else
        {
            await _next.Invoke(context).ConfigureAwait(false);
        }
    }

    public bool IsAuthorized(string username, string password)
    {
        // SingleOrDefault returns null when no login name matches and throws if several do.
        var user = _reader.Get().SingleOrDefault(item => item.LoginName == username);
        if (user == null)
        {
            _logger.LogInformation(
                "User {Username} does not exist in Readmodel UserPasswords",
                username);

            return false;
        }

        // The password is hashed with the user's stored salt and compared with the stored hash.
        var passwordHash = password.GetSaltedHash(user.Salt);
        if (passwordHash == user.PasswordHash)
        {
            return true;
        }

        _logger.LogWarning(
            "User {Username} NOT authenticated successful due to invalid Password-Hashes",
            username);

        return false;
    }
}
