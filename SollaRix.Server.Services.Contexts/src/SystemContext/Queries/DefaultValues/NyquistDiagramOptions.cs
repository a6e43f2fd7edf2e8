/*
 * Default-value entry that pairs diagram options with field names; Type is preset to 3 unless a
 * caller sets another value.
 */
using SollaRix.Server.Contract.Notification.Graph;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues
{
    public class NyquistDiagramOptions : IDefaultValue
    {
        public DiagramOptions DiagramOptions { get; set; }

        public List<string> Fields { get; set; }

        public int Type { get; set; } = 3;
    }
}
