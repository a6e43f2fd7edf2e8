/*
 * The materials table, searched and paged through SearchableRepository; its init migration creates
 * the table under this version.
 */
using SollaRix.Server.Domain.TestCells.Components.Materials;
using SollaRix.Server.Domain.TestCells.Components.Materials.Models;

namespace SollaRix.Server.Infrastructure.Postgresql.Components;

public class MaterialRepository : SearchableRepository<Material>, IMaterialRepository
{
    protected override string TableName => "materials";

    protected override string InitVersion => "2023-07-19-Init";
}
