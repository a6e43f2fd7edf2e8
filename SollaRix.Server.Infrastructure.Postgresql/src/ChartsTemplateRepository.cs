/*
 * Stores chart templates as JSON documents in the charts_templates table through the generic base
 * repository, and supplies an ordered list of migration steps that create the table, seed or
 * remove default templates, and reshape the stored JSON as the template format changes. Each
 * step's action receives a transaction. Seeding steps write through CreateOrUpdateAsync, the same
 * path as normal saves, while reshaping steps send raw UPDATE statements through
 * RepositoryHelpers.SimpleSqlAsync. Later reshaping steps depend on the output of earlier ones:
 * the unit copy extends the field objects built by the formula step, and the style move relocates
 * the lineType, markerType, autoMarker and lineColor keys that the data view step writes.
 * LoadByNameAsync adds a lookup by name on top of the inherited field queries.
 */
using SollaRix.Server.Domain.Measurements.Charts;
using SollaRix.Server.Domain.Measurements.Templates;
using SollaRix.Server.Domain.Measurements.Templates.Models;
using SollaRix.Server.Infrastructure.Postgresql.Migrations;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Infrastructure.Postgresql;

/// <summary>
/// Inherits every read and write from BaseRepository and adds three members: the table name, the
/// migration list and a lookup by name.
/// </summary>
public class ChartsTemplateRepository : BaseRepository<ChartsTemplate>, IChartsTemplateRepository, IMigrationProvider
{
	/// <summary>
	/// The migration SQL below names charts_templates literally, so changing this value would not
	/// redirect those statements; only the helper calls that take TableName would follow it.
	/// </summary>
	protected override string TableName { get; } = "charts_templates";
	/// <summary>
	/// A new list is built on every read; entries are identified by Version, so existing Version
	/// strings must stay unchanged and new steps go at the end.
	/// </summary>
	public IList<Migration> Migrations
	{
		// The lambdas capture this instance, so TableName and CreateOrUpdateAsync inside each
		// Action refer to this repository and run in the transaction passed to that Action.
		get => new List<Migration>
		{
			new()
			{
				// First step; every later step reads or writes rows in this table and so depends
				// on it existing.
				Version = "2023-11-21-Init",
				Action = async transaction =>
				{
					// The helper receives TableName, so the table is named by the property above
					// rather than by the literal used in the SQL steps.
					await RepositoryHelpers.CreateTableIfNotExistsAsync(transaction, TableName)
						.ConfigureAwait(false);
				}
			},
			new()
			{
				Version = "2024-06-22-Migrate-Templates-for-Data-View",
				Action = async connection =>
				{
					// Rewrites each series in every chart: the old source ids are dropped,
					// marker-only line types become line type None, other line types become Auto,
					// the marker is taken from the old line type, and color is renamed to
					// lineColor.
					var command = @"UPDATE public.charts_templates
  SET value = COALESCE(jsonb_set(
	  value,
	  '{settings}',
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
	  ) FROM jsonb_array_elements(value->'settings') AS chart)
  ), value)
  WHERE value->'settings' IS NOT NULL;";
					// Templates without settings are left untouched by the WHERE clause.
					await RepositoryHelpers.SimpleSqlAsync(connection, command).ConfigureAwait(false);
				}
			},
			new()
			{
				Version = "2024-06-23-Chart-Templates",
				Action = async transaction =>
				{
					// Four default templates are seeded here, each built by a factory and written
					// separately, in order.
					var template = DefaultChartsTemplates.CreateTemplate_V_I_Step();
					// CreateOrUpdateAsync also calls OnInsertOrUpdateAsync, which this class does
					// not override, so only the base no-op runs after each write.
					await CreateOrUpdateAsync(template, transaction).ConfigureAwait(false);
					
					var templateOCV = DefaultChartsTemplates.CreateTemplate_Z12_1R_2R_freq();
					await CreateOrUpdateAsync(templateOCV, transaction).ConfigureAwait(false);
					
					var template1 = DefaultChartsTemplates.CreateTemplate_Z12_Z1_Z2_freq();
					await CreateOrUpdateAsync(template1, transaction).ConfigureAwait(false);
					
					var template2 = DefaultChartsTemplates.CreateTemplate_Z12_Z1_Z2_t();
					await CreateOrUpdateAsync(template2, transaction).ConfigureAwait(false);
				}
			},
			new()
			{
				Version = "2024-06-24-New-Chart-Templates",
				Action = async transaction =>
				{
					// These templates are built only to read their Id values; the delete reaches
					// the rows seeded two steps earlier only if each factory returns the same Id
					// on every call.
					var templateV_I_Step = DefaultChartsTemplates.CreateTemplate_V_I_Step();
					var templateZ_1R_2R_freq = DefaultChartsTemplates.CreateTemplate_Z12_1R_2R_freq();
					var templateZ1_Z2_freq = DefaultChartsTemplates.CreateTemplate_Z12_Z1_Z2_freq();
					var templateZ1_Z2_t = DefaultChartsTemplates.CreateTemplate_Z12_Z1_Z2_t();
					
					// Removes the four templates added by the previous step; ignoreCountOfItems is
					// set because on a database where some were never created fewer rows than ids
					// are found.
					await DeleteManyAsync([templateV_I_Step.Id, templateZ_1R_2R_freq.Id, templateZ1_Z2_freq.Id, templateZ1_Z2_t.Id], transaction, ignoreCountOfItems: true).ConfigureAwait(false);
				}
			},
			new()
			{
				Version = "2024-08-07-Update-Chart-Templates",
				Action = async _ =>
				{
					// Deliberately empty so this version is still recorded as applied.
					await Task.CompletedTask.ConfigureAwait(false);
				}
			},
			new() {
				Version = "2024-09-04-Chart-Template-Formula",
				Action = async connection =>
				{
					// Turns plain xField/yField names into objects such as
					// {"_t":"db","Name":"Voltage"}; it has to run before the unit step, which
					// extends these objects.
					var command = 
@"UPDATE charts_templates
SET value = jsonb_set(
    value,
    '{settings}',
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
        FROM jsonb_array_elements(value->'settings') AS chart
    )
)
WHERE EXISTS (
    SELECT 1
    FROM jsonb_array_elements(value->'settings') AS chart,
         jsonb_array_elements(chart->'series') AS series
    WHERE series->>'xField' IS NOT NULL
       OR series->>'yField' IS NOT NULL
);";

					// The EXISTS filter selects templates with at least one series that has xField
					// or yField, and for those templates every series in every chart is rewritten.
					// For example, "xField":"Voltage" becomes
					// "xField":{"_t":"db","Name":"Voltage"}.
					await RepositoryHelpers.SimpleSqlAsync(connection, command).ConfigureAwait(false);
				}
			},
			new() {
				Version = "2024-09-06-Chart-Template-Unit-2",
				Action = async connection =>
				{
					// Copies the unit of the first x and y axis of each chart into every series'
					// field object, so all series on one chart take the same unit.
					var command =
@"UPDATE charts_templates
SET value = jsonb_set(
    value,
    '{settings}',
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
        FROM jsonb_array_elements(value->'settings') AS chart
    )
)
WHERE EXISTS (
    SELECT 1
    FROM jsonb_array_elements(value->'settings') AS chart,
         jsonb_array_elements(chart->'series') AS series
    WHERE series->>'xField' IS NOT NULL
       OR series->>'yField' IS NOT NULL
);";

					// Uses only the first element of xAxes and yAxes. For example, a chart with
					// xAxes [{"unit":"V"}] turns a series xField {"_t":"db","Name":"Voltage"} into
					// {"_t":"db","Name":"Voltage","unit":"V"}. A chart without axes or a unit
					// produces "unit": null, because ->> yields SQL null and jsonb_build_object
					// stores it as JSON null.
					await RepositoryHelpers.SimpleSqlAsync(connection, command).ConfigureAwait(false);
				}
			},
			new()
			{
				Version = "2025-03-25-Add-DataViewType-for-Templates",
				Action = async connection =>
				{
					// Only templates without dataViewType get SingleCell; templates that already
					// have one keep their value.
					var command = @"-- Update chart templates to use SingleCell only if dataViewType is missing
UPDATE charts_templates
SET value = jsonb_set(value, '{dataViewType}', '""SingleCell""'::jsonb)
WHERE NOT (value ? 'dataViewType');";
					
					// The ? operator tests whether the key exists, so a template whose
					// dataViewType key is present but holds JSON null counts as having one and is
					// not changed.
					await RepositoryHelpers.SimpleSqlAsync(connection, command).ConfigureAwait(false);
				}
			},
			new()
			{
				Version = "2025-04-29-MultiCell-DataView-Template",
				Action = async transaction =>
				{
					// Adds a single template through the same create-or-update path, so rerunning
					// the step rewrites the same row rather than adding another.
					var templateMeasurement = DefaultChartsTemplates.CreateTemplate_MultiCellComparison_2025();
					await CreateOrUpdateAsync(templateMeasurement, transaction).ConfigureAwait(false);
				}
			},
			new()
			{
				Version = "2025-06-25-DataView-Template-Renew",
				Action = async transaction =>
				{
					// CreateOrUpdateAsync overwrites templates with the same id, so repeating this
					// in a later version refreshes the defaults without duplicates.
					var cycle = DefaultChartsTemplates.CreateTemplate_Cycles();
					// The three writes are awaited one after another inside the one transaction,
					// so a failure in any of them leaves the whole step to the transaction's
					// outcome.
					await CreateOrUpdateAsync(cycle, transaction).ConfigureAwait(false);

					var cycleEIS = DefaultChartsTemplates.CreateTemplate_CyclesEIS();
					await CreateOrUpdateAsync(cycleEIS, transaction).ConfigureAwait(false);
					
					var eis = DefaultChartsTemplates.CreateTemplate_EIS();
					await CreateOrUpdateAsync(eis, transaction).ConfigureAwait(false);
				}
			},
			new()
			{
				Version = "2025-07-01-Chart-Filter-RelativeFromLast-Revert",
				Action = async connection => {
					// Two statements, one for the global filter and one per chart: a
					// RelativeFromLast range with negative fieldValueFrom is replaced by its
					// absolute value stored as text, for example -10 becomes "10".
					var command = @"-- Update negative RelativeFromLast values in initialGlobalFilter
UPDATE charts_templates
SET value = jsonb_set(
    value,
    '{initialGlobalFilter}',
    jsonb_build_object(
        'filters',
        COALESCE(
            (
                SELECT jsonb_agg(
                    jsonb_set(
                        _filter,
                        '{ranges}',
                        COALESCE(
                            (
                                SELECT jsonb_agg(
                                    CASE
                                        WHEN _range->>'filterTypeFrom' = 'RelativeFromLast' AND (_range->>'fieldValueFrom')::numeric < 0
                                        THEN _range || jsonb_build_object('fieldValueFrom', ABS((_range->>'fieldValueFrom')::numeric)::text)
                                        ELSE _range
                                    END
                                )
                                FROM jsonb_array_elements(_filter->'ranges') AS _range
                                WHERE jsonb_typeof(_filter->'ranges') = 'array'
                            ),
                            _filter->'ranges'
                        )
                    )
                )
                FROM jsonb_array_elements(value->'initialGlobalFilter'->'filters') AS _filter
                WHERE jsonb_typeof(value->'initialGlobalFilter'->'filters') = 'array'
            ),
            '[]'::jsonb
        )
    ) || (value->'initialGlobalFilter' #- '{filters}')
)
WHERE value ? 'initialGlobalFilter'
  AND value->'initialGlobalFilter' ? 'filters'
  AND jsonb_typeof(value->'initialGlobalFilter'->'filters') = 'array'
  AND EXISTS (
    SELECT 1
    FROM jsonb_array_elements(value->'initialGlobalFilter'->'filters') AS _filter
    WHERE jsonb_typeof(_filter->'ranges') = 'array'
    AND EXISTS (
        SELECT 1
        FROM jsonb_array_elements(_filter->'ranges') AS _range
        WHERE _range->>'filterTypeFrom' = 'RelativeFromLast'
          AND (_range->>'fieldValueFrom')::numeric < 0
    )
);

-- Update negative RelativeFromLast values in settings[].initialFilter
UPDATE charts_templates
SET value = jsonb_set(
    value,
    '{settings}',
    COALESCE(
        (
            SELECT jsonb_agg(
                CASE
                    WHEN setting ? 'initialFilter' AND setting->'initialFilter' ? 'filters'
                     AND jsonb_typeof(setting->'initialFilter'->'filters') = 'array' THEN
                        jsonb_set(
                            setting,
                            '{initialFilter}',
                            jsonb_build_object(
                                'filters',
                                COALESCE(
                                    (
                                        SELECT jsonb_agg(
                                            jsonb_set(
                                                _filter,
                                                '{ranges}',
                                                COALESCE(
                                                    (
                                                        SELECT jsonb_agg(
                                                            CASE
                                                                WHEN _range->>'filterTypeFrom' = 'RelativeFromLast' AND (_range->>'fieldValueFrom')::numeric < 0
                                                                THEN _range || jsonb_build_object('fieldValueFrom', ABS((_range->>'fieldValueFrom')::numeric)::text)
                                                                ELSE _range
                                                            END
                                                        )
                                                        FROM jsonb_array_elements(_filter->'ranges') AS _range
                                                        WHERE jsonb_typeof(_filter->'ranges') = 'array'
                                                    ),
                                                    _filter->'ranges'
                                                )
                                            )
                                        )
                                        FROM jsonb_array_elements(setting->'initialFilter'->'filters') AS _filter
                                    ),
                                    '[]'::jsonb
                                )
                            ) || (setting->'initialFilter' #- '{filters}')
                        )
                    ELSE setting
                END
            )
            FROM jsonb_array_elements(value->'settings') AS setting
            -- Removed problematic WHERE clause here
        ),
        value->'settings'
    )
)
WHERE value ? 'settings'
  AND jsonb_typeof(value->'settings') = 'array'
  AND EXISTS (
    SELECT 1
    FROM jsonb_array_elements(value->'settings') AS setting
    WHERE setting ? 'initialFilter'
      AND setting->'initialFilter' ? 'filters'
      AND jsonb_typeof(setting->'initialFilter'->'filters') = 'array'
      AND EXISTS (
        SELECT 1
        FROM jsonb_array_elements(setting->'initialFilter'->'filters') AS _filter
        WHERE jsonb_typeof(_filter->'ranges') = 'array'
        AND EXISTS (
            SELECT 1
            FROM jsonb_array_elements(_filter->'ranges') AS _range
            WHERE _range->>'filterTypeFrom' = 'RelativeFromLast'
              AND (_range->>'fieldValueFrom')::numeric < 0
        )
      )
  );";

				// Both statements are sent in one command. In each, COALESCE keeps the original
				// ranges when the inner aggregate yields null, for example when ranges is not an
				// array. Merging with the filter object minus filters (#- '{filters}') keeps every
				// other key of the filter object. In the per-chart statement, settings without an
				// initialFilter holding a filters array go through the ELSE branch unchanged, so
				// chart order and contents are kept. Positive or non-RelativeFromLast values stay
				// exactly as stored, while replaced values become strings, for example -10 becomes
				// "10".
				await RepositoryHelpers.SimpleSqlAsync(connection, command).ConfigureAwait(false);
				}
			},
			new()
			{
				Version = "2025-07-16-DataView-Template-Renew C",
				Action = async transaction =>
				{
					// Repeats the three writes of the earlier renew step; because each write
					// replaces the row with the same id, the stored templates end up matching what
					// the factories return when this step runs.
					var cycle = DefaultChartsTemplates.CreateTemplate_Cycles();
					await CreateOrUpdateAsync(cycle, transaction).ConfigureAwait(false);

					var cycleEIS = DefaultChartsTemplates.CreateTemplate_CyclesEIS();
					await CreateOrUpdateAsync(cycleEIS, transaction).ConfigureAwait(false);
					
					var eis = DefaultChartsTemplates.CreateTemplate_EIS();
					await CreateOrUpdateAsync(eis, transaction).ConfigureAwait(false);
				}
			},
			new()
			{
				Version = "2025-09-16-Chart-Templates-Series-Style-Move",
				Action = async connection => {
					// Moves lineType, markerType, autoMarker and lineColor of each series into a
					// nested style object; keys already in style are overwritten by the top-level
					// ones, and jsonb_strip_nulls leaves out keys that are absent or JSON null.
					var command = @"UPDATE charts_templates
SET value = jsonb_set(
    value,
    '{settings}',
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
        FROM jsonb_array_elements(value->'settings') AS chart
    )
)
WHERE EXISTS (
    SELECT 1
    FROM jsonb_array_elements(value->'settings') AS chart,
         jsonb_array_elements(chart->'series') AS series
    WHERE series ? 'lineType' OR series ? 'markerType' OR series ? 'autoMarker' OR series ? 'lineColor'
);";

				// For example, a series {"name":"A","lineType":"Auto","lineColor":"#f00"} becomes
				// {"name":"A","style":{"lineType":"Auto","lineColor":"#f00"}}. Series with none of
				// the four keys are returned as they are, and the EXISTS filter leaves templates
				// without any such series untouched.
				await RepositoryHelpers.SimpleSqlAsync(connection, command).ConfigureAwait(false);
				}
			}
		};
	}

	/// <summary>
	/// Passes "Name" to the string overload, which goes straight to RepositoryHelpers; unlike the
	/// Guid overloads in the base class, this overload does not lower-case the first letter itself.
	/// </summary>
	public async Task<ChartsTemplate> LoadByNameAsync(string name, SharedTransaction transaction)
	{
		// Returns the first match only; with duplicate names which template is returned is not
		// defined, and no match gives null.
		return (await LoadAllByFieldValueAsync("Name", name, transaction).ConfigureAwait(false)).FirstOrDefault();
	}
}
