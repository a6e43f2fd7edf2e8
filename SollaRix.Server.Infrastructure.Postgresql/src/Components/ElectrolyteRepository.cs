/*
 * The electrolyte table, searched and paged through SearchableRepository; its init migration
 * creates the table under the version given here.
 */
using SollaRix.Server.Domain.TestCells.Components.Electrolytes;
using SollaRix.Server.Domain.TestCells.Components.Electrolytes.Models;

namespace SollaRix.Server.Infrastructure.Postgresql.Components;

public class ElectrolyteRepository : SearchableRepository<Electrolyte>, IElectrolyteRepository
{
    protected override string TableName => "electrolytes";

    protected override string InitVersion => "2023-07-19-Init";
}
