/*
 * Line color default value variant identified by Type code 1.
 */
using System;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues.DefaultValueTypes
{
    public class LineColor1 : LineColorBase
    {
        public override int Type { get; set; } = 1;
    }
}
