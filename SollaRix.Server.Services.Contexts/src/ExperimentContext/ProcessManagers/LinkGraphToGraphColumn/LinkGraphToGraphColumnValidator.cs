/*
 * Rejects a CreateAndLinkToGraphColumn command without a usable GraphId, as an error that makes
 * the manager return before creating anything.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.LinkGraphToGraphColumn
{
    public class LinkGraphToGraphColumnValidator : CommandValidator<CreateAndLinkToGraphColumn>
    {
        public LinkGraphToGraphColumnValidator()
        {
            RuleFor(item => item.GraphId)
                .NotNull()
                .BuildWithError();
            // Guid.Empty is the value a GraphId left unset carries.
            RuleFor(item => item.GraphId)
                .NotEqual(default(Guid))
                .BuildWithError();
        }
    }

}
