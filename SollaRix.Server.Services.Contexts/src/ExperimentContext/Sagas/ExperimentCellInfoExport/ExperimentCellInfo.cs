/*
 * Experiment-level response carrying the name, reference id, description and cell groups,
 * versioned through ResponseBase.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellInfoExport
{
    public class ExperimentCellInfo : ResponseBase
    {
        public ExperimentCellInfo(Guid responseId, long versionNumber)
            : base(responseId, versionNumber)
        {
        }

        public string ExperimentName { get; set; }

        public string RefId { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Starts as an empty list so callers can append groups without first checking for null.
        /// </summary>
        public IList<ExperimentCellInfoGroup> Groups { get; set; } = new List<ExperimentCellInfoGroup>();
    }
}
