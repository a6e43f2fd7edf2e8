using SollaRix.Server.Utils.Common.Reasons.Dtos;
using SollaRix.Server.Utils.Common.Validation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace SollaRix.Server.WebUi.Shared.Validations;

/// <summary>
/// Puts the messages of a server reason into the enclosing EditForm: a message whose context is a
/// field goes to that field of the given model, any other message to the model itself.
/// </summary>
public class CustomValidation : ComponentBase
{
	private ValidationMessageStore? _messageStore;

	[CascadingParameter] private EditContext? CurrentEditContext { get; set; }

	protected override void OnInitialized()
	{
		if (CurrentEditContext is null) return;
		_messageStore = new ValidationMessageStore(CurrentEditContext);
		CurrentEditContext.OnValidationRequested += (_, _) => _messageStore.Clear();
		CurrentEditContext.OnFieldChanged += (_, e) => _messageStore.Clear(e.FieldIdentifier);
	}

	public void ApplyReasonAsValidation(object model, ReasonDto? reason)
	{
		if (_messageStore is null || CurrentEditContext is null) return;
		_messageStore.Clear();
		foreach (var message in reason?.Messages ?? [])
		{
			if (message.Severity != ValidationErrorEnumeration.Error || string.IsNullOrWhiteSpace(message.Message)) continue;
			var field = message.ContextType == "Field" && !string.IsNullOrEmpty(message.Context)
				? new FieldIdentifier(model, message.Context)
				: new FieldIdentifier(model, string.Empty);
			_messageStore.Add(field, message.Message);
		}
		CurrentEditContext.NotifyValidationStateChanged();
	}

	public void ClearErrors()
	{
		_messageStore?.Clear();
		CurrentEditContext?.NotifyValidationStateChanged();
	}
}
