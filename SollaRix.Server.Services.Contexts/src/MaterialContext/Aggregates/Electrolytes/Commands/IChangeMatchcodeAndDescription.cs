/*
 * Declares the same two-string ICommand shape; the namespace is what tells it apart from the
 * same-named interfaces alongside it.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrolytes.Commands
{
    public interface IChangeMatchcodeAndDescription: ICommand
    {
        public string Matchcode { get; set; }

        public string Description { get; set; }
    }
}
