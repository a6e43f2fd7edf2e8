/*
 * Event holding a lower plunger's matchcode, description, height, material type id and Base64
 * picture, the same five values that ChangeLowerPlunger carries. The picture stays a text string,
 * as on the command.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Events
{
    public class LowerPlungerChanged : EventBase
    {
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

        public int Height
        {
            get;
            set;
        }

        public Guid MaterialTypeId { get; set; }

        public string Base64Picture
        {
            get;
            set;
        }
    }
}
