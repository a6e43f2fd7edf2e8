/*
 * Declares an ICommand carrying a name, a nullable short name that a command may leave empty, and
 * a reuse flag.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Commands
{
    public interface IChangeMaterialType: ICommand
    {
        public string Name { get; set; }
        public string? ShortName { get; set; }
        public bool IsReuseable { get; set; }
    }
}
