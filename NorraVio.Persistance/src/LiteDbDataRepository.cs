/*
 * Keeps script runs, their output file headers and the output lines in three LiteDB collections. A
 * header must be added before its lines, because each line is keyed by the header's 31-bit file id
 * in the upper 32 bits and its line number in the lower 32 bits. That packing lets a single range
 * query on UniqueIndex fetch, count or delete a stretch of one file's lines. Large deletions are
 * split into transactions of at most 1000 lines. A checkpoint counter is shared by all instances.
 */
using System.Collections.Immutable;
using System.Diagnostics;
using NorraVio.Board.Messages;
using NorraVio.Core.Message;
using NorraVio.Persistance.Models;
using NorraVio.Scripts.Data;
using NorraVio.Scripts.State;
using NorraVio.Scripts.Work;
using LiteDB;
using Microsoft.Extensions.Logging;

namespace NorraVio.Persistance;

public class LiteDbDataRepository : IDataRepository
{
    /// <summary>
    /// Most lines removed by one call of the batch delete methods.
    /// </summary>
    private const int OneThousand = 1000;

    private readonly ILiteCollection<ScriptExecutionOutputLine> _data;
    private readonly ILiteCollection<ScriptExecutionOutput> _header;
    private readonly ILiteCollection<ScriptExecution> _script;
    private readonly LiteDatabase _db;
    private readonly ILogger<LiteDbDataRepository> _logger;
    /// <summary>
    /// Static, so calls from every repository instance in the process count toward the same
    /// checkpoint interval.
    /// </summary>
    private static long _checkpointCounter;

    public LiteDbDataRepository(LiteDatabase db, ILogger<LiteDbDataRepository> logger)
    {
        _db = db;
        _logger = logger;
        _data = db.GetCollection<ScriptExecutionOutputLine>("data");
        // Unique, so inserting a second line with the same file id and line number fails instead
        // of duplicating it.
        _data.EnsureIndex(x => x.UniqueIndex, unique: true);
        // Serves per-file lookups and the grouping of lines by file id when orphans are searched.
        _data.EnsureIndex(x => x.OutputPositiveHashForIndex, unique: false);
        _header = db.GetCollection<ScriptExecutionOutput>("header");
        _header.EnsureIndex(x => x.ScriptExecutionId, unique: false);
        _header.EnsureIndex(x => x.FileName, unique: false);
        _script = db.GetCollection<ScriptExecution>("script");
        _script.EnsureIndex(x => x.Id, unique: false);
    }

    public void FreeDiskSpace()
    {
        DeleteOrphanData();
        _db.Rebuild();
    }

    public void DeleteOrphanData()
    {
        // Collects the distinct file ids present in the line collection; the key of each group is
        // read from the result column "expr".
        var allIndices = _data.Query().GroupBy("OutputPositiveHashForIndex").Select("@key").ExecuteReader().ToArray()
            .Select(i => i["expr"].AsInt64).ToArray();
        if (allIndices.Any())
        {
            _logger.LogWarning("Found orphan data for {NumberOfFiles} files", allIndices.Length);
        }

        foreach (var hash in allIndices)
        {
            // A file id that no header carries any more marks lines left behind, and all of them
            // are deleted.
            var result = _header.FindOne(i => i.PositiveHashForIndex == hash);
            if (result == null)
            {
                _logger.LogWarning("Deleting orphan data for {Hash}", hash);
                _data.DeleteMany(i => i.OutputPositiveHashForIndex == hash);
            }
        }
    }

    public ScriptExecutionOutput AddHeader(ScriptWorkConfiguration configuration, string fileName,
        IList<HeaderFieldType> fieldListType)
    {
        var fileHash = GetOutputFileId(configuration.ScriptExecutionId, fileName);

        // Linear probing: if another header already holds the id, the next integer is tried, e.g.
        // 41 taken gives 42. Adding the same run and file name twice yields a second header with a
        // different id.
        while (_header.FindOne(i => i.PositiveHashForIndex == fileHash) != null)
        {
            fileHash++;
        }

        var entry = new ScriptExecutionOutput()
        {
            ScriptExecutionId = configuration.ScriptExecutionId,
            FileName = fileName,
            FieldTypes = fieldListType,
            PositiveHashForIndex = fileHash
        };
        _header.Insert(entry);
        return entry;
    }

    /// <summary>
    /// Takes the first four bytes of the hash as an int; masking the sign bit leaves a value from 0
    /// to int.MaxValue, which keeps the packed line ids non-negative.
    /// </summary>
    private static int GetOutputFileId(ScriptExecutionId id, string fileName)
    {
        // A SHA-256 of run and file name, so every process computes the same id; the sign bit is
        // masked off.
        return BitConverter.ToInt32(System.Security.Cryptography.SHA256.HashData(
            System.Text.Encoding.UTF8.GetBytes($"{id}/{fileName}"))) & int.MaxValue;
    }

    public void AddData(ICollection<ScriptExecutionOutputLineDto> lines)
    {
        InsertData(lines);
        // Each call counts once toward the checkpoint interval, however many lines it carries.
        CallCheckpointIfNeeded(false);
    }

    public void CallCheckpointIfNeeded(bool force)
    {
        // Interlocked keeps concurrent callers from losing increments; the 5000th call since the
        // last reset, or a forced call, checkpoints and resets the counter to 0.
        var counter = Interlocked.Increment(ref _checkpointCounter);
        if (force || counter % 5000 == 0)
        {
            _db.Checkpoint();
            Interlocked.Exchange(ref _checkpointCounter, 0);
        }
    }

    private void InsertData(ICollection<ScriptExecutionOutputLineDto> lines)
    {
        // Lines whose Record flag is false are dropped; the rest are inserted in batches of 5000
        // documents.
        _data.InsertBulk(
            lines.Where(i => i.Record)
                .Select(i =>
                {
                    var indexId = ComputeUniqueId(i.Header, i.LineNumber);
                    return new ScriptExecutionOutputLine()
                    {
                        Values = i.Values,
                        LineNumber = i.LineNumber,
                        FileName = i.FileName,
                        ScriptExecutionId = i.ScriptExecutionId,
                        UniqueIndex = indexId,
                        OutputPositiveHashForIndex = i.Header.PositiveHashForIndex,
                    };
                }), 5000);
    }

    private long ComputeUniqueId(ScriptExecutionOutput header, long lineNumber)
    {
        if (lineNumber > uint.MaxValue)
        {
            throw new Exception("Can not calculate new line index, since the line number to too big");
        }
        
        return ((long)header.PositiveHashForIndex << 32) | (uint)lineNumber;
    }

    /// <summary>
    /// Single insert; unlike the bulk overload it does not filter on Record and does not advance
    /// the checkpoint counter.
    /// </summary>
    public void AddData(ScriptExecutionOutput header, Dictionary<string, string> values, long lineNumber)
    {
        var Id = ComputeUniqueId(header, lineNumber);
        var entry = new ScriptExecutionOutputLine()
        {
            ScriptExecutionId = header.ScriptExecutionId,
            FileName = header.FileName,
            LineNumber = lineNumber,
            Values = values,
            UniqueIndex = Id,
            OutputPositiveHashForIndex = header.PositiveHashForIndex
        };
        _data.Insert(entry);
    }

    /// <summary>
    /// Returns null when the run has no header of that name; otherwise all lines are returned in
    /// ascending line order with their count as text.
    /// </summary>
    public Measurement? GetFile(ScriptExecutionId scriptExecutionId, string fileName)
    {
        // The header is found by run and file name; its stored id, also one shifted on a clash in
        // AddHeader, keys the lines.
        var header = _header.Query().Where(i => i.ScriptExecutionId == scriptExecutionId && i.FileName == fileName)
            .FirstOrDefault();
        if (header == null)
        {
            return null;
        }

        var fileId = header.PositiveHashForIndex;

        var results = _data.Query().Where(i => i.OutputPositiveHashForIndex == fileId && i.FileName == fileName)
            .OrderBy(i => i.LineNumber, Query.Ascending).ToList();

        return new Measurement()
        {
            OutputHeader = new OutputHeaderMessage()
            {
                File = fileName,
                FieldListType = header.FieldTypes,
                MsgCount = results.Count.ToString()
            },
            Values = results.Select(i => i.Values).ToList()
        };
    }

    public IEnumerable<Dictionary<string, string>> GetFileValues(ScriptExecutionOutput header, int fromPosition,
        int count)
    {
        var sw = Stopwatch.StartNew();
        var from = ComputeUniqueId(header, fromPosition);
        var to = ComputeUniqueId(header, fromPosition + count - 1);

        var result = _data.Find(Query.Between(nameof(ScriptExecutionOutputLine.UniqueIndex), from, to)).ToList();
        sw.Stop();

        return result.Select(i => i.Values);
    }

    /// <summary>
    /// Removes lines, run and headers of the run, then forces a checkpoint so the deletions reach
    /// the data file.
    /// </summary>
    public void DeleteScriptWithData(ScriptExecutionId scriptExecutionId)
    {
        _data.DeleteMany(i => i.ScriptExecutionId == scriptExecutionId);
        _script.DeleteMany(i => i.Id == scriptExecutionId);
        _header.DeleteMany(i => i.ScriptExecutionId == scriptExecutionId);
        CallCheckpointIfNeeded(true);
    }

    public void DeleteOutputWithData(ScriptExecutionId scriptExecutionId, string fileName)
    {
        // DeleteInternal returns the headers left for the run; at zero the whole run was already
        // removed.
        if (DeleteInternal(scriptExecutionId, fileName) == 0)
        {
            CallCheckpointIfNeeded(true);
        }
    }

    /// <summary>
    /// Deletes at most 1000 lines and returns how many. A return of 0 means nothing matched.
    /// Without a file name, the run's lines go in UniqueIndex order, so file by file and line by
    /// line.
    /// </summary>
    public int DeleteFewOutputData(ScriptExecutionId scriptExecutionId, string fileName)
    {
        long[] ids;
        if (fileName == null)
        {
            ids = _data.Query().Where(i => i.ScriptExecutionId == scriptExecutionId)
                .OrderBy(i => i.UniqueIndex, Query.Ascending)
                .Limit(OneThousand).ToList().Select(i => i.Id).ToArray();
        }
        else
        {
            // Loads the run's headers and takes the first with the name, so with duplicate headers
            // only the first file id is used.
            var output = _header.Find(i => i.ScriptExecutionId == scriptExecutionId).ToList()
                .FirstOrDefault(i => i.FileName == fileName);
            if (output != null)
            {
                ids = _data.Find(
                        Query.EQ(nameof(ScriptExecutionOutputLine.OutputPositiveHashForIndex), output.PositiveHashForIndex),
                        0, OneThousand)
                    .Select(i => i.Id)
                    .ToArray();
            }
            else
            {
                // When no header exists, lines are matched by run and file name instead of by file
                // id.
                ids = _data.Query().Where(i => i.ScriptExecutionId == scriptExecutionId && i.FileName == fileName)
                    .Limit(OneThousand).ToList().Select(i => i.Id).ToArray();
            }
        }

        var sw = Stopwatch.StartNew();
        DeleteLinesFastInTransactionById(ids);
        sw.Stop();
        return ids.Length;
    }

    public int DeleteFewOutputDataUntil(ScriptExecutionId scriptExecutionId, string fileName, long untilLineNumber)
    {
        var totalStopwatch = Stopwatch.StartNew();
        var output = _header.Find(i => i.ScriptExecutionId == scriptExecutionId).ToList()
            .FirstOrDefault(i => i.FileName == fileName);
        long[] ids;
        if (output != null)
        {
            var from = ComputeUniqueId(output, 0);
            var to = ComputeUniqueId(output, untilLineNumber);
            ids = _data.Find(Query.Between(nameof(ScriptExecutionOutputLine.UniqueIndex), from, to), 0, OneThousand)
                .Select(i => i.Id)
                .ToArray();
        }
        else
        {
            ids = _data.Query()
                .Where(i => i.ScriptExecutionId == scriptExecutionId && i.FileName == fileName &&
                            i.LineNumber <= untilLineNumber)
                .Limit(OneThousand).ToList().Select(i => i.Id).ToArray();
        }

        var sw = Stopwatch.StartNew();
        DeleteLinesFastInTransactionById(ids);
        sw.Stop();

        totalStopwatch.Stop();

        return ids.Length;
    }

    private void DeleteLinesFastInTransactionById(long[] idsToDelete)
    {
        // BeginTrans reports whether a new transaction was opened here; the commit below runs only
        // in that case, so the deletes land in a single commit.
        var weStartedTransaction = _db.BeginTrans();
        try
        {
            foreach (var objectId in idsToDelete)
            {
                _data.Delete(objectId);
            }
        }
        catch (Exception)
        {
            _db.Rollback();
            throw;
        }
        finally
        {
            if (weStartedTransaction)
            {
                _db.Commit();
            }
        }
    }

    /// <summary>
    /// Deletes the named headers, any other header sharing their file id, and those file ids'
    /// lines. If the run then has no header left, the run itself is deleted. Returns the headers
    /// remaining.
    /// </summary>
    private int DeleteInternal(ScriptExecutionId scriptExecutionId, string fileName)
    {
        var results = _header.Find(i => i.ScriptExecutionId == scriptExecutionId && i.FileName == fileName).ToArray();
        _header.DeleteMany(i => i.ScriptExecutionId == scriptExecutionId && i.FileName == fileName);
        foreach (var output in results)
        {
            _header.DeleteMany(i => i.PositiveHashForIndex == output.PositiveHashForIndex);

            // Probes for a single line first, so DeleteMany runs only when the file has lines.
            if (_data.Find(Query.EQ(nameof(ScriptExecutionOutputLine.OutputPositiveHashForIndex),
                    output.PositiveHashForIndex), 0, 1).Any())
            {
                _data.DeleteMany(i => i.OutputPositiveHashForIndex == output.PositiveHashForIndex);
            }
        }

        var count = _header.Count(i => i.ScriptExecutionId == scriptExecutionId);
        if (count == 0)
        {
            DeleteScriptWithData(scriptExecutionId);
        }

        return count;
    }

    public ScriptExecutionOutput[] GetAllHeader()
    {
        return _header.FindAll().ToArray();
    }

    public long GetLastLineNumber(ScriptExecutionOutput header)
    {
        long fromLineNumber = 0;
        long toLineNumber = int.MaxValue;
        while (toLineNumber - fromLineNumber > 1024)
        {
            var nextLine = fromLineNumber + (toLineNumber - fromLineNumber) / 2;
            if (HasLineBetween(header, nextLine, toLineNumber))
            {
                fromLineNumber = nextLine;
            }
            else
            {
                toLineNumber = nextLine;
            }
        }

        var result = GetLastLineBetween(header, fromLineNumber, toLineNumber);
        return result?.LineNumber ?? 0;
    }

    /// <summary>
    /// Both bounds are inclusive, and at most one record is read, so each search step costs one
    /// indexed lookup.
    /// </summary>
    private bool HasLineBetween(ScriptExecutionOutput header, long fromLineNumber, long toLineNumber)
    {
        var from = ComputeUniqueId(header, fromLineNumber);
        var to = ComputeUniqueId(header, toLineNumber);

        var result = _data.Find(Query.Between(nameof(ScriptExecutionOutputLine.UniqueIndex), from, to), 0, 1)
            .FirstOrDefault();

        return result != null;
    }

    private ScriptExecutionOutputLine? GetLastLineBetween(ScriptExecutionOutput header, long fromLineNumber,
        long toLineNumber)
    {
        var from = ComputeUniqueId(header, fromLineNumber);
        var to = ComputeUniqueId(header, toLineNumber);

        // The line with the highest line number in the window is the last.
        return _data.Find(Query.Between(nameof(ScriptExecutionOutputLine.UniqueIndex), from, to))
            .MaxBy(i => i.LineNumber);
    }

    public ScriptExecution[] GetAllScripts()
    {
        return _script.FindAll().ToArray();
    }

    /// <summary>
    /// The run is stored without an end time until FinishScript or CancelRunningScripts sets one.
    /// </summary>
    public void CreateScript(ScriptExecutionId scriptExecutionId, ScriptExecutionParameter parameter,
        DateTimeOffset startedOn)
    {
        _script.Insert(new ScriptExecution()
        {
            Id = scriptExecutionId,
            Parameter = parameter,
            StartedOn = startedOn,
        });
    }

    public void StartScript(ScriptExecutionId scriptExecutionId, DateTimeOffset startedOn)
    {
        var entry = _script.FindOne(i => i.Id == scriptExecutionId);
        // The entry is replaced by a copy carrying the new start time, and that copy is written
        // back.
        entry = entry with { StartedOn = startedOn };
        _script.Update(entry);
    }

    public void FinishScript(ScriptExecutionId scriptExecutionId, DateTimeOffset endedOn,
        ScriptExecutionEndType scriptExecutionEndType)
    {
        // Throws when the run does not exist rather than creating it.
        var unfinishedScript = _script.FindOne(i => i.Id == scriptExecutionId);
        if (unfinishedScript == null)
        {
            throw new Exception($"Did not find script execution with if {scriptExecutionId} to set finished state");
        }

        unfinishedScript.EndedOn = endedOn;
        unfinishedScript.ScriptExecutionEndType = scriptExecutionEndType;
        _script.Update(unfinishedScript);
    }

    public void CancelRunningScripts(DateTimeOffset now)
    {
        // Every run without an end time is marked aborted; intended for runs left open when work
        // stopped.
        var toUpdate = _script.Query().Where(i => i.EndedOn == null).ToArray();
        if (toUpdate == null)
        {
            return;
        }

        // Each run is updated individually with the same end time and the Aborted end type.
        foreach (var script in toUpdate)
        {
            script.EndedOn = now;
            script.ScriptExecutionEndType = ScriptExecutionEndType.Aborted;
            _script.Update(script);
        }
    }
}
