/*
 * Shared mutable slot holding one untyped value, initially null.
 */
namespace SollaRix.Server.WebUi.Utils.DragAndDropHelper;

public class DragDataStateManager
{
    public object? Value { get; set; }
}
