/*
 * Reads the scripts for a test cell by cell type and variant numbers.
 */
namespace SollaRix.Server.Contract.Infrastructure.Import;

public interface IQsCustomScriptReader
{
	Task<IList<QsScript>> GetScriptForTestCellAsync(int cellType, int variant);
}
