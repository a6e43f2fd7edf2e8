/*
 * Read model row holding a user's login name, password hash and salt; ResponseBase receives the id
 * and version, and the strings default to empty.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.UserContext.Queries.Users;

public class UserPasswords : ResponseBase
{
    public UserPasswords(Guid responseId, long versionnumber) : base(responseId, versionnumber)
    {
    }
    public string LoginName { get; set; }="";

    public string PasswordHash { get; set; } = "";
    public string Salt { get; set; } = "";
}
