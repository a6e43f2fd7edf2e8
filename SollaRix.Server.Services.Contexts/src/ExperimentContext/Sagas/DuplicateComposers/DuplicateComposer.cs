/*
 * A command that adds one Guid, DuplicateComposerId, to what CommandBase already supplies.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateComposers {
    using System;
    using SollaRix.Server.Contract.Infrastructure.Commands;

    public class DuplicateComposer : CommandBase
    {
        public Guid DuplicateComposerId { get; init; }
    }
}
