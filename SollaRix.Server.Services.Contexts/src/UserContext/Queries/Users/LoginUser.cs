/*
 * Holds a user name and a Claims sequence; the constructor sets Claims to a new empty list and
 * exposes it read-only.
 */
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.UserContext.Queries.Users;

public class LoginUser
{
    public LoginUser(string userName)
    {
        UserName = userName;
        Claims = new List<string>();
    }
    public string UserName { get; }
    public IEnumerable<string> Claims { get; }
}
