/*
 * Holds one limit: a field name, a comparison operator and a double value to compare against.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos;

namespace SollaRix.Server.Domain.Common.Contract.ComposerContents.Dtos.NotUsedCurrently
{
    public record ComposerLimitDto
    {
        /// <summary>
        /// Defaults to an empty string instead of null.
        /// </summary>
        public string FieldName { get; set; } = string.Empty;
        public ComposerLimitOperatorDto Operator { get; set; }
        public double Value { get; set; }
    }
}
