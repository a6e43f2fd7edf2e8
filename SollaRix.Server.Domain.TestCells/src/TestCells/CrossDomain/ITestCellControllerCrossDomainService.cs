/*
 * Contract toward the controller side: resolves a channel reference from a single cell tag, and
 * unassigns several cells by tag within a command context.
 */
using SollaRix.Server.Domain.Common.Contract.TestCells;
using SollaRix.Server.Commands;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.TestCells.TestCells.CrossDomain;

public interface ITestCellControllerCrossDomainService
{
    Task<ChannelReferenceDto> GetChannelReferenceAsync(string cellTag);
    Task UnassignAsync(IEnumerable<string> testCellTags, ICommandContext context);
}
