/*
 * Validator for DeleteMaterialType that declares no rules, so any checks come from the
 * CommandValidator base alone.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.MaterialTypes;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Commands;

using System.Runtime.InteropServices;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Aggregate.Validators
{
    /// <summary>
    /// Unlike the change and create validators, it takes no read-model reader and includes no
    /// shared rules.
    /// </summary>
    [ComVisible(false)]
    public class DeleteMaterialTypeValidator : CommandValidator<DeleteMaterialType>
    {
    }
}
