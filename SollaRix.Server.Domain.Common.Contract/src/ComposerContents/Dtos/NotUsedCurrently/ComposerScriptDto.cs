/*
 * Represents a whole script as an array of steps, which is empty by default.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos;

namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos.NotUsedCurrently
{
    public record ComposerScriptDto
    {
        public ComposerStepDto[] Steps { get; set; } = [];
    }
}
