/*
 * Declares an ICommand carrying a matchcode string and a description string, matching the
 * same-named interfaces in the sibling namespaces.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.InsulationSleeves.Commands
{
    public interface IChangeMatchcodeAndDescription : ICommand
    {
        public string Matchcode { get; set; }

        public string Description { get; set; }
    }
}
