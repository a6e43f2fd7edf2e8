/*
 * A named, typed list of script fields that implements IResponse directly, so its constructor sets
 * ResponseId and VersionNumber itself. Fields starts empty. IsSuccessful stays false unless it is
 * set after construction.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script
{
    public class ScriptFieldList : IResponse
    {

        public ScriptFieldList(Guid responseId, long versionNumber, string name, ScriptFieldListType scriptFieldListType)
        {
            ResponseId = responseId;
            VersionNumber = versionNumber;
            Name = name;
            ScriptFieldListType = scriptFieldListType;
            Fields = new List<ScriptField>();
        }

        public long VersionNumber { get; set; }
        public string Name { get; set; }
        public ScriptFieldListType ScriptFieldListType { get; set; }
        public IList<ScriptField> Fields { get; set; }

        public Guid ResponseId { get; set; }
        public bool IsSuccessful { get; set; }

    }
}
