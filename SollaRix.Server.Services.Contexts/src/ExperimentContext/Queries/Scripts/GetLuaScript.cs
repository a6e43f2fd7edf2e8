/*
 * Exports a stored composer script as a downloadable Lua file. It finds the composer script by id,
 * decompresses the text and checks it against the stored hash. It then returns the text as ASCII
 * bytes with a file name.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ComposerScripts;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Scripts;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.Scripts;

public class GetLuaScript : IHandleSingleQuery<ExportLuaScriptQuery, LuaScriptResponse>
{
    private readonly IReadModelReader<ComposerScript> _composerScriptReader;

    public GetLuaScript(IReadModelReader<ComposerScript> composerScriptReader)
    {
        _composerScriptReader = composerScriptReader;
    }

    public Task<LuaScriptResponse> HandleAsync(ExportLuaScriptQuery query, CancellationToken token)
    {
        // SingleOrDefault gives null when no composer script has this id and throws if more than
        // one matches.
        var item = _composerScriptReader.Get().SingleOrDefault(item => item.ResponseId == query.ComposerId);
        if (item is null)
        {
            // An unknown id yields a completed task whose result is null, not an exception.
            return Task.FromResult<LuaScriptResponse>(null);
        }

        var unCompressScript = item.Script.UnCompressScript();
        // The decompressed text must hash to the value stored with the item. On a mismatch nothing
        // is returned and the caller gets an ArgumentException.
        if (unCompressScript.CalculateScriptHash() != item.Hash)
        {
            throw new ArgumentException("Hash values in ComposerScript unequal in GetLuaScript");
        }

        return Task.FromResult<LuaScriptResponse>(new LuaScriptResponse
                                              {
                                                  ResponseId = item.ResponseId,
                                                  Data = Encoding.ASCII.GetBytes(unCompressScript),
                                                  Name = string.IsNullOrEmpty(query.FileName) ? "LuaScript.lua" : query.FileName
                                              });
    }
}
