/*
 * Command carrying a lower plunger's Base64 picture, matchcode, description, material type id and
 * height. These are the same five values that LowerPlungerChanged holds, though that event
 * declares them in a different order.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Aggregate;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Commands
{
    /// <summary>
    /// Binds the command to LowerPlungerAggregate with the flag false; CreateLowerPlunger passes
    /// true here.
    /// </summary>
    [BelongsToAggregate(typeof(LowerPlungerAggregate), false)]
    public class ChangeLowerPlunger : CommandBase, IChangeMatchcodeAndDescription
    {
        public string Base64Picture
        {
            get;
            set;
        }

        public string Matchcode
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public Guid MaterialTypeId { get; set; }

        public int Height
        {
            get;
            set;
        }
    }
}
