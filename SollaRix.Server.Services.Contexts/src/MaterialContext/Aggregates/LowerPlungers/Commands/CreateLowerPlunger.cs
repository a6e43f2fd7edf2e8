/*
 * Command carrying the initial Base64 picture, matchcode, description, material type id and height
 * of a lower plunger. Apart from the attribute flag, its members are identical to
 * ChangeLowerPlunger's, and they match LowerPlungerCreated field for field.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Aggregate;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Commands
{
    /// <summary>
    /// Binds the command to LowerPlungerAggregate with the flag true, unlike the change and delete
    /// commands.
    /// </summary>
    [BelongsToAggregate(typeof(LowerPlungerAggregate), true)]
    public class CreateLowerPlunger : CommandBase, IChangeMatchcodeAndDescription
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
