/*
 * Default-value entry that lists field names, with Type preset to 6.
 */
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues
{
    public class LogarithmicAxis : IDefaultValue
    {
        public List<string> Fields { get; set; }

        public int Type { get; set; } = 6;
    }
}
