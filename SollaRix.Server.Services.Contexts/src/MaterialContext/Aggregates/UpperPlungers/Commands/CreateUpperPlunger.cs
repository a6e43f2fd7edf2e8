/*
 * Carries the picture, matchcode, description and material type for a new upper plunger, with the
 * same four properties as the change command but the aggregate flag set to true.
 */
using System;

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Aggregate;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Commands;

[BelongsToAggregate(typeof(UpperPlungerAggregate), true)]
public class CreateUpperPlunger : CommandBase, IChangeMatchcodeAndDescription
{    
    public string Base64Picture { get; set; }
    public string Matchcode { get; set; }
    public string Description { get; set; }
    public Guid MaterialTypeId { get; set; }
}
