/*
 * Declares five cell build states with fixed integer values zero to four.
 */
namespace SollaRix.Server.Domain.Experiments.Contract.Dtos
{
    public enum ExperimentCellBuildStateEnum
    {
        Assembled = 0,
        Disassembled = 1,
        /// <summary>
        /// None is 2, so a default-initialized value is Assembled, not None.
        /// </summary>
        None = 2,
        Empty = 3,
        Broken = 4
    }
}
