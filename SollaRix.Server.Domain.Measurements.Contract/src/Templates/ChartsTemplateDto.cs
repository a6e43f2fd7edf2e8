/*
 * Names a charts template; only Name must be supplied when it is created.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Measurements.Contract.Templates;

public record ChartsTemplateDto : IServerDto
{
    public Guid Id { get; set; }
    public required string Name { get; set; }
}
