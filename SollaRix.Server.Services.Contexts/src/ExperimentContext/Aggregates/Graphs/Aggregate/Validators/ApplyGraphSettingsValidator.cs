/*
 * Validates an ApplyGraphSettings command with FluentValidation rules that are registered once, in
 * the constructor. The command must name a non-empty experiment and composer. Each entry in the
 * color, plot type, name, removal and creation lists is then checked on its own, and each created
 * series also checks its attribute fields and both axes.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands.ApplySettings;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate.Validators;

public class ApplyGraphSettingsValidator : CommandValidator<ApplyGraphSettings>
{
    public ApplyGraphSettingsValidator()
    {
        RuleFor(item => item.ExperimentId).NotEqual(Guid.Empty).BuildWithError();
        RuleFor(item => item.ComposerId).NotEqual(Guid.Empty).BuildWithError();

        // RuleForEach runs the child rules against each element, so a null or empty list adds no
        // errors.
        RuleForEach(item => item.SeriesColorChanges).ChildRules(colorChanges =>
        {
            colorChanges.RuleFor(i => i.SeriesId).NotEqual(Guid.Empty).BuildWithError();
            colorChanges.RuleFor(i => i.SeriesColor).NotNull().BuildWithError();
        });

        // Plot type changes check only the series id.
        RuleForEach(item => item.SeriesPlotTypeChanges).ChildRules(colorChanges =>
        {
            colorChanges.RuleFor(i => i.SeriesId).NotEqual(Guid.Empty).BuildWithError();
        });

        RuleForEach(item => item.SeriesNameChanges).ChildRules(colorChanges =>
        {
            colorChanges.RuleFor(i => i.SeriesId).NotEqual(Guid.Empty).BuildWithError();
            colorChanges.RuleFor(i => i.Name).NotNull().BuildWithError();
            // NotEmpty also fails on null, empty and whitespace-only text, so a null Name gives
            // two errors while "" gives only this one.
            colorChanges.RuleFor(i => i.Name).NotEmpty().BuildWithError();
        });

        RuleForEach(item => item.SeriesToRemove).ChildRules(colorChanges =>
        {
            colorChanges.RuleFor(i => i.SeriesId).NotEqual(Guid.Empty).BuildWithError();
        });

        RuleForEach(item => item.SeriesToCreate).ChildRules(series =>
        {
            series.RuleFor(i => i.SeriesId).NotEqual(Guid.Empty).BuildWithError();
            // Only NotNull applies here, so an empty name passes for a new series, unlike in a
            // name change.
            series.RuleFor(i => i.Name).NotNull().BuildWithError();
            // This rule is needed because the RuleForEach below adds no error for a null list.
            series.RuleFor(i => i.AttributeFields).NotNull().BuildWithError();
            // A null field fails NotNull and its child rules are skipped; those child rules make
            // no BuildWithError call.
            series.RuleForEach(i => i.AttributeFields).NotNull().ChildRules(a =>
            {
                a.RuleFor(i => i.Name).NotNull();
                a.RuleFor(i => i.Unit).NotNull();
                a.RuleFor(i => i.FieldId).NotEqual(Guid.Empty);
            }).BuildWithError();
            series.RuleFor(i => i.FieldListId).NotEqual(Guid.Empty).BuildWithError();
            series.RuleFor(i => i.FieldListName).NotEmpty().BuildWithError();
            series.RuleFor(i => i.YAxis).NotNull().BuildWithError();
            // These rules run only when YAxis is set, so a missing axis reports only the
            // NotNull rule above.
            series.When(i => i.YAxis != null, () =>
            {
                series.RuleFor(i => i.YAxis.Name).NotNull().BuildWithError();
                series.RuleFor(i => i.YAxis.Unit).NotNull().BuildWithError();
                series.RuleFor(i => i.YAxis.FieldId).NotEqual(Guid.Empty).BuildWithError();
            });
            series.RuleFor(i => i.XAxis).NotNull().BuildWithError();
            // This is the same guard as for YAxis, so the nested XAxis rules never read through a
            // null axis.
            series.When(i => i.XAxis != null, () =>
            {
                series.RuleFor(i => i.XAxis.Name).NotNull().BuildWithError();
                series.RuleFor(i => i.XAxis.Unit).NotNull().BuildWithError();
                series.RuleFor(i => i.XAxis.FieldId).NotEqual(Guid.Empty).BuildWithError();
            });
        });
    }
}
