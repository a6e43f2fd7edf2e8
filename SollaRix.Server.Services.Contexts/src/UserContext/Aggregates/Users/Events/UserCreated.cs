/*
 * Event holding a new user's login, names, password hash, salt and active flag; the list builder
 * copies the login, names and flag, and the password builder copies the login, hash and salt.
 */
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Events
{
    public class UserCreated : EventBase
    {
        public string LoginName { get; set; } = string.Empty;
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string PasswordHash { get; set; } = string.Empty;
        public string Salt { get; set; } = string.Empty;
        public bool IsActive { get; set; }
    }
}
