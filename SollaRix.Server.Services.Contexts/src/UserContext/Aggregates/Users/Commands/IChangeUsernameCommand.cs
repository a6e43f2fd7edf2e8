/*
 * Command shape that carries a first name and a last name as separate strings.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands
{
    public interface IChangeUserNameCommand : ICommand
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
