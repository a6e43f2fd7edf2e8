/*
 * Repository for ComposerBaseScript entities that adds loading the base script text inside a
 * shared transaction.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Scripts.ComposerContents;

public interface IComposerBaseScriptRepository : IDefaultRepository<ComposerBaseScript>
{
    Task<string> LoadAsync(SharedTransaction transaction);
}
