/*
 * Names a chart template by id and name for use as a script's template source.
 */
namespace SollaRix.Server.Domain.Common.Contract.Scripts;

public record ChartTemplateSource: ITemplateSource
{
    public required Guid ChartTemplateId { get; set; }

    public required string ChartTemplateName { get; set; }
}
