/*
 * Validates a chart settings update with FluentValidation before it is accepted, adding failures
 * to the result rather than throwing, except when the settings object itself is null. The
 * constructor wires up rules at four levels: the whole settings object, each series, each x and y
 * axis, and the optional data point limitation. Many rules run on a series or an axis but read
 * flags and sibling data from the enclosing settings through GetAncestorWithValueType, so they can
 * only work inside a full settings validation. Unit comparisons between series and axes treat a
 * missing or blank unit as "1".
 */
using SollaRix.Server.Domain.Common.Contract.Charts;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.Domain.Measurements.Contract.Units;
using FluentValidation;
using FluentValidation.Validators;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Validation;

namespace SollaRix.Server.Domain.Measurements.Requests;

public class ChartSettingsValidator : AbstractValidator<UpdateChartSettingsDto>
{
    public ChartSettingsValidator()
    {
        // An update must name the chart and carry at least one axis in each direction, because the
        // unit and aspect-ratio checks below read the first entry of XAxes and YAxes.
        RuleFor(x => x.Id).NotNull().NotEmpty();
        RuleFor(x => x.XAxes).NotNull().NotEmpty();
        RuleFor(x => x.YAxes).NotNull().NotEmpty();

        // These rules run on the settings as a whole because they compare x-axes with y-axes or
        // read several top-level flags together.
        RuleFor(x => x)
            .CustomAsync(BeNotTimeForLogXAsync)
            .CustomAsync(BeOneToOneForSameUnitOnlyAsync);

        // Series
        RuleForEach(c => c.Series)
            .NotNull()
            .NotEmpty()
            .ChildRules(series =>
            {
                // Only one unit on y-axis
                series.RuleFor(s => s.YField)
                    .Cascade(CascadeMode.Stop)
                    .NotEmpty()
                    .CustomAsync(BeSameUnitOnYAxisAsync); 
                
                // Only one unit on x-axis
                series.RuleFor(s => s.XField)
                    .Cascade(CascadeMode.Stop)
                    .NotEmpty()
                    .CustomAsync(BeSameUnitOnXAxisAsync); 

                // Each kind of Y field has its own required members, so the `as` cast inside is
                // only reached once the type test has passed and never yields null here.
                series.When(s => s.YField is ChartSeriesDatabaseFieldDto, () =>
                {
                    series.RuleFor(s => s.YField as ChartSeriesDatabaseFieldDto).ChildRules(y =>
                    {
                        y.RuleFor(i => i.Name).NotEmpty();
                    });
                });
                
                series.When(s => s.YField is ChartSeriesFormulaFieldDto, () =>
                {
                    series.RuleFor(s => s.YField as ChartSeriesFormulaFieldDto).ChildRules(y =>
                    {
                        y.RuleFor(i => i.Identifier).NotEmpty();
                        y.RuleFor(i => i.Unit).NotNull();
                        y.RuleFor(i => i.Formula).NotEmpty();
                    });
                });
                
                series.RuleFor(s => s.SourceFileName).NotEmpty();

                // Line type
                series.RuleFor(s => s.Style.LineType)
                    .CustomAsync(BeVisibleLineAsync)
                    .NotNull();
                
                series.RuleFor(s => s.LabelFields)
                    .NotNull();
                
                // Color
                series.RuleFor(s => s.Style.LineColor).ChildRules(c =>
                {
                    // Name and the R, G and B channels are only checked inside this condition on
                    // the color value.
                    c.When(color => color == null, () =>
                    {
                        c.RuleFor(i => i.Name).NotEmpty();
                        c.RuleFor(i => i.R).NotNull();
                        c.RuleFor(i => i.G).NotNull();
                        c.RuleFor(i => i.B).NotNull();
                    });
                });
            });

        // x-axis
        RuleForEach(c => c.XAxes)
            .NotNull()
            .NotEmpty()
            .ChildRules(axis =>
            {
                // Several CustomAsync checks are chained on the axis under the default cascade
                // mode, so a single axis can collect failures from each of them.
                axis.RuleFor(s => s)
                    .CustomAsync(BeNotShowXZeroForLogAsync)
                    .CustomAsync(BeNotUnitTextForLogAsync)
                    .CustomAsync(BeNotOneToOneZeroForLogAsync)
                    .CustomAsync(BeNotUnitTextForAbsAsync)
                    .NotNull();
            });

        // y-axis
        RuleForEach(c => c.YAxes)
            .NotNull()
            .NotEmpty()
            .ChildRules(series =>
            {
                // The y-axis rules mirror the x-axis ones, except that the zero check reads
                // ShowYZero instead of ShowXZero.
                series.RuleFor(s => s)
                    .NotNull()
                    .CustomAsync(BeNotShowYZeroForLogAsync)
                    .CustomAsync(BeNotUnitTextForLogAsync)
                    .CustomAsync(BeNotOneToOneZeroForLogAsync)
                    .CustomAsync(BeNotUnitTextForAbsAsync)
                    .NotNull();
            });

        // Max is bounded only when the limitation is of the max kind; other limitation types pass
        // without a range check. Both ends are inclusive, so 1 and 10000000 are accepted and 0 is
        // rejected.
        When(s => s.DataPointLimitation is MaxDataPointLimitationDto, () =>
        {
            RuleFor(s => s.DataPointLimitation as MaxDataPointLimitationDto)
                .ChildRules(y =>
                {
                    y.RuleFor(l => l.Max).InclusiveBetween(1, 10000000);
                });
        });
    }

    /// <summary>
    /// Runs once per series, but it looks at the Y unit of every series in the enclosing settings
    /// rather than only the field passed in. As a result, a conflict is reported under each series
    /// whose YField is non-empty.
    /// </summary>
    private Task BeSameUnitOnYAxisAsync(IChartSeriesFieldDto? unit,
        ValidationContext<UpdateChartSeriesDto> context,
        CancellationToken token)
    {
        var settings = context.GetAncestorWithValueType<UpdateChartSettingsDto>();

        // A series with no Y field or a blank unit counts as "1". For example, units "V" and ""
        // normalize to two distinct names, so the mix fails. Units "V" and "V" collapse to one
        // name and pass.
        var yUnits = settings
            .Series
            .Select(i => i.YField?.Unit)
            .Select(u => u.OrIfNullOrWhiteSpace("1").ToNormalizeUnitName())
            .Distinct()
            .ToArray();

        if (yUnits.Length > 1)
            context.AddFailure(context.PropertyPath.ExtractLastPartByPoint() ?? context.PropertyPath,
                "Units " + yUnits.JoinArrayByComma() + " can not be mixed.");
        
        var yAxis = settings.YAxes.FirstOrDefault();

        // Only the first y-axis is compared, and only against the first distinct series unit. The
        // failure is keyed by ExtractLastPartByPoint of the property path, falling back to the
        // full path when that returns null.
        if (yAxis != null && yUnits.Any() && yAxis.Unit.OrIfWhiteSpace("1").ToNormalizeUnitName() != yUnits.First().ToNormalizeUnitName())
            context.AddFailure(context.PropertyPath.ExtractLastPartByPoint() ?? context.PropertyPath,
                $"Axis unit {yAxis.Unit.OrIfNullOrWhiteSpace("1")} must have the same unit as the series {yUnits.First().OrIfNullOrWhiteSpace("1")}.");

        return Task.CompletedTask;
    }

    /// <summary>
    /// Same logic as BeSameUnitOnYAxisAsync, applied to the XField of every series and to the first
    /// x-axis.
    /// </summary>
    private Task BeSameUnitOnXAxisAsync(IChartSeriesFieldDto? unit,
        ValidationContext<UpdateChartSeriesDto> context,
        CancellationToken token)
    {
        var settings = context.GetAncestorWithValueType<UpdateChartSettingsDto>();

        var xUnits = settings
            .Series
            .Select(i => i.XField?.Unit)
            .Select(u => u.OrIfNullOrWhiteSpace("1").ToNormalizeUnitName())
            .Distinct()
            .ToArray();

        if (xUnits.Length > 1)
            context.AddFailure(context.PropertyPath.ExtractLastPartByPoint() ?? context.PropertyPath,
                "Units " + xUnits.JoinArrayByComma() + " can not be mixed.");
        
        var xAxis = settings.XAxes.FirstOrDefault();

        if (xAxis != null && xUnits.Any() && xAxis.Unit.OrIfWhiteSpace("1").ToNormalizeUnitName() != xUnits.First().ToNormalizeUnitName())
            context.AddFailure(context.PropertyPath.ExtractLastPartByPoint() ?? context.PropertyPath,
                $"Axis unit {xAxis.Unit.OrIfNullOrWhiteSpace("1")} must have the same unit as the series {xUnits.First().OrIfNullOrWhiteSpace("1")}.");

        return Task.CompletedTask;
    }

    private Task BeNotTimeForLogXAsync(UpdateChartSettingsDto settings,
        ValidationContext<UpdateChartSettingsDto> context,
        CancellationToken cancellationToken)
    {
        // The time unit is matched only as the exact string "s". Any x-axis with that unit and Log
        // set adds one failure for the whole settings object.
        if (settings.XAxes.Any(i => i is { Unit: "s", Log: true }))
        {
            context.AddFailure(context.PropertyPath, "Log can not be applied to time based units.");
        }

        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Log scaling is refused for axes whose DataType is exactly "text".
    /// </summary>
    private Task BeNotUnitTextForLogAsync(ChartAxisDto axis,
        ValidationContext<ChartAxisDto> context,
        CancellationToken cancellationToken)
    {
        if (axis is {DataType: "text", Log: true})
        {
            context.AddFailure(context.PropertyPath, "Data type text can not be used for log().");
        }

        return Task.CompletedTask;
    }
    
    /// <summary>
    /// The null guard matters because this check runs in the same chain as NotNull and would
    /// otherwise dereference a missing axis.
    /// </summary>
    private Task BeNotShowXZeroForLogAsync(ChartAxisDto axis,
        ValidationContext<ChartAxisDto> context,
        CancellationToken cancellationToken)
    {
        if (axis == null)
        {
            return Task.CompletedTask;
        }

        // ShowXZero lives on the settings, not the axis, so it is read from the ancestor settings
        // object.
        var settings = context.GetAncestorWithValueType<UpdateChartSettingsDto>();

        if (settings.ShowXZero && axis.Log)
        {
            context.AddFailure(context.PropertyPath, "Show 0 can not be used for log(x).");
        }

        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Shared by the x and y axis rules, so a 1:1 aspect ratio with log on both axes produces one
    /// failure per axis.
    /// </summary>
    private Task BeNotOneToOneZeroForLogAsync(ChartAxisDto axis,
        ValidationContext<ChartAxisDto> context,
        CancellationToken cancellationToken)
    {
        if (axis == null)
        {
            return Task.CompletedTask;
        }

        var settings = context.GetAncestorWithValueType<UpdateChartSettingsDto>();

        if (settings.AspectRatioOneToOne && axis.Log)
        {
            context.AddFailure(context.PropertyPath, "Aspect ration 1:1 can not be used with log().");
        }

        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Counterpart of BeNotShowXZeroForLogAsync for y-axes, reading ShowYZero from the ancestor
    /// settings.
    /// </summary>
    private Task BeNotShowYZeroForLogAsync(ChartAxisDto axis,
        ValidationContext<ChartAxisDto> context,
        CancellationToken cancellationToken)
    {
        if (axis == null)
        {
            return Task.CompletedTask;
        }

        var settings = context.GetAncestorWithValueType<UpdateChartSettingsDto>();

        if (settings.ShowYZero && axis.Log)
        {
            context.AddFailure(context.PropertyPath, "Show 0 can not be used for log(y).");
        }

        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Reports a failure when the axis DataType is "text" and Absolute is set.
    /// </summary>
    private Task BeNotUnitTextForAbsAsync(ChartAxisDto axis,
        ValidationContext<ChartAxisDto> context,
        CancellationToken cancellationToken)
    {
        if (axis.DataType == "text" && axis.Absolute)
        {
            context.AddFailure(context.PropertyPath, "Data type text can not be used for |z|.");
        }

        return Task.CompletedTask;
    }
    
    /// <summary>
    /// A null settings object stops validation with an exception instead of a validation failure.
    /// </summary>
    private Task BeOneToOneForSameUnitOnlyAsync(UpdateChartSettingsDto? settings,
        ValidationContext<UpdateChartSettingsDto> context,
        CancellationToken cancellationToken)
    {
        if (settings == null)
            throw new Exception("update chart settings must not be null");

        NoOneToOneForTextType(settings, context);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Applies only when AspectRatioOneToOne is set. The three checks are independent, so one
    /// request can receive up to three failures.
    /// </summary>
    private static void NoOneToOneForTextType(UpdateChartSettingsDto settings, ValidationContext<UpdateChartSettingsDto> context)
    {
        if (settings.AspectRatioOneToOne)
        {
            // The raw first-axis units are compared here, without normalization, and a missing
            // unit becomes the empty string. For example, x "m" against y "mm" fails, while x "s"
            // against y "s" passes this test but fails the time check below.
            var yUnit = settings.YAxes.FirstOrDefault()?.Unit ?? string.Empty;
            var xUnit = settings.XAxes.FirstOrDefault()?.Unit ?? string.Empty;

            if (xUnit != yUnit)
            {
                context.AddFailure(context.PropertyPath,
                    $"The units {xUnit} and {yUnit} not not match and cant be used for the aspect ratio of 1:1.");
            }

            if (xUnit == "s")
            {
                context.AddFailure(context.PropertyPath,
                    "The aspect ratio of 1:1 is not available for time unit.");
            }
            
            var yDataType = settings.YAxes.FirstOrDefault()?.DataType ?? string.Empty;
            var xDataType = settings.XAxes.FirstOrDefault()?.DataType ?? string.Empty;

            if (yDataType == "text" || xDataType == "text")
            {
                context.AddFailure(context.PropertyPath,
                    "The aspect ratio of 1:1 is not available for text data type.");
            }
        }
    }
    
    /// <summary>
    /// A null line type returns early here; the NotNull rule chained after this check then reports
    /// it.
    /// </summary>
    private Task BeVisibleLineAsync(ChartSeriesLineTypeDto? lineType,
        ValidationContext<UpdateChartSeriesDto> context,
        CancellationToken cancellationToken)
    {
        if (!lineType.HasValue)
        {
            return Task.CompletedTask;
        }

        // Inside the series child rules, the instance being validated is the series itself, which
        // gives access to its Style.
        var series = context.InstanceToValidate ??
                     throw new Exception("Series not found while validating line type");

        // A series with no line must still draw something, so it needs an explicit marker other
        // than None, and AutoMarker must be off. These failures are added without a property name.
        if (lineType == ChartSeriesLineTypeDto.None)
        {
            if (series.Style.MarkerType is null or ChartSeriesMarkerTypeDto.None)
                context.AddFailure("A marker must be selected if there is no line.");

            if (series.Style.AutoMarker)
                context.AddFailure("Automatic marker must be disabled if there is no line.");
        }

        return Task.CompletedTask;
    }
}
