/*
 * Carries one test cell's state within a cell group of an experiment duplication, as a response
 * whose response id and version number go to ResponseBase. The status flags are settable, and
 * CanBeUsed is recomputed from them on every read.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateExperiments
{
    public class AddTestCellsToDuplicateCellGroup : ResponseBase
    {
        public AddTestCellsToDuplicateCellGroup(Guid responseId, long versionNumber, Guid experimentId, Guid cellGroupId, Guid testCellId, bool isInUse, bool isInserted, bool isDisassembled, string hash) : base(responseId, versionNumber)
        {
            ExperimentId = experimentId;
            CellGroupId = cellGroupId;
            TestCellId = testCellId;
            IsInUse = isInUse;
            IsDisassembled = isDisassembled;
            IsInserted = isInserted;
            Hash = hash;
        }

        public Guid ExperimentId { get; set; }
        public Guid CellGroupId { get; set; }
        public Guid TestCellId { get; set; }

        /// <summary>
        /// True only for a cell that is inserted, not in use and not disassembled; for example
        /// IsInserted true with IsInUse true gives false.
        /// </summary>
        public bool CanBeUsed => !IsInUse && IsInserted && !IsDisassembled;
        public bool IsInUse { get; set; }
        public bool IsInserted { get; set; }
        public bool IsDisassembled { get; set; }

        public string Hash { get; set; }
    }
}
