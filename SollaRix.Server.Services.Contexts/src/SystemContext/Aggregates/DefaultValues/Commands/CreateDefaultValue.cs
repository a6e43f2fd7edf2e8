/*
 * Command that creates a DefaultValueAggregate instance, carrying an optional name and an
 * IDefaultValue. Both may be null; the name is checked by DefaultValueValidator.
 */
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.DefaultValues.Aggregate;
using SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.SystemContext.Aggregates.DefaultValues.Commands;
[BelongsToAggregate(typeof(DefaultValueAggregate), isCreatingInstance: true)]
public class CreateDefaultValue : CommandBase
{
    public string? Name { get; set; }
    public IDefaultValue? Value { get; set; }
}
