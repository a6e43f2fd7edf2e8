/*
 * Carries a loop count and an optional step for a limit group's Then setting.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos;

namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos.NotUsedCurrently
{
    public record ComposerLimitGroupThenDto
    {
        public int Loops { get; set; }
        public int? Step { get; set; }
    }
}
