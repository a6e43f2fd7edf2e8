/*
 * Declares an ICommand with a matchcode string and a description string, with no other members.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.SealingRings.Commands
{
    public interface IChangeMatchcodeAndDescription: ICommand
    {
        public string Matchcode { get; set; }

        public string Description { get; set; }

    }
}
