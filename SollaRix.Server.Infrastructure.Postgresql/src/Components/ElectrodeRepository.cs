/*
 * The electrode table, searched and paged through SearchableRepository; its init migration creates
 * the table under the version given here.
 */
using SollaRix.Server.Domain.TestCells.Components.Electrodes;
using SollaRix.Server.Domain.TestCells.Components.Electrodes.Models;

namespace SollaRix.Server.Infrastructure.Postgresql.Components;

public class ElectrodeRepository : SearchableRepository<Electrode>, IElectrodeRepository
{
    protected override string TableName => "electrodes";

    protected override string InitVersion => "2023-07-19-Init";
}
