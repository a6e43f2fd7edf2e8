/*
 * Component command shape carrying a single name string for an import.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.Imports.Aggregate.Validators.Components
{
    public interface IName : ICommand
    {
        public string Name { get; set; }
    }
}
