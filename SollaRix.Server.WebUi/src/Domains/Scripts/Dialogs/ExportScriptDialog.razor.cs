/*
 * Shows a modal that exports one script as a downloadable file, letting the user choose
 * composer-app or script format. A caller opens it through one of the ShowAsync overloads, which
 * sets the selected type and shows the dialog captured by reference at render time. Confirming
 * runs OnExportAsync, which requests the export for that single script id and target type, then
 * passes the base64 content and a file name to the download service. The selected type is one
 * field shared by the radio list, the export query and the file name, so the type picked in the
 * body is the type exported and named.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.Scripts.Dtos;
using SollaRix.Server.Domain.Scripts.Contract.Dtos;
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.WebUi.Backend;
using SollaRix.Server.WebUi.Shared.Icons;
using SollaRix.Server.WebUi.Shared.Modals;
using SollaRix.Server.WebUi.Utils;
using Havit.Blazor.Components.Web.Bootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace SollaRix.Server.WebUi.Domains.Scripts.Dialogs
{
	public class ExportScriptDialog : ComponentBase
	{
		/// <summary>
		/// Set by the reference capture during the first render; ShowAsync needs it to be set
		/// already.
		/// </summary>
		private ElDialog<ExportScriptDialogInput, bool> _dialog = default!;

		/// <summary>
		/// Type is the script's own type and only controls whether the type choice can be changed;
		/// the target type is kept in _selectedComposerType.
		/// </summary>
		private record ExportScriptDialogInput(Guid ScriptId, string ScriptName, ScriptTypeDto Type);

		[Inject]
		private DownloadFileService DownloadFileService { get; set; } = default!;

		[Inject]
		private IErrorHandledServerConnection ErrorHandledServerConnection { get; set; } = default!;

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<ElDialog<ExportScriptDialogInput, bool>>(0);
			builder.AddComponentParameter(1, "ButtonText", "Download");
			builder.AddComponentParameter(2, "ButtonIcon", FontAwesomeIcon.Download);
			builder.AddComponentParameter(3, "Backdrop", ModalBackdrop.True);
			builder.AddComponentParameter(4, "HideOnConfirm", true);
			builder.AddComponentParameter(5, "Title",
				new Func<ExportScriptDialogInput, string>(input => "Export \"" + input.ScriptName + "\""));
			builder.AddComponentParameter(6, "OnConfirmClick",
				EventCallback.Factory.Create<ExportScriptDialogInput>(this, OnExportAsync));
			builder.AddComponentParameter(7, "BodyTemplate", (RenderFragment<ExportScriptDialogInput>)(input => body =>
			{
				body.AddMarkupContent(8, "<label class=\"form-label d-block\">Type</label>\n\t\t");
				body.OpenComponent<HxRadioButtonList<ScriptTypeDto, ScriptTypeDto>>(9);
				body.AddComponentParameter(10, "Data", (IEnumerable<ScriptTypeDto>)ComposerTypes);
				body.AddComponentParameter(11, "ItemTextSelector",
					new Func<ScriptTypeDto, string>(dto => dto.ToDescriptionString()));
				// The list is enabled only for composer apps; for any other type it stays disabled
				// at the value ShowAsync set.
				body.AddComponentParameter(12, "Enabled", (bool?)(input.Type == ScriptTypeDto.ComposerApp));
				body.AddComponentParameter(13, "Inline", true);
				body.AddComponentParameter(14, "Value", _selectedComposerType);
				// Writing the field here is what lets OnExportAsync and GetScriptName use the
				// user's choice.
				body.AddComponentParameter(15, "ValueChanged",
					EventCallback.Factory.Create<ScriptTypeDto>(this, value =>
					{
						_selectedComposerType = value;
					}));
				body.AddComponentParameter(16, "ValueExpression",
					(Expression<Func<ScriptTypeDto>>)(() => _selectedComposerType));
				body.CloseComponent();
			}));
			builder.AddComponentReferenceCapture(17,
				reference => _dialog = (ElDialog<ExportScriptDialogInput, bool>)reference);
			builder.CloseComponent();
		}

		public async Task ShowAsync(ScriptListItemDto dto)
		{
			_selectedComposerType = dto.ScriptType;
			await _dialog.ShowAsync(new ExportScriptDialogInput(dto.Id, dto.Name, dto.ScriptType))
				.ConfigureAwait(false);
		}

		public async Task ShowAsync(ScriptDto dto)
		{
			// ComposerScriptContent maps to ComposerApp; any other content maps to Script.
			_selectedComposerType = dto.Content is ComposerScriptContent
				? ScriptTypeDto.ComposerApp
				: ScriptTypeDto.Script;
			// A null name becomes empty, which gives the file name ".lua" or ".elc2".
			await _dialog.ShowAsync(new ExportScriptDialogInput(dto.Id, dto.Name ?? "", _selectedComposerType))
				   .ConfigureAwait(false);
		}

		private async Task OnExportAsync(ExportScriptDialogInput input)
		{
			var result = await ErrorHandledServerConnection.QueryAsync(
					new GetScriptExportQuery
					{
						ScriptIds = [input.ScriptId],
						TargetScriptType = _selectedComposerType
					})
				.ConfigureAwait(false);
			// On an error, nothing is downloaded.
			if (result.HasError)
			{
				return;
			}

			// Single() throws unless exactly one export comes back; the query asks for only one
			// id.
			var file = result.Value!.Exports.Single();
			await DownloadFileService.DownloadLocalBase64FileAsync(file.ContentBase64, GetScriptName(input))
				.ConfigureAwait(false);
		}

		/// <summary>
		/// The extension follows the selected target type, not the original type. Example: "Report"
		/// as ComposerApp gives "Report.elc2"; "Report.lua" as Script is kept; "Report.elc2" as
		/// Script gives "Report.elc2.lua".
		/// </summary>
		private string GetScriptName(ExportScriptDialogInput input)
		{
			if (_selectedComposerType == ScriptTypeDto.ComposerApp)
			{
				return input.ScriptName.EndsWith(".elc2") ? input.ScriptName : input.ScriptName + ".elc2";
			}

			if (input.ScriptName.EndsWith(".lua"))
			{
				return input.ScriptName;
			}

			return input.ScriptName + ".lua";
		}

		/// <summary>
		/// The order sets the radio order and the field's default, ComposerApp, which both
		/// ShowAsync overloads overwrite before opening.
		/// </summary>
		private static readonly ScriptTypeDto[] ComposerTypes = [ScriptTypeDto.ComposerApp, ScriptTypeDto.Script];
		private ScriptTypeDto _selectedComposerType = ComposerTypes[0];
	}
}
