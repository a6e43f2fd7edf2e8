/*
 * Template source that points to a data view by id; the id is Guid.Empty when unset.
 */
namespace SollaRix.Server.Domain.Common.Contract.Scripts;

public record DataViewTemplateSource: ITemplateSource
{
    public Guid DataViewId { get; set; }
}
