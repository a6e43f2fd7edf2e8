/*
 * Validator for the update command; its body adds no members, so all its behavior comes from the
 * generic base class.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Handlers.ServerUpdate.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Handlers.ServerUpdate.Validators;

public class UpdateServerValidator:CommandValidator<UpdateServerCommand>
{
    
}
