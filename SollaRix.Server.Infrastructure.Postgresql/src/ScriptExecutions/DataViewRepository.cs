/*
 * Stores data views as JSON documents in the data_views table, finds the views that refer to given
 * script executions, and carries the schema migrations for that table. Every query is raw SQL run
 * through RepositoryHelpers inside the caller's SharedTransaction. Lookups either use the
 * calculated_script_execution_ids array column, which a migration's trigger derives from the JSON
 * slots, or match the value document directly with JSONB containment. The migration list creates
 * the table, copies rows in from script_executions and then reshapes the stored JSON. Later
 * migrations assume the JSON shapes written by earlier ones, so their order matters.
 */
using Dapper;
using SollaRix.Server.Domain.Measurements.DataViews;
using SollaRix.Server.Domain.Measurements.DataViews.Models;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Database;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SollaRix.Server.Infrastructure.Postgresql.ScriptExecutions
{
    /// <summary>
    /// Acts as the domain repository for data views and also supplies its own migrations, so the
    /// query code and the table shape it relies on live in one class.
    /// </summary>
    public class DataViewRepository : BaseRepository<DataView>, IMigrationProvider, IDataViewRepository
    {
        /// <summary>
        /// Only the interpolated queries and the table-creation step read this name;
        /// LoadForScriptExecutionAsync and the migration scripts hard-code data_views, so a rename
        /// has to touch those strings too.
        /// </summary>
        protected override string TableName => "data_views";

        public async Task<DataView[]> LoadForScriptExecutionsAsync(Guid[] scriptExecutionIds, SharedTransaction transaction)
        {
			// The && operator is array overlap: a row matches when any id in its calculated array
			// is among the given ids, e.g. row {A,B} with input {B,C} matches. An empty input
			// array overlaps nothing and returns no rows. DISTINCT ON (id) keeps one row per view
			// id.
			return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<DataView>($@"SELECT DISTINCT ON (id) id, version, da.value
		    FROM {TableName} as da
		    WHERE calculated_script_execution_ids && @ids::uuid[]
		", new { ids = scriptExecutionIds }, transaction).ConfigureAwait(false);
		}

        public async Task<Guid?> GetSingleCellDataViewIdByScriptExecutionAsync(Guid scriptExecutionId, SharedTransaction transaction)
        {
            // The JSON key is built from the property name with its first letter lower-cased,
            // giving 'type' to match the camelCase stored documents, and the compared value is the
            // enum member name "SingleCell", which the rename migration writes. The @> test needs
            // the given id to be one of the row's calculated ids. LIMIT 1 with no ORDER BY returns
            // an arbitrary row when several views qualify.
            return await RepositoryHelpers.QuerySingleValueAsync<Guid?>(
            $@"SELECT id
FROM {TableName}
WHERE value->>'{nameof(DataView.Type).ToLowerFirstLetter()}' = @type
  AND calculated_script_execution_ids @> ARRAY[@scriptExecutionId]::uuid[]
LIMIT 1",
            new { scriptExecutionId = scriptExecutionId, type = nameof(DataViewType.SingleCell) },
            transaction).ConfigureAwait(false);
        }

        public async Task<DataView[]> LoadForScriptExecutionAsync(Guid scriptExecutionId, SharedTransaction transaction)
        {
			// Unlike the two methods above, this one ignores the calculated column and matches the
			// JSON itself. Containment succeeds when any element of slots has a scriptExecution
			// whose scriptExecutionId equals the id; other keys are ignored, e.g. a slot {slotId,
			// scriptExecution:{scriptExecutionId:"x", channel:{...}}} matches id x. The id is cast
			// to text because it is stored as a JSON string, so the stored form must equal
			// PostgreSQL's uuid-to-text output exactly.
			return await RepositoryHelpers.LoadEntitiesWithCustomQueryAsync<DataView>(@"SELECT DISTINCT ON (id) id, version, value
FROM data_views da
WHERE value @> jsonb_build_object('slots', jsonb_build_array(jsonb_build_object('scriptExecution', jsonb_build_object('scriptExecutionId', @id::text))))", new { id = scriptExecutionId }, transaction).ConfigureAwait(false);
		}

        #region Migrations
		/// <summary>
		/// Each access builds a new list. Every entry pairs a version label with an action that
		/// receives an open connection and runs SQL on it.
		/// </summary>
		public IList<Migration> Migrations => new List<Migration>
        {
            new Migration
            {
                Version = "2024-06-20-Init-Data-Analysis",
                Action = async connection =>
                {
                    // Later scripts insert and update the id, version and value columns, so this
                    // table is expected to have at least those.
                    await RepositoryHelpers.CreateTableIfNotExistsAsync(connection, TableName).ConfigureAwait(false);
                },
            },
            new Migration
            {
                Version = "2024-06-21-Migrate-Data-Analysis",
                Action = async connection =>
                {
                    // Builds one SingleCell-style view for each script execution and reuses the
                    // execution id as view id, slotId and scriptExecutionId. The slot name is
                    // cellTag || ' #' || cellBuildNumber, so a null in either part makes the whole
                    // name null. A non-array charts value becomes []. Step 3 maps old series line
                    // types, e.g. 'CrossAndLine' gives lineType 'Auto', markerType 'Cross',
                    // autoMarker false; 'Point' gives lineType 'None', markerType 'Point'. It also
                    // renames color to lineColor and drops the source*Id fields. COALESCE keeps a
                    // chart unchanged when it has no series to aggregate, because jsonb_set
                    // returns null for a null new value. The last step removes charts from
                    // script_executions, so chart data then lives only in data_views.
                    string sqlMigration = @"-- Step 1: Creating a temporary table to hold transformed data
DROP TABLE IF EXISTS tmp_data_views;

CREATE TEMP TABLE tmp_data_views AS
SELECT
    id as analysis_id,
    value -> 'script' ->> 'scriptId' as script_id,
    value -> 'script' ->> 'scriptName' as script_name,
    value -> 'script' ->> 'scriptType' as script_type,
    value -> 'channel' as channel_data,
    value -> 'testCell' as test_cell_data,
    value -> 'experiment' as experiment_data,
    value -> 'charts' as charts
FROM public.script_executions;

-- Step 2: Insert transformed data into the data_views table
INSERT INTO public.data_views (id, version, value)
SELECT
    analysis_id,
	0,
    jsonb_build_object(
        'name', 'Default',
        'description', NULL,
        'type', 'SingleScriptExecution',
        'slots', jsonb_build_array(
            jsonb_build_object(
                'name', test_cell_data->>'cellTag' || ' #' || CAST(test_cell_data->>'cellBuildNumber' as TEXT),
                'slotId', analysis_id,
                'scriptExecution', jsonb_build_object(
                    'script', jsonb_build_object(
                        'scriptId', script_id,
                        'scriptName', script_name,
                        'scriptType', script_type
                    ),
                    'channel', channel_data,
                    'testCell', test_cell_data,
                    'experiment', experiment_data,
                    'scriptExecutionId', analysis_id
                )
            )
        ),
        'charts', CASE WHEN jsonb_typeof(charts) = 'array' THEN charts ELSE '[]'::jsonb END
    )
FROM tmp_data_views;

-- Step 3: Adjust settings to new series options
UPDATE public.data_views
SET value = jsonb_set(
    value,
    '{charts}',
    (SELECT jsonb_agg(
        COALESCE(jsonb_set(
            chart,
            '{series}',
            (SELECT jsonb_agg(
                -- Set new properties based on old values and new requirements
                series_item - 'sourceTestCellId' - 'sourceCellGroupId' - 'sourceExperimentId' - 'lineType' - 'color'
				|| jsonb_build_object(
					'lineType',
					CASE
                        WHEN series_item->>'lineType' = 'Point' THEN 'None'
                        WHEN series_item->>'lineType' = 'Cross' THEN 'None'
                        WHEN series_item->>'lineType' = 'Circle' THEN 'None'
                        ELSE 'Auto' -- Default to ""Line"" for any other cases
                    END,

                    'sourceSlotId',
					null,

                    'autoMarker',
                    CASE
                        WHEN series_item->>'lineType' = 'Auto' THEN true
                        ELSE false
                    END,

                    'markerType',
                    CASE
                        WHEN series_item->>'lineType' = 'Point' THEN 'Point'
                        WHEN series_item->>'lineType' = 'Cross' THEN 'Cross'
                        WHEN series_item->>'lineType' = 'Circle' THEN 'Circle'
						WHEN series_item->>'lineType' = 'PointAndLine' THEN 'Point'
                        WHEN series_item->>'lineType' = 'CrossAndLine' THEN 'Cross'
                        WHEN series_item->>'lineType' = 'CircleAndLine' THEN 'Circle'
                        ELSE 'None' -- Default to ""None"" if no specific marker type matches
                    END,

                    'lineColor',
					series_item->'color' -- color has different name
                )
            ) FROM jsonb_array_elements(chart->'series') AS series_item)
        ), chart)
    ) FROM jsonb_array_elements(value->'charts') AS chart)
)
WHERE jsonb_typeof(value->'charts') = 'array' AND value->'charts' <> '[]'::jsonb;

-- Step 3: Remove old charts data
UPDATE public.script_executions
SET value = value - 'charts'
WHERE value ? 'charts';";

                    // The whole script goes through one call, so the temporary table from step 1
                    // is still visible to steps 2 and 3, which run in the same session.
                    await RepositoryHelpers.SimpleSqlAsync(connection, sqlMigration).ConfigureAwait(false);
                },
            },
            new Migration
            {
                Version = "2024-06-21-Migrate-Data-Analysis",
                Action = async connection =>
                {
                    // A jsonb_path_ops GIN index serves @> containment tests on value, such as the
                    // one in LoadForScriptExecutionAsync.
                    string sqlMigration = "CREATE INDEX idx_jsonb_path_gin ON data_views USING gin (value jsonb_path_ops);";

                    await RepositoryHelpers.SimpleSqlAsync(connection, sqlMigration).ConfigureAwait(false);
                },
            },
            new Migration
            {
                Version = "2024-09-03-Migrate-Data-Analysis-Formula",
                Action = async connection =>
                {
                    // Wraps each series' plain-string xField and yField in an object tagged
                    // '_t':'db' that holds the old string as Name. For example, "xField":"voltage"
                    // becomes {"_t":"db","Name":"voltage"}. Within a matching row, every series is
                    // rewritten, so a series that lacks yField gets a Name of null.
                    var sqlMigration = @"UPDATE data_views
SET value = jsonb_set(
    value,
    '{charts}',
    (
        SELECT jsonb_agg(
            chart || jsonb_build_object(
                'series',
                (
                    SELECT jsonb_agg(
                        series || jsonb_build_object(
                            'xField', jsonb_build_object('_t', 'db', 'Name', series->>'xField'),
                            'yField', jsonb_build_object('_t', 'db', 'Name', series->>'yField')
                        )
                    )
                    FROM jsonb_array_elements(chart->'series') AS series
                )
            )
        )
        FROM jsonb_array_elements(value->'charts') AS chart
    )
)
WHERE EXISTS (
    SELECT 1
    FROM jsonb_array_elements(value->'charts') AS chart,
         jsonb_array_elements(chart->'series') AS series
    WHERE series->>'xField' IS NOT NULL
       OR series->>'yField' IS NOT NULL
);";

                    await RepositoryHelpers.SimpleSqlAsync(connection, sqlMigration).ConfigureAwait(false);
                },
            },
            new Migration
            {
                Version = "2024-09-05-Data-Analysis-Series-Unit-2",
                Action = async connection =>
                {
                    // Adds the unit of each chart's first x and y axis into the field objects
                    // created by the previous migration. For example, xAxes[0].unit "V" turns
                    // xField into {"_t":"db","Name":"voltage","unit":"V"}. The || merge only works
                    // like this because xField is already an object, and a missing axis unit is
                    // stored as a JSON null.
                    var sqlMigration = @"UPDATE data_views
SET value = jsonb_set(
    value,
    '{charts}',
    (
        SELECT jsonb_agg(
            chart || jsonb_build_object(
                'series',
                (
                    SELECT jsonb_agg(
                        series || jsonb_build_object(
                            'xField',
                            series->'xField' || jsonb_build_object('unit', chart->'xAxes'->0->>'unit'),
                            'yField',
                            series->'yField' || jsonb_build_object('unit', chart->'yAxes'->0->>'unit')
                        )
                    )
                    FROM jsonb_array_elements(chart->'series') AS series
                )
            )
        )
        FROM jsonb_array_elements(value->'charts') AS chart
    )
)
WHERE EXISTS (
    SELECT 1
    FROM jsonb_array_elements(value->'charts') AS chart,
         jsonb_array_elements(chart->'series') AS series
    WHERE series->>'xField' IS NOT NULL
       OR series->>'yField' IS NOT NULL
);";

					await RepositoryHelpers.SimpleSqlAsync(connection, sqlMigration).ConfigureAwait(false);
				},
            },
            new Migration
            {
                Version = "2024-11-08-Data-View-ScripExecutionId-Index",
                Action = async connection =>
                {
                    // The BEFORE INSERT OR UPDATE trigger recomputes the id array from value on
                    // every write, so the application only has to write value. It skips slots
                    // without a scriptExecutionId, and a view with no slots gets an empty array.
                    // The no-op UPDATE fires the trigger to backfill existing rows. The GIN index
                    // on the array serves the && and @> tests in the lookup methods.
                    var sqlMigration = @"ALTER TABLE data_views
ADD COLUMN calculated_script_execution_ids UUID[];

CREATE OR REPLACE FUNCTION update_calculated_script_execution_ids()
RETURNS TRIGGER AS $$
BEGIN
    NEW.calculated_script_execution_ids := ARRAY(
        SELECT (slot->'scriptExecution'->>'scriptExecutionId')::uuid
        FROM jsonb_array_elements(NEW.value->'slots') AS slot
        WHERE slot->'scriptExecution'->>'scriptExecutionId' IS NOT NULL
    );
    RETURN NEW;
END;
$$ LANGUAGE plpgsql;

CREATE TRIGGER trg_update_calculated_script_execution_ids
BEFORE INSERT OR UPDATE ON data_views
FOR EACH ROW
EXECUTE FUNCTION update_calculated_script_execution_ids();

UPDATE data_views
SET value = value;

CREATE INDEX idx_data_views_calculated_script_execution_ids ON data_views USING GIN (calculated_script_execution_ids);";

					await RepositoryHelpers.SimpleSqlAsync(connection, sqlMigration).ConfigureAwait(false);
				},
            },
            new Migration
            {
                Version = "2025-03-25-Rename-DataViewType-Values",
                Action = async connection =>
                {
                    // The doubled quotes in the verbatim string produce '"MultiCell"', a JSON
                    // string literal. GetSingleCellDataViewIdByScriptExecutionAsync and the
                    // MultiCell slot migrations below match these new names.
                    var sqlMigration = @"-- Update 'Custom' to 'MultiCell'
UPDATE data_views
SET value = jsonb_set(value, '{type}', '""MultiCell""'::jsonb)
WHERE value->>'type' = 'Custom';

-- Update 'SingleScriptExecution' to 'SingleCell'
UPDATE data_views
SET value = jsonb_set(value, '{type}', '""SingleCell""'::jsonb)
WHERE value->>'type' = 'SingleScriptExecution';";

					await RepositoryHelpers.SimpleSqlAsync(connection, sqlMigration).ConfigureAwait(false);
				},
            },
            new Migration
            {
                Version = "2025-07-01-Chart-Filter-RelativeFromLast-Revert",
                Action = async connection =>
                {
                    // Replaces a negative fieldValueFrom on RelativeFromLast ranges with its
                    // absolute value, stored as text, e.g. "-5" becomes "5". The first statement
                    // handles initialGlobalFilter and the second handles each chart's
                    // initialFilter. Each rebuilds the filter object as the new filters merged
                    // with the original object minus filters (#-), so its other keys survive. In
                    // the second statement, charts without initialFilter.filters are left as they
                    // are, and the value is read as a string or as a JSON number depending on how
                    // it is stored.
                    var sqlMigration = @"-- Update negative RelativeFromLast values in initialGlobalFilter
UPDATE data_views
SET value = jsonb_set(
    value,
    '{initialGlobalFilter}',
    jsonb_build_object(
        'filters',
        (
            SELECT jsonb_agg(
                jsonb_set(
                    filter,
                    '{ranges}',
                    (
                        SELECT jsonb_agg(
                            CASE
                                WHEN range->>'filterTypeFrom' = 'RelativeFromLast' AND (range->>'fieldValueFrom')::numeric < 0
                                THEN range || jsonb_build_object('fieldValueFrom', ABS((range->>'fieldValueFrom')::numeric)::text)
                                ELSE range
                            END
                        )
                        FROM jsonb_array_elements(filter->'ranges') AS range
                    )
                )
            )
            FROM jsonb_array_elements(value->'initialGlobalFilter'->'filters') AS filter
        )
    ) || (value->'initialGlobalFilter' #- '{filters}')
)
WHERE EXISTS (
    SELECT 1
    FROM jsonb_array_elements(value->'initialGlobalFilter'->'filters') AS filter,
         jsonb_array_elements(filter->'ranges') AS range
    WHERE range->>'filterTypeFrom' = 'RelativeFromLast'
        AND (range->>'fieldValueFrom')::numeric < 0
);

-- Update negative RelativeFromLast values in charts[].initialFilter
UPDATE data_views
SET value = jsonb_set(
    value,
    '{charts}',
    (
        SELECT jsonb_agg(
            CASE
                WHEN chart ? 'initialFilter' AND chart->'initialFilter' ? 'filters' THEN
                    jsonb_set(
                        chart,
                        '{initialFilter}',
                        jsonb_build_object(
                            'filters',
                            (
                                SELECT jsonb_agg(
                                    jsonb_set(
                                        filter,
                                        '{ranges}',
                                        (
                                            SELECT jsonb_agg(
                                                CASE
                                                    WHEN range->>'filterTypeFrom' = 'RelativeFromLast' AND
                                                         (range->>'fieldValueFrom')::numeric < 0
                                                    THEN range || jsonb_build_object('fieldValueFrom',
                                                                                   ABS((CASE
                                                                                          WHEN jsonb_typeof(range->'fieldValueFrom') = 'string'
                                                                                          THEN (range->>'fieldValueFrom')::numeric
                                                                                          ELSE (range->'fieldValueFrom')::numeric
                                                                                        END))::text)
                                                    ELSE range
                                                END
                                            )
                                            FROM jsonb_array_elements(filter->'ranges') AS range
                                        )
                                    )
                                )
                                FROM jsonb_array_elements(chart->'initialFilter'->'filters') AS filter
                            )
                        ) || (chart->'initialFilter' #- '{filters}')
                    )
                ELSE chart
            END
        )
        FROM jsonb_array_elements(value->'charts') AS chart
    )
)
WHERE EXISTS (
    SELECT 1
    FROM jsonb_array_elements(value->'charts') AS chart,
         jsonb_array_elements(chart->'initialFilter'->'filters') AS filter,
         jsonb_array_elements(filter->'ranges') AS range
    WHERE range->>'filterTypeFrom' = 'RelativeFromLast'
        AND (range->>'fieldValueFrom')::numeric < 0
);";

					await RepositoryHelpers.SimpleSqlAsync(connection, sqlMigration).ConfigureAwait(false);
				},
            },
            new Migration
            {
                Version = "2025-09-16-Chart-Series-Style-Move",
                Action = async connection =>
                {
                    // Moves lineType, markerType, autoMarker and lineColor from the top level of
                    // each series into series.style and merges them over any existing style, so on
                    // a clash the moved value wins. jsonb_strip_nulls drops properties the series
                    // did not have, e.g. {lineType:"Auto", lineColor:"red", style:{width:2}}
                    // becomes {style:{width:2, lineType:"Auto", lineColor:"red"}}. Series with
                    // none of the four keys are left untouched.
                    var sqlMigration = @"UPDATE data_views
SET value = jsonb_set(
    value,
    '{charts}',
    (
        SELECT jsonb_agg(
            chart || jsonb_build_object(
                'series',
                (
                    SELECT jsonb_agg(
                        CASE
                            WHEN (series ? 'lineType' OR series ? 'markerType' OR series ? 'autoMarker' OR series ? 'lineColor') THEN
                                (
                                    series - 'lineType' - 'markerType' - 'autoMarker' - 'lineColor'
                                )
                                ||
                                jsonb_build_object(
                                    'style',
                                    COALESCE(series->'style', '{}'::jsonb)
                                    ||
                                    jsonb_strip_nulls(
                                        jsonb_build_object(
                                            'lineType', series->'lineType',
                                            'markerType', series->'markerType',
                                            'autoMarker', series->'autoMarker',
                                            'lineColor', series->'lineColor'
                                        )
                                    )
                                )
                            ELSE
                                series
                        END
                    )
                    FROM jsonb_array_elements(chart->'series') AS series
                )
            )
        )
        FROM jsonb_array_elements(value->'charts') AS chart
    )
)
WHERE EXISTS (
    SELECT 1
    FROM jsonb_array_elements(value->'charts') AS chart,
         jsonb_array_elements(chart->'series') AS series
    WHERE series ? 'lineType' OR series ? 'markerType' OR series ? 'autoMarker' OR series ? 'lineColor'
);";

                    await RepositoryHelpers.SimpleSqlAsync(connection, sqlMigration).ConfigureAwait(false);
                },
            },
            new Migration
            {
                Version = "2025-09-24-MultiCell-Slot-Color-To-Style",
                Action = async connection =>
                {
                    // In MultiCell views only, moves each slot's color into style.lineColor,
                    // merging into an existing style object and removing the top-level color key;
                    // slots without color are left as they are.
                    var sqlMigration = @"UPDATE data_views
SET value = jsonb_set(
    value,
    '{slots}',
    (
        SELECT jsonb_agg(
            CASE
                WHEN slot ? 'color' THEN
                    (slot - 'color') ||
                    jsonb_build_object(
                        'style',
                        COALESCE(slot->'style', '{}'::jsonb) ||
                        jsonb_build_object('lineColor', slot->'color')
                    )
                ELSE
                    slot
            END
        )
        FROM jsonb_array_elements(value->'slots') AS slot
    )
)
WHERE value->>'type' = 'MultiCell'
  AND EXISTS (
      SELECT 1
      FROM jsonb_array_elements(value->'slots') AS slot
      WHERE slot ? 'color'
  );";

                    await RepositoryHelpers.SimpleSqlAsync(connection, sqlMigration).ConfigureAwait(false);
                },
            },
            new Migration
            {
                Version = "2025-09-25-MultiCell-Slot-Ensure-Style",
                Action = async connection =>
                {
                    // Gives every MultiCell slot a style object, replacing a missing key or a JSON
                    // null (compared as 'null'::jsonb, not SQL NULL) with {}, so slot styles are
                    // always objects after this step.
                    var sqlMigration = @"UPDATE data_views
SET value = jsonb_set(
    value,
    '{slots}',
    (
        SELECT jsonb_agg(
            CASE
                WHEN (NOT slot ? 'style' OR slot->'style' = 'null'::jsonb) THEN
                    slot || jsonb_build_object('style', '{}'::jsonb)
                ELSE
                    slot
            END
        )
        FROM jsonb_array_elements(value->'slots') AS slot
    )
)
WHERE value->>'type' = 'MultiCell'
  AND EXISTS (
      SELECT 1
      FROM jsonb_array_elements(value->'slots') AS slot
      WHERE NOT slot ? 'style' OR slot->'style' = 'null'::jsonb
  );";

                    await RepositoryHelpers.SimpleSqlAsync(connection, sqlMigration).ConfigureAwait(false);
                },
            },
        };
        #endregion Migrations
    }
}
