/*
 * Rejects a CreateStreamExport command unless all five identifiers and all five names are filled
 * in. Each rule is evaluated on its own, so one command can collect several failures at once.
 * Every rule is finished with the BuildWithError extension, typed to the command and to that
 * property's type.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExports.Aggregate.Validators
{
    public class CreateStreamExportValidator
        : CommandValidator<CreateStreamExport>
    {
        public CreateStreamExportValidator()
        {
            // Identifier rules compare against default(Guid), which is Guid.Empty. An unset
            // ExperimentCellId therefore fails while any other Guid passes, and the same holds for
            // the four identifier rules below.
            RuleFor(item => item.ExperimentCellId).
                NotEqual(default(Guid))

                .BuildWithError<CreateStreamExport, Guid>();
                
            RuleFor(item => item.ComposerId).
                NotEqual(default(Guid))

                .BuildWithError<CreateStreamExport, Guid>();

            RuleFor(item => item.ExperimentId).
                NotEqual(default(Guid))

                .BuildWithError<CreateStreamExport, Guid>();

            RuleFor(item => item.MeasurementId).
                NotEqual(default(Guid))

                .BuildWithError<CreateStreamExport, Guid>();

            RuleFor(item => item.CellGroupId).
                NotEqual(default(Guid))

                .BuildWithError<CreateStreamExport, Guid>();

            // FluentValidation's NotEmpty fails on null, on an empty string and on whitespace
            // only. A CellTag of two spaces is therefore rejected just like a missing one, and the
            // four string rules after it behave the same way.
            RuleFor(item => item.CellTag).
                NotEmpty()

                .BuildWithError<CreateStreamExport, string>();

            RuleFor(item => item.ComposerName).
                NotEmpty()

                .BuildWithError<CreateStreamExport, string>();

            RuleFor(item => item.ExperimentName).
                NotEmpty()

                .BuildWithError<CreateStreamExport, string>();

            RuleFor(item => item.CellGroupName).
                NotEmpty()

                .BuildWithError<CreateStreamExport, string>();

            RuleFor(item => item.FileName).
                NotEmpty()

                .BuildWithError<CreateStreamExport, string>();
        }
    }
}
