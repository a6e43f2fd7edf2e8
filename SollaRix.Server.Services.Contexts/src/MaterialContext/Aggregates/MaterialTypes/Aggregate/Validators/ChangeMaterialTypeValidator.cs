/*
 * Validator for ChangeMaterialType that adds no rules of its own and reuses the shared
 * MaterialTypeValidator rules.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.MaterialTypes;

using System.Runtime.InteropServices;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Aggregate.Validators
{
    [ComVisible(false)]
    public class ChangeMaterialTypeValidator : CommandValidator<ChangeMaterialType>
    {
        public ChangeMaterialTypeValidator(IReadModelReader<MaterialType> repository)
        {
            // Include applies every rule of the shared validator, which is handed the
            // material-type read-model reader.
            Include(new MaterialTypeValidator<ChangeMaterialType>(repository));
        }
  
        #region additional rules
        #endregion
    }
}
