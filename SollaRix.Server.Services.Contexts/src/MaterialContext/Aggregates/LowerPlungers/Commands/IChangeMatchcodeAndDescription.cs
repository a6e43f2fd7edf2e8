/*
 * Declares an ICommand carrying a matchcode and a description, plus an integer height and a
 * material type Guid, so one command holds all four values.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using System;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.LowerPlungers.Commands
{
    public interface IChangeMatchcodeAndDescription: ICommand
    {
        public string Matchcode { get; set; }

        public string Description { get; set; }

        public int Height { get; set; }

        public Guid MaterialTypeId { get; set; }
    }
}
