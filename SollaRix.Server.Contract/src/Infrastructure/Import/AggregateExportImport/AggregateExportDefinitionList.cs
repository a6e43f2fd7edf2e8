/*
 * Groups aggregate export definitions under a format version number; the definitions list starts
 * empty, not null.
 */
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Infrastructure.Import.AggregateExportImport;

public class AggregateExportDefinitionList
{
    public int ExportDefinitionVersion { get; set; }
    public IList<AggregateExportDefinition> Definitions { get; set; } = new List<AggregateExportDefinition>();
}
