/*
 * Event holding the matchcode, description, height, material type id and Base64 picture, the same
 * five values that CreateLowerPlunger carries. It declares them in the same order as
 * LowerPlungerChanged.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Events
{
    public class LowerPlungerCreated : EventBase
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
