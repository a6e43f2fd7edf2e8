/*
 * Groups several limits with an optional follow-up setting held in Then.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos;

namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos.NotUsedCurrently
{
    public record ComposerLimitGroupDto
    {
        public ComposerLimitDto[] Limits { get; set; } = [];
        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public ComposerLimitGroupThenDto? Then { get; set; }
    }
}
