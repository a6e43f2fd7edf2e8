/*
 * Checks daemon rules one at a time against real components with all I/O kept local: certificate
 * generation through the command line, token-bucket rate limiting, data storage in an in-memory
 * LiteDB repository, and time stamping during export. Each test builds its own fresh objects, so
 * no state carries over between tests. The repository tests write headers and lines, then read
 * them back through the same repository. This shows how deletion, cleaning and line numbering
 * behave on what was stored.
 */
using LiteDB;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using System.CommandLine;
using System.Globalization;
using NorraVio.Core.Extensions;
using NorraVio.Scripts;
using NorraVio.Scripts.Data;
using NorraVio.Scripts.Messages;
using NorraVio.Scripts.State;
using NorraVio.Board.Messages;
using NorraVio.Core.Message;
using NorraVio.Persistance;
using NorraVio.Persistance.Models;
using NorraVio.Scripts.Work;

namespace NorraVio.Tests.Daemon;

public class DaemonRulesTests
{
    [Fact]
    public void Certificate_generate_writes_ca_and_server_certificate_and_refuses_a_lone_ca_override()
    {
        // A fresh temporary directory holds every certificate and key path, so nothing already on
        // disk can affect the outcome.
        var dir = Directory.CreateTempSubdirectory().FullName;
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Certificate:Cert:CertFile"] = Path.Combine(dir, "server.crt"),
            ["Certificate:Cert:KeyFile"] = Path.Combine(dir, "server.key"),
            ["Certificate:Generation:CommonNamePrefix"] = "Test",
            ["Certificate:Generation:Ca:CommonName"] = "Test CA",
            ["Certificate:Generation:Ca:Cert:CertFile"] = Path.Combine(dir, "ca.crt"),
            ["Certificate:Generation:Ca:Cert:KeyFile"] = Path.Combine(dir, "ca.key"),
        }).Build();
        // Each Invoke builds a new command tree with Create, so the two runs below share only the
        // configuration and the files on disk.
        var cli = new Cli(configuration, NullLogger<Cli>.Instance);

        // Exit code 0 means success, and a single generate run must produce both the server
        // certificate and the CA key.
        Assert.Equal(0, cli.Create().Invoke(["certificate", "generate"]));
        // The server certificate bytes are captured now, so the last assertion can show that the
        // refused command left them unchanged.
        var written = File.ReadAllBytes(Path.Combine(dir, "server.crt"));
        Assert.True(File.Exists(Path.Combine(dir, "ca.key")));

        // Asking to override the CA without also regenerating the server certificate has to fail
        // with a non-zero exit code.
        Assert.NotEqual(0, cli.Create().Invoke(["certificate", "generate", "--override-ca"]));
        Assert.Equal(written, File.ReadAllBytes(Path.Combine(dir, "server.crt")));
    }

    [Fact]
    public void Rate_limiter_starts_full_refuses_when_empty_and_refills_with_time()
    {
        // The bucket holds three tokens and refills them over one second.
        var limiter = new SmoothRateLimiter(3, TimeSpan.FromSeconds(1));

        Assert.True(limiter.TryConsume() && limiter.TryConsume() && limiter.TryConsume());
        Assert.False(limiter.TryConsume());
        // At three tokens per second, half a second refills about one and a half tokens if refill
        // is spread evenly, which is enough for exactly one more consume.
        Thread.Sleep(500);
        Assert.True(limiter.TryConsume());
    }

    [Fact]
    public void Data_of_a_deleted_run_is_gone_and_cleaning_drops_lines_without_a_header()
    {
        // A LiteDatabase over a MemoryStream keeps the whole store in memory, so it is gone once
        // the test ends.
        using var db = new LiteDatabase(new MemoryStream());
        var repository = new LiteDbDataRepository(db, NullLogger<LiteDbDataRepository>.Instance);
        var kept = new ScriptExecutionId(Guid.NewGuid(), 1);
        var deleted = new ScriptExecutionId(Guid.NewGuid(), 1);
        var fields = new List<HeaderFieldType> { new() { Name = "t", Unit = "s", FieldType = "double" } };
        // The two configurations differ only in their run id.
        ScriptWorkConfiguration Configuration(ScriptExecutionId id) =>
            new("", id, Guid.Empty, "", Guid.Empty, "", Guid.Empty, "", null, null, null);
        var keptHeader = repository.AddHeader(Configuration(kept), "data.txt", fields);
        var deletedHeader = repository.AddHeader(Configuration(deleted), "data.txt", fields);
        // This header is never passed to AddHeader, so its lines are stored without any matching
        // header record.
        var orphan = new ScriptExecutionOutput { ScriptExecutionId = kept, FileName = "orphan.txt", FieldTypes = fields, PositiveHashForIndex = 7 };
        for (var line = 0; line < 3; line++)
        {
            repository.AddData(keptHeader, new Dictionary<string, string> { ["t"] = $"{line}" }, line);
            repository.AddData(deletedHeader, new Dictionary<string, string> { ["t"] = $"{line}" }, line);
            repository.AddData(orphan, new Dictionary<string, string> { ["t"] = $"{line}" }, line);
        }

        // Deleting a run and then freeing disk space must remove its data and the headerless
        // lines, while the kept run stays whole.
        repository.DeleteScriptWithData(deleted);
        repository.FreeDiskSpace();

        Assert.Null(repository.GetFile(deleted, "data.txt"));
        Assert.Equal(["0", "1", "2"], repository.GetFile(kept, "data.txt")!.Values.Select(v => v["t"]));
        Assert.Empty(repository.GetFileValues(orphan, 0, 3));
    }

    [Fact]
    public void A_file_stored_under_an_id_of_an_earlier_process_is_downloaded_again()
    {
        using var db = new LiteDatabase(new MemoryStream());
        var repository = new LiteDbDataRepository(db, NullLogger<LiteDbDataRepository>.Instance);
        var id = new ScriptExecutionId(Guid.NewGuid(), 1);
        var header = new ScriptExecutionOutput
        {
            ScriptExecutionId = id, FileName = "Generated.txt", PositiveHashForIndex = 12345,
            FieldTypes = [new() { Name = "t", Unit = "s", FieldType = "double" }]
        };
        // The header goes straight into the "header" collection instead of through AddHeader, as
        // if an earlier process had stored it; GetFile must still find its lines.
        db.GetCollection<ScriptExecutionOutput>("header").Insert(header);
        repository.AddData(header, new Dictionary<string, string> { ["t"] = "0" }, 0);

        Assert.Equal("0", Assert.Single(repository.GetFile(id, "Generated.txt")!.Values)["t"]);
    }

    [Fact]
    public void The_last_line_number_of_a_stored_file_is_its_highest_line()
    {
        using var db = new LiteDatabase(new MemoryStream());
        var repository = new LiteDbDataRepository(db, NullLogger<LiteDbDataRepository>.Instance);
        var id = new ScriptExecutionId(Guid.NewGuid(), 1);
        var header = repository.AddHeader(new("", id, Guid.Empty, "", Guid.Empty, "", Guid.Empty, "", null, null, null),
            "Generated.txt", [new() { Name = "t", Unit = "s", FieldType = "double" }]);
        // The 1500 lines go in as one batch, with line numbers 0 to 1499.
        repository.AddData(Enumerable.Range(0, 1500).Select(line => new ScriptExecutionOutputLineDto
        {
            ScriptExecutionId = id, FileName = "Generated.txt", LineNumber = line, Record = true, Header = header,
            Values = new Dictionary<string, string> { ["t"] = $"{line}" }
        }).ToList());

        // The result is the highest stored line number, 1499, and not the line count, 1500.
        Assert.Equal(1499, repository.GetLastLineNumber(header));
    }

    [Fact]
    public void Export_time_follows_t_from_its_first_row_and_starts_anew_when_t_goes_back()
    {
        var id = new ScriptExecutionId(Guid.NewGuid(), 1);
        var header = new ScriptExecutionOutput
        {
            ScriptExecutionId = id, FileName = "data.txt",
            FieldTypes = [new() { Name = "t", Unit = "s", FieldType = "double" }, new() { Name = "u", Unit = "V", FieldType = "double" }]
        };
        var export = new ExportState("data.txt", header);
        var state = new ScriptExecutionState { Id = id };
        var processor = new ExportProcessor();
        // Parses the exported t_unix column with the invariant culture, so the decimal point does
        // not depend on the machine's locale.
        decimal Unix(ScriptFileData row) => decimal.Parse(processor.ToTargetData(export, row, state)["t_unix"], CultureInfo.InvariantCulture);
        var first = new ScriptFileData(id, "data.txt", ["0", "1.5"], true);
        var later = new ScriptFileData(id, "data.txt", ["10", "1.6"], true);
        // Its t of 5 is lower than the previous t of 10, so t has gone back and a new time base
        // starts.
        var reset = new ScriptFileData(id, "data.txt", ["5", "1.7"], true);

        // The first row is the time base, so its export time is its own creation time.
        Assert.Equal(first.CreatedOn.ToUnixTimeSecondsWithMilliseconds(), Unix(first));
        // With t = 10 and a base at t = 0, the export time is the first row's creation time plus
        // 10 seconds.
        Assert.Equal(first.CreatedOn.AddSeconds(10).ToUnixTimeSecondsWithMilliseconds(), Unix(later));
        // After a reset the time base becomes the row where t went back, so its own creation time
        // is used.
        Assert.Equal(reset.CreatedOn.ToUnixTimeSecondsWithMilliseconds(), Unix(reset));
        // Columns other than t pass through with their values unchanged.
        Assert.Equal("1.7", processor.ToTargetData(export, reset, state)["u"]);
    }
}
