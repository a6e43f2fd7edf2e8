/*
 * Reader that returns an empty script list for every cell type and variant.
 */
using SollaRix.Server.Contract.Infrastructure.Import;

namespace SollaRix.Server.Tools;

public class QsCustomScriptDummyReader : IQsCustomScriptReader
{
    public Task<IList<QsScript?>> GetScriptForTestCellAsync(int cellType, int variant)
    {
        return Task.FromResult<IList<QsScript?>>(new List<QsScript?>());
    }
}
