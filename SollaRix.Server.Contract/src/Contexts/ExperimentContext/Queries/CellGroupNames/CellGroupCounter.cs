using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGroupNames;

/// <summary>
/// Query result containing information in the cell group name.
/// </summary>
public class CellGroupCounter : ResponseBase
{

        /// <summary>
        /// Response id and version number go straight to ResponseBase. NameCounter is never set
        /// here, so it stays 0 until a caller assigns it after construction.
        /// </summary>
        public CellGroupCounter(Guid responseId, long versionNumber) : base(responseId, versionNumber)
        {

        }

        /// <summary>
        /// Cell group name counter.
        /// </summary>
        public int NameCounter { get; set; }
}
