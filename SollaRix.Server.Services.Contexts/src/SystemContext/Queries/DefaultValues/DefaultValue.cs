/*
 * Read-model entry pairing a default value's name with its typed payload, such as a line color,
 * under its id and version.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues;

public class DefaultValue : ResponseBase
{
    public DefaultValue(Guid responseId, long versionNumber, string name, IDefaultValue value) : base(responseId,
        versionNumber)
    {
        Name = name;
        Value = value;
    }

    public string Name { get; set; }
    public IDefaultValue Value { get; set; }
}
