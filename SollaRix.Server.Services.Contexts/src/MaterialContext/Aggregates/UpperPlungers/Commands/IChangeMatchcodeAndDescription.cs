/*
 * Declares an ICommand carrying a matchcode, a description and a material type Guid; unlike the
 * lower plunger shape, it has no height.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using System;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.UpperPlungers.Commands
{
    public interface IChangeMatchcodeAndDescription: ICommand
    {
        public string Matchcode { get; set; }

        public string Description { get; set; }

        public Guid MaterialTypeId { get; set; }
    }
}
