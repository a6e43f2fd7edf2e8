/*
 * Orders a script and links a template; the header counts as valid only once TemplateId is a
 * non-empty GUID.
 */
using System;

namespace SollaRix.Server.Contract.Infrastructure.Import;

public class QsScriptHeader
{
    public int Order { get; set; }
    public Guid TemplateId { get; set; } = Guid.Empty;
    public bool IsValid => TemplateId != Guid.Empty;
}
