/*
 * Command shape that carries a single password as a plain string.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands
{
    public interface IChangePasswordCommand: ICommand
    {
        public string Password { get; set; }
    }
}
