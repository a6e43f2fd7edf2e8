/*
 * Carries the edited picture, matchcode, description and material type for an existing upper
 * plunger, and is tied to UpperPlungerAggregate with the flag false, unlike the create command.
 */
using System;

using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Aggregate;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Commands;

[BelongsToAggregate(typeof(UpperPlungerAggregate), false)]
public class ChangeUpperPlunger : CommandBase, IChangeMatchcodeAndDescription
{
    public string Base64Picture { get; set; }
    public string Matchcode { get; set; }
    public string Description { get; set; }
    public Guid MaterialTypeId { get; set; }
}
