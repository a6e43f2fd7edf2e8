/*
 * The sealing ring table, searched and paged through SearchableRepository; its init migration
 * creates the table under the version given here.
 */
using SollaRix.Server.Domain.TestCells.Components.SealingRings;
using SollaRix.Server.Domain.TestCells.Components.SealingRings.Models;

namespace SollaRix.Server.Infrastructure.Postgresql.Components;

public class SealingRingRepository : SearchableRepository<SealingRing>, ISealingRingRepository
{
    protected override string TableName => "sealing_rings";

    protected override string InitVersion => "2023-07-19-Init";
}
