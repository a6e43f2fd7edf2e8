/*
 * Tests contract rules on fixed inputs: when an aggregate snapshot is due, paging of read models,
 * projection names and queries, equality of state records and read model responses, parsing of
 * controller versions, script compression, hashing, configuration section editing and Lua comment
 * removal, plus how measurement values format and pass through JSON. Row and ListReader form an
 * in-memory read model reader, so the paging extensions run over a plain list.
 */
using Newtonsoft.Json;
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Connections.State;
using SollaRix.Server.Contract.Entities;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Contract.Infrastructure.Streams;
using SollaRix.Server.Contract.Infrastructure.Streams.Events.Values;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using DeviceVersion = SollaRix.Server.Contract.Connections.Query.DeviceInterface.Version;
using HashCode = SollaRix.Server.Contract.Infrastructure.Tools.HashCode;

namespace SollaRix.Server.Tests.Contract;

public class ContractRulesTests
{
    /// <summary>
    /// Due at 20 and 40 with an interval of 20, but not at 19 or 41. Zero events created, or an
    /// interval of zero, is never due.
    /// </summary>
    [Theory]
    [InlineData(19, 20, false)]
    [InlineData(20, 20, true)]
    [InlineData(40, 20, true)]
    [InlineData(41, 20, false)]
    [InlineData(0, 20, false)]
    [InlineData(20, 0, false)]
    public void A_snapshot_is_due_at_every_multiple_of_the_events_before_snapshot(long created, int every, bool due)
    {
        var settings = new AggregateSnapshotSettings(Guid.NewGuid())
        {
            NumberOfEventsCreated = created,
            NumberOfEventsBeforeSnapshot = every
        };

        Assert.Equal(due, settings.TakeSnapshot);
    }

    /// <summary>
    /// A read model response with one number. Each gets a new id and version 0 unless they are set
    /// afterwards.
    /// </summary>
    private class Row : ResponseBase
    {
        public Row(int number) : base(Guid.NewGuid(), 0) => Number = number;

        public int Number { get; }
    }

    /// <summary>
    /// Serves the given rows as a queryable. HasFlags returns its items unfiltered.
    /// </summary>
    private class ListReader : IReadModelReader<Row>
    {
        private readonly List<Row> _rows;

        public ListReader(IEnumerable<Row> rows) => _rows = rows.ToList();

        public string CollectionName { get; set; } = "rows";

        public IQueryable<Row> Get() => _rows.AsQueryable();

        public IQueryable<TItem> HasFlags<TItem, TProperty, TEnum>(IQueryable<TItem> items,
            System.Linq.Expressions.Expression<Func<TItem, TProperty>> itemPropertyExpression, params TEnum[] enumValues)
            where TEnum : Enum => items;
    }

    [Fact]
    public async Task Paging_counts_pages_and_returns_the_requested_slice_in_order()
    {
        // Rows run from 250 down to 1, so ascending order by Number must come from the paging
        // code.
        var reader = new ListReader(Enumerable.Range(1, 250).Reverse().Select(item => new Row(item)));
        var query = new GetFilteredQuery { PageSize = 100, PageNumber = 3 };

        var page = await reader.GetResponseAsync(query, item => item.Number, CancellationToken.None);

        // 250 rows at 100 a page give ceil(2.5) = 3 pages. Page 3 holds the last 50, 201 to 250,
        // in ascending order.
        Assert.Equal(3, page.TotalPages);
        Assert.Equal(250, page.TotalResults);
        Assert.Equal(Enumerable.Range(201, 50), page.Responses.Select(item => item.Number));
    }

    [Fact]
    public async Task Paging_fills_in_a_page_size_of_100_and_the_first_page_when_they_are_zero()
    {
        var reader = new ListReader(Enumerable.Range(1, 5).Select(item => new Row(item)));
        // Zero page size and zero page number are replaced by 100 and page 1.
        var query = new GetFilteredQuery { PageSize = 0, PageNumber = 0 };

        var page = await reader.GetResponseAsync(query, item => item.Number, item => item.Number > 2, CancellationToken.None);

        Assert.Equal(100, page.PageSize);
        Assert.Equal(1, page.PageNumber);
        Assert.Equal(1, page.TotalPages);
        // The filter Number > 2 leaves 3, 4 and 5, which fit on one page.
        Assert.Equal(new[] { 3, 4, 5 }, page.Responses.Select(item => item.Number));
    }

    [Fact]
    public void A_read_model_with_several_aggregates_reads_a_linked_projection()
    {
        // One aggregate type reads its lowercased category stream directly. Several types need a
        // generated projection that links each category's events into one stream named after the
        // read model.
        var single = new ProjectionSettings(typeof(CounterAggregate), typeof(Row));
        var several = new ProjectionSettings(new[] { typeof(CounterAggregate), typeof(string) }, typeof(Row));

        Assert.False(single.GenerateProjection);
        Assert.Equal("$ce-counteraggregate", single.ProjectionName);
        Assert.True(several.GenerateProjection);
        Assert.Equal("projection-Row", several.ProjectionName);
        Assert.Equal("fromStreams([\"$ce-counteraggregate\",\"$ce-string\"]).when({$any: function(s, e) {linkTo(\"projection-Row\", e)} });",
            several.GetQuery());
    }

    [Fact]
    public void Device_states_are_equal_when_flag_and_disconnected_devices_are()
    {
        // Two records with separate but equal lists; equality and hash must follow the list
        // contents.
        var a = new SystemDevicesState
        {
            AllDevicesConnected = false,
            DisconnectedDevices = new List<SystemDeviceDisconnected> { new() { DeviceName = "T1" } }
        };
        var b = new SystemDevicesState
        {
            AllDevicesConnected = false,
            DisconnectedDevices = new List<SystemDeviceDisconnected> { new() { DeviceName = "T1" } }
        };
        // c differs from b only in the disconnected device's name.
        var c = b with { DisconnectedDevices = new List<SystemDeviceDisconnected> { new() { DeviceName = "T2" } } };

        Assert.Equal(a, b);
        Assert.Equal(a.GetHashCode(), b.GetHashCode());
        Assert.NotEqual(a, c);
    }

    [Fact]
    public void Controller_versions_compare_part_by_part()
    {
        var older = DeviceVersion.TryParse("1.9")!;
        var newer = DeviceVersion.TryParse("1.10.0.1")!;

        Assert.True(older < newer);
        Assert.True(newer >= older);
        Assert.Equal("1.9.0.0", older.ToString());
        Assert.Equal(new System.Version(1, 10, 0, 1), newer.ToSystemVersion());
        // An unparseable string yields null, not an exception.
        Assert.Null(DeviceVersion.TryParse("not a version"));
    }

    [Fact]
    public void Read_model_responses_are_equal_by_response_id_only()
    {
        // Number and VersionNumber differ; only ResponseId decides equality, and the hash is
        // HashCode.Start.Hash of the id cast to int.
        var id = Guid.NewGuid();
        var first = new Row(1) { ResponseId = id, VersionNumber = 1 };
        var second = new Row(2) { ResponseId = id, VersionNumber = 9 };

        Assert.Equal(first, second);
        Assert.Equal(first.GetHashCode(), second.GetHashCode());
        Assert.Equal((int)HashCode.Start.Hash(id), first.GetHashCode());
    }

    [Fact]
    public void Scripts_survive_compression_and_keep_their_hash()
    {
        const string script = "local a = 1\n-- configuration section --\nx=1\n-- end of configuration section --\nreturn a";

        // Each compressed element must stay within 0 to 255. The hash of the decompressed script
        // must match the original's and be 64 characters long.
        var compressed = script.CompressScript();

        Assert.Equal(script, compressed.UnCompressScript());
        Assert.All(compressed, item => Assert.InRange(item, (ushort)0, (ushort)255));
        Assert.Equal(script.CalculateScriptHash(), compressed.UnCompressScript().CalculateScriptHash());
        Assert.Equal(64, script.CalculateScriptHash().Length);
    }

    [Fact]
    public void The_configuration_section_of_a_script_can_be_read_and_replaced()
    {
        const string script = "a\n-- configuration section --\nold\n-- end of configuration section --\nb";

        // Text between the section markers is swapped; the markers and the text around them stay.
        var replaced = script.ReplaceStepConfigurationSection("new=2");

        // The section read back keeps the line breaks next to its markers: "\nnew=2\n".
        Assert.Equal("\nnew=2\n", replaced.GetConfigurationSection());
        Assert.StartsWith("a\n-- configuration section --", replaced);
        Assert.EndsWith("-- end of configuration section --\nb", replaced);
    }

    [Fact]
    public void Lua_comments_are_removed_but_strings_are_kept()
    {
        // A line comment goes up to its newline and the newline stays. "--" inside a quoted string
        // stays. A --[[ ]] block comment goes, so z follows the newline directly.
        const string script = "x = 1 -- set x\ny = \"--not a comment\"\n--[[ block\ncomment ]]z = 3";

        var stripped = script.RemoveLuaComments();

        Assert.Equal("x = 1 \ny = \"--not a comment\"\nz = 3", stripped);
    }

    [Fact]
    public void A_long_string_after_a_quoted_string_keeps_its_quotes_and_dashes()
    {
        // The apostrophe inside the long bracket string must not start a quoted string, and the
        // space before the removed comment stays.
        const string script = "a = 'x'\nb = [[it's -- kept]] -- gone\nc = 1";

        var stripped = script.RemoveLuaComments();

        Assert.Equal("a = 'x'\nb = [[it's -- kept]] \nc = 1", stripped);
    }

    /// <summary>
    /// Right-padded with spaces to six characters: 42 becomes "42    ". Longer numbers, with or
    /// without a sign, keep every digit.
    /// </summary>
    [Theory]
    [InlineData(42, "42    ")]
    [InlineData(1234567, "1234567")]
    [InlineData(-1234567, "-1234567")]
    public void An_integer_measurement_value_is_padded_to_six_characters_and_never_cut(int value, string text)
    {
        Assert.Equal(text, new IntegerMeasurementValue(value).ToString());
    }

    [Fact]
    public void Measurement_values_with_null_text_or_null_entries_survive_a_json_round_trip()
    {
        // A value with null text and a null entry sit between ordinary values; both come back as
        // null and in place after the round trip.
        var list = new MeasurementValueList { Values = { new StringMeasurementValue(null!), null!, new IntegerMeasurementValue(3) } };

        var json = JsonConvert.SerializeObject(list);
        var back = JsonConvert.DeserializeObject<MeasurementValueList>(json)!;

        Assert.Null(Assert.IsType<StringMeasurementValue>(back.Values[0]).Value);
        Assert.Null(back.Values[1]);
        Assert.Equal(3, Assert.IsType<IntegerMeasurementValue>(back.Values[2]).Value);
    }
}
