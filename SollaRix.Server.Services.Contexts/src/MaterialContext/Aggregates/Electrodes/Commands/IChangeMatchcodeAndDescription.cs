/*
 * Declares a command contract, itself an ICommand, that carries a matchcode string and a
 * description string.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Commands
{
    public interface IChangeMatchcodeAndDescription: ICommand
    {
        public string Matchcode { get; set; }

        public string Description { get; set; }
    }
}
