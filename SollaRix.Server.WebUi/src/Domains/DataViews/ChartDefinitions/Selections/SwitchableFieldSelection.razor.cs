/*
 * Lets a chart series field be either a column chosen from one output file of a script execution
 * or a Lua formula, and switches between the two. Each parameter update clears an empty-named
 * database field, caches the formula, and queries the chart source for the file's columns, keeping
 * only those whose normalized unit matches the limiting field. Toggling remembers the last value
 * of each mode so switching back restores it. Toggles and formula edits are reported through
 * FieldChanged, and columns a formula depends on through OnRequiredFieldAdded.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections.DataLoaders;
using SollaRix.Server.WebUi.Shared.Validations;
using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.ScriptExecutions;
using SollaRix.Server.Domain.Measurements.Contract.Units;
using SollaRix.Server.WebUi.Backend;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.WebUi.Domains.DataViews.ChartDefinitions.Selections;

public partial class SwitchableFieldSelection : ComponentBase
{
    [Inject]
    private ILogger<SwitchableFieldSelection> Logger { get; set; }
    [Inject]
    private GenericApi Api { get; set; }
    
    [Parameter]
    public required Guid? ScriptExecutionId { get; set; }
    [Parameter]
    public required string? FileName { get; set; }
    
    [Parameter]
    public required IChartSeriesFieldDto Field { get; set; }
    [Parameter]
    public EventCallback<IChartSeriesFieldDto> FieldChanged { get; set; }
    
    [Parameter]
    public Expression<Func<IChartSeriesFieldDto>>? FieldExpression { get; set; }
    
    [Parameter]
    public required EventCallback<MyOutputFieldDto> OnRequiredFieldAdded { get; set; }
    [Parameter]
    public required ChartSeriesLabelDto[] Labels { get; set; }
    
    [Parameter]
    public string Placeholder { get; set; } = "";
    
    [Parameter]
    public string Label { get; set; } = "";
    [Parameter]
    public string CssClass { get; set; } = string.Empty;
    
    [CascadingParameter]
    private EditContext CurrentEditContext { get; set; }
    
    [Parameter]
    public LimitingFieldData? LimitingField { get; set; }

    private ChartSeriesFormulaFieldDto? _formula;
    private bool _previewLoading;
    private StreamPreviewLine[]? _previewLines;
    
    protected override async Task OnParametersSetAsync()
    {
        // A database field with an empty name counts as no selection, so IsInSource treats it as
        // valid.
        if (Field is ChartSeriesDatabaseFieldDto { Name: "" } or null)
        {
            Field = null;
        }
        
        // _formula is the same instance as Field, so AddFieldAsync edits the bound object in
        // place.
        _formula = Field as ChartSeriesFormulaFieldDto;
        
        await LoadFieldsAsync().ConfigureAwait(false);
        
        var fieldIdentifier = FieldIdentifier.Create(FieldExpression!);
    }

    private async Task LoadFieldsAsync()
    {
        if (ScriptExecutionId is not null)
        {
            var source = await Api.SendQueryAsync(new GetChartSourceForScriptExecutionQuery { ScriptExecutionId = ScriptExecutionId.Value }).ConfigureAwait(false);
            
            // Only the file whose name equals FileName exactly is used; a null source or no
            // matching file leaves _fields null.
            _fields = source?.Files
                .FirstOrDefault(i => i.FileName == FileName)?.Fields
                .Select(f => new MyOutputFieldDto(f.Name, f.Unit, f.Type, f.ToField()))
                .ToArray();

            // Without a limiting field every column is kept; with one, a column stays only if both
            // units normalize to the same name; null _fields gives an empty array.
            _limitedFields = _fields?.Where(i =>
            {
                if (LimitingField is null)
                {
                    return true;
                }

                return UnitNormalizer.ToNormalizeUnitName(i.Unit) == UnitNormalizer.ToNormalizeUnitName(LimitingField.Unit);
            }).ToArray() ?? [];
        }
        else
        {
            _fields = null;
        }
    }

    private string GetName(MyOutputFieldDto arg)
    {
        if (arg == null)
        {
            return "";
        }
        
        if (!arg.Unit.IsNullOrWhiteSpace())
        {
            return $"{arg.Name} ({arg.Unit})";
        }
        
        return $"{arg.Name}";
    }

    public record MyOutputFieldDto(string Name, string Unit, string Type, ChartSeriesDatabaseFieldDto? Field);

    private MyOutputFieldDto[]? _fields;
    private MyOutputFieldDto[]? _limitedFields;
    
    /// <summary>
    /// Empty and formula fields always count as in source; a database field counts only if it
    /// equals the Field of some limited column.
    /// </summary>
    private bool IsInSource => Field is null || Field is ChartSeriesFormulaFieldDto || _limitedFields?.Any(i => object.Equals(i.Field, Field)) == true;

    private bool IsFunction => Field is ChartSeriesFormulaFieldDto;
    /// <summary>
    /// With no labels the text is "f(-, "; otherwise each label's Lua variable name is joined by
    /// JoinByComma.
    /// </summary>
    private string FunctionText => "f(" + Labels.Select(i => i.Field.ToLuaVariableName()).DefaultIfEmpty("-").JoinByComma() + ", ";
    
    /// <summary>
    /// These two fields keep the value each mode had before the last toggle, so switching back
    /// restores it.
    /// </summary>
    private MyOutputFieldDto? _oldPreToggleDatabaseField;
    private IChartSeriesFieldDto? _oldPreToggleFormulateField;
    public async Task OnToggleAsync()
    {
        if (IsFunction)
        {
            _oldPreToggleFormulateField = Field;
            // Prefer the limited column named like the remembered one, else the first limited
            // column; with none, Field becomes null.
            Field = _limitedFields?.FirstOrDefault(i => i.Name == _oldPreToggleDatabaseField?.Name)?.Field ?? _limitedFields?.FirstOrDefault()?.Field;
        }
        else
        {
            var oldDatabaseField = (Field as ChartSeriesDatabaseFieldDto)?.Name;
            
            _oldPreToggleDatabaseField = _fields?.FirstOrDefault(i => i.Name == oldDatabaseField);
            // A remembered formula wins; otherwise a new formula starts from the old column's Lua
            // name, taking its unit, then the limiting unit, then empty.
            Field = _oldPreToggleFormulateField ?? (new ChartSeriesFormulaFieldDto { Formula = _oldPreToggleDatabaseField?.Name?.ToLuaVariableName() ?? "", Unit = _oldPreToggleDatabaseField?.Unit ?? LimitingField?.Unit ?? ""});

            if (_oldPreToggleDatabaseField is not null)
            {
                // The new formula references this column, so the parent is told it is required.
                await OnRequiredFieldAdded.InvokeAsync(_oldPreToggleDatabaseField).ConfigureAwait(false);
            }
        }

        _formula = Field as ChartSeriesFormulaFieldDto;
            
        await FieldChanged.InvokeAsync(Field).ConfigureAwait(false);
    }
    
    private async Task AddFieldAsync(MyOutputFieldDto field)
    {
        if (_formula is not null)
        {
            if (!_formula.Formula.IsNullOrWhiteSpace())
            {
                // Columns are chained by multiplication: formula "a" plus column b becomes "a *
                // b"; an empty formula becomes just "b".
                _formula.Formula += " * ";
            }
            
            _formula.Formula += field.Name.ToLuaVariableName();
            
            // Only an empty unit is filled, so the first added column sets the formula's unit.
            if (_formula.Unit.IsNullOrWhiteSpace())
            {
                _formula.Unit = field.Unit;
            }

            await OnRequiredFieldAdded.InvokeAsync(field).ConfigureAwait(false);
        }
    }

    private async Task OnFormulaUpdatedAsync()
    {
        await FieldChanged.InvokeAsync(Field).ConfigureAwait(false);
    }

    private async Task RunLuaFunctionTestAsync()
    {
        // A preview needs both an execution and a file name, and only runs in formula mode.
        if (ScriptExecutionId is null || string.IsNullOrEmpty(FileName))
        {
            return;
        }
        
        if (_formula is null)
        {
            return;
        }
        
        _previewLoading = true;
        _previewLines = null;

        // Rendering here shows the loading state and clears old lines before the preview request
        // is awaited.
        StateHasChanged();
        
        _previewLines = await new StreamPreviewLoader(Api, Logger).LoadPreviewAsync(ScriptExecutionId.Value, FileName, Labels, _formula).ConfigureAwait(false);
        _previewLoading = false;
    }
}
