/*
 * Holds at most one pending command with its result callback, and calls OnChange after each set or
 * clear so a listener can react.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.WebUi.Shared.DynamicFields;

public record NewMaterial(ICommand Command, Func<ICommandResultDto, Task> OnResult);

public record RequestedMaterialContext(Action OnChange)
{
    public NewMaterial? Material { get; set; }

    public void SetMaterial(ICommand command, Func<ICommandResultDto, Task> onResult)
    {
        Material = new NewMaterial(command, onResult);
        // Invoked after the assignment, so the listener reads the new Material, which replaces any
        // earlier one.
        OnChange.Invoke();
    }

    public void Clear()
    {
        Material = null;
        OnChange.Invoke();
    }
}
