/*
 * Read model row for the user list: ResponseBase receives the id and version from the constructor,
 * and the other fields default to empty strings and inactive.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.UserContext.Queries.Users;

public class User : ResponseBase
{
    public User(Guid responseId, long versionnumber) : base(responseId, versionnumber)
    {
    }

    public string LoginName { get; set; } = "";
    public string FirstName { get; set; } = "";
    public string LastName { get; set; } = "";
    public bool IsActive { get; set; } = false;
}
