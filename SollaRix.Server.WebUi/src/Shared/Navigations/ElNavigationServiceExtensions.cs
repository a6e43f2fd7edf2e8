/*
 * Turns identifiers and DTOs into route paths and navigates to them. Each extension method asks
 * ElNavigationTargets for a path and passes it to IElNavigationService.NavigateAsync, so
 * navigation goes through the listener check that can cancel it. ElNavigationTargets in turn hands
 * each path to the static BuildNavigationPath of the matching page, keeping each route format with
 * the page that owns it. Editor paths are chosen by script type, and some builders accept null
 * inputs and pass null ids on.
 */
using SollaRix.Server.Domain.Common.Contract.Scripts;
using SollaRix.Server.Domain.Common.Contract.Scripts.Dtos;
using SollaRix.Server.Domain.Controllers.Contract.Dtos;
using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Measurements.Contract;
using SollaRix.Server.WebUi.Domains.Chambers;
using SollaRix.Server.WebUi.Domains.Controllers;
using SollaRix.Server.WebUi.Domains.DataViews;
using SollaRix.Server.WebUi.Domains.Debugging;
using SollaRix.Server.WebUi.Domains.Experiments;
using SollaRix.Server.WebUi.Domains.Scripts;
using SollaRix.Server.WebUi.Domains.Scripts.Composer;
using SollaRix.Server.WebUi.Domains.Scripts.Lua;
using SollaRix.Server.WebUi.Domains.TestCells;
using SollaRix.Server.WebUi.Pages;
using Information = SollaRix.Server.WebUi.Pages.Information;

namespace SollaRix.Server.WebUi.Shared.Navigations
{
	/// <summary>
	/// Every method is a one-line wrapper. To add a destination, first add a path builder to
	/// ElNavigationTargets and call it here, so callers that need only a path string and callers
	/// that navigate share one route definition.
	/// </summary>
	public static class ElNavigationServiceExtensions
	{
		/// <summary>
		/// The non-nullable id is widened to the Guid? parameter of ExperimentPagePath, so this
		/// route always gets an experiment id.
		/// </summary>
		public static async Task NavigateToExperimentAsync(this IElNavigationService navigationService, Guid experimentId)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.ExperimentPagePath(experimentId)).ConfigureAwait(false);
		}

		/// <summary>
		/// path is passed as given to ExportsPage's builder, which decides how it appears in the
		/// route.
		/// </summary>
		public static async Task NavigateToExportsAsync(this IElNavigationService navigationService, string path)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.ExportsPagePath(path)).ConfigureAwait(false);
		}

		/// <summary>
		/// Keyed by a script execution id rather than a test cell id.
		/// </summary>
		public static async Task NavigateToSingleCellDataViewAsync(this IElNavigationService navigationService, Guid scriptExecutionId)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetSingleCellDataViewNavigationPath(scriptExecutionId)).ConfigureAwait(false);
		}

		/// <summary>
		/// Keyed by a data view id, unlike the single-cell view, which takes an execution id.
		/// </summary>
		public static async Task NavigateToMultiCellDataViewAsync(this IElNavigationService navigationService, Guid dataViewId)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetMultiCellDataViewNavigationPath(dataViewId)).ConfigureAwait(false);
		}

		/// <summary>
		/// Uses the parameterless list path, not the overload that takes fromExperimentId.
		/// </summary>
		public static async Task NavigateToExperimentListAsync(this IElNavigationService navigationService)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetExperimentListNavigationPath()).ConfigureAwait(false);
		}

		/// <summary>
		/// Same ExperimentPage as NavigateToExperimentAsync, but its builder also receives the
		/// group id.
		/// </summary>
		public static async Task NavigateToExperimentGroupAsync(this IElNavigationService navigationService, Guid experimentId, Guid groupId)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetExperimentPageGroupNavigationPath(experimentId, groupId)).ConfigureAwait(false);
		}

		/// <summary>
		/// A null target is accepted: both ids become null, and ExperimentPage's builder decides
		/// what path that gives.
		/// </summary>
		public static async Task NavigateToExperimentGroupAsync(this IElNavigationService navigationService, ExperimentScriptTarget target)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetExperimentPageGroupNavigationPath(target)).ConfigureAwait(false);
		}

		/// <summary>
		/// The destination editor depends on the script type; see GetEditorNavigationPath.
		/// </summary>
		public static async Task NavigateToEditorAsync(this IElNavigationService navigationService, ExperimentScriptDto script)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetEditorNavigationPath(script)).ConfigureAwait(false);
		}

		/// <summary>
		/// For Lua scripts this path also carries the execution's test cell id.
		/// </summary>
		public static async Task NavigateToEditorAsync(this IElNavigationService navigationService, ScriptExecutionDto execution)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetEditorNavigationPath(execution)).ConfigureAwait(false);
		}

		/// <summary>
		/// Accepts a null script, which leads to the Lua editor path with null ids.
		/// </summary>
		public static async Task NavigateToEditorAsync(this IElNavigationService navigationService, ScriptListItemDto script)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetEditorNavigationPath(script)).ConfigureAwait(false);
		}

		public static async Task NavigateToTestCellPageAsync(this IElNavigationService navigationService, Guid testCellId)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetTestCellPageNavigationPath(testCellId)).ConfigureAwait(false);
		}

		public static async Task NavigateToControllerPageAsync(this IElNavigationService navigationService, Guid controllerId)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetControllerPageNavigationPath(controllerId)).ConfigureAwait(false);
		}

		public static async Task NavigateToControllerListAsync(this IElNavigationService navigationService)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetControllerListNavigationPath()).ConfigureAwait(false);
		}

		public static async Task NavigateToScriptListAsync(this IElNavigationService navigationService)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetScriptListNavigationPath()).ConfigureAwait(false);
		}

		public static async Task NavigateToTemperatureControlScriptListAsync(this IElNavigationService navigationService)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetTemperatureControlScriptListNavigationPath()).ConfigureAwait(false);
		}

		/// <summary>
		/// Opens an existing script. NavigateToNewTemperatureControlScriptPageAsync uses the same
		/// page built without an id.
		/// </summary>
		public static async Task NavigateToEditTemperatureControlScriptPageAsync(this IElNavigationService navigationService, Guid scriptId)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetEditTemperatureControlScriptPageNavigationPath(scriptId)).ConfigureAwait(false);
		}

		public static async Task NavigateToNewTemperatureControlScriptPageAsync(this IElNavigationService navigationService)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetNewTemperatureControlScriptPageNavigationPath()).ConfigureAwait(false);
		}

		public static async Task NavigateToTestCellListAsync(this IElNavigationService navigationService)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetTestCellListNavigationPath()).ConfigureAwait(false);
		}

		public static async Task NavigateToTemperatureControllerPageAsync(this IElNavigationService navigationService, Guid temperatureControllerId)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetTemperatureControllerPageNavigationPath(temperatureControllerId)).ConfigureAwait(false);
		}

		/// <summary>
		/// returnUri goes to the restart page's builder together with that route.
		/// </summary>
		public static async Task NavigateToRestartAndWaitAsync(this IElNavigationService navigationService, string returnUri)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetApplicationRestartAndWaitNavigationPath(returnUri)).ConfigureAwait(false);
		}

		/// <summary>
		/// path selects a single documentation page. The table of contents has its own builder,
		/// which takes no argument.
		/// </summary>
		public static async Task NavigateToDocumentationPageAsync(this IElNavigationService navigationService, string path)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetDocumentationPageNavigationPath(path)).ConfigureAwait(false);
		}

		public static async Task NavigateToDocumentationTocAsync(this IElNavigationService navigationService)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetDocumentationTocNavigationPath()).ConfigureAwait(false);
		}


		public static async Task NavigateToBackgroundJobsAsync(this IElNavigationService navigationService)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetBackgroundJobsNavigationPath()).ConfigureAwait(false);
		}

		/// <summary>
		/// Opens a single job by id, whereas NavigateToBackgroundJobsAsync opens the list.
		/// </summary>
		public static async Task NavigateToBackgroundJobAsync(this IElNavigationService navigationService, Guid backgroundJobId)
		{
			await navigationService.NavigateAsync(ElNavigationTargets.GetBackgroundJobNavigationPath(backgroundJobId)).ConfigureAwait(false);
		}
	}

	/// <summary>
	/// Central list of route builders. Each method forwards to a page's static BuildNavigationPath,
	/// and only the editor and group overloads below add logic. Several entries, such as the
	/// dashboard, update and information pages, only return path strings and have no navigating
	/// wrapper.
	/// </summary>
	public static class ElNavigationTargets
	{
		/// <summary>
		/// A null id is passed on to ExperimentPage unchanged.
		/// </summary>
		public static string ExperimentPagePath(Guid? experimentId)
		{
			return ExperimentPage.BuildNavigationPath(experimentId);
		}

		public static string ExportsPagePath(string path)
		{
			return ExportsPage.BuildNavigationPath(path);
		}

		/// <summary>
		/// Lets ExportsPage build the path from a LeanExperimentDto instead of a raw path string.
		/// </summary>
		public static string ExportsPagePath(LeanExperimentDto dto)
		{
			return ExportsPage.BuildNavigationPath(dto);
		}

		public static string GetSingleCellDataViewNavigationPath(Guid scriptExecutionId)
		{
			return SingleCellDataViewPage.BuildNavigationPath(scriptExecutionId);
		}

		public static string GetMultiCellDataViewNavigationPath(Guid dataViewId)
		{
			return MultiCellDataViewPage.BuildNavigationPath(dataViewId);
		}

		public static string GetExperimentListNavigationPath()
		{
			return ExperimentsList.BuildNavigationPath();
		}

		/// <summary>
		/// Variant of the list path whose builder also receives fromExperimentId.
		/// </summary>
		public static string GetExperimentListNavigationPath(Guid fromExperimentId)
		{
			return ExperimentsList.BuildNavigationPath(fromExperimentId);
		}

		public static string GetExperimentPageGroupNavigationPath(Guid experimentId, Guid groupId)
		{
			return ExperimentPage.BuildNavigationPath(experimentId, groupId);
		}

		public static string GetExperimentPageGroupNavigationPath(ExperimentScriptTarget target)
		{
			// Null-conditional access makes a null target produce (null, null) rather than
			// throwing.
			return ExperimentPage.BuildNavigationPath(target?.ExperimentId, target?.ExperimentCellGroupId);
		}

		public static string GetEditorNavigationPath(ExperimentScriptDto script)
		{
			// Only ScriptTypeDto.Composer goes to the composer page, and every other type opens
			// the Lua page. ScriptTarget is dereferenced without a check, so script and its target
			// must be non-null.
			return script.ScriptType == ScriptTypeDto.Composer
				? ComposerScriptPage.BuildNavigationPath(script.Id, script.ScriptTarget.ExperimentId)
				: LuaScriptPage.BuildNavigationPath(script.Id, script.ScriptTarget.ExperimentId);
		}

		public static string GetEditorNavigationPath(ScriptExecutionDto execution)
		{
			// Unlike the other editor builders, the Lua branch also passes the execution's test
			// cell id, while the composer branch gets only the script and experiment ids. Script
			// and Experiment must be non-null, and TestCell must be too when the script is not
			// Composer.
			return execution.Script.ScriptType == ScriptTypeDto.Composer
				? ComposerScriptPage.BuildNavigationPath(execution.Script.ScriptId, execution.Experiment.ExperimentId)
				: LuaScriptPage.BuildNavigationPath(execution.Script.ScriptId, execution.Experiment.ExperimentId, execution.TestCell.TestCellId);
		}

		public static string GetEditorNavigationPath(ScriptListItemDto script)
		{
			// Null-safe throughout. A null script fails the Composer check and yields the Lua path
			// with a null id. A target that is not an ExperimentScriptTarget gives a null
			// experiment id, so a Composer script with such a target reaches ComposerScriptPage
			// with its id and null.
			return script?.ScriptType == ScriptTypeDto.Composer
				? ComposerScriptPage.BuildNavigationPath(script.Id, (script.Target as ExperimentScriptTarget)?.ExperimentId)
				: LuaScriptPage.BuildNavigationPath(script?.Id, (script?.Target as ExperimentScriptTarget)?.ExperimentId);
		}

		public static string GetTestCellPageNavigationPath(Guid? testCellId)
		{
			return TestCellPage.BuildNavigationPath(testCellId);
		}

		public static string GetControllerPageNavigationPath(Guid controllerId)
		{
			return ControllerPage.BuildNavigationPath(controllerId);
		}

		public static string GetControllerPageNavigationPath(RuntimeControllerStateDto state)
		{
			// Takes the controller id from a runtime state DTO, so state must be non-null.
			return ControllerPage.BuildNavigationPath(state.Id);
		}

		public static string GetControllerChannelPageNavigationPath(Guid controllerId, Guid channelId)
		{
			return ControllerChannelPage.BuildNavigationPath(controllerId, channelId);
		}

		public static string GetControllerListNavigationPath()
		{
			return ControllerList.BuildNavigationPath();
		}

		public static string GetScriptListNavigationPath()
		{
			return ScriptList.BuildNavigationPath();
		}

		public static string GetTemperatureControlScriptListNavigationPath()
		{
			return TemperatureControlScriptList.BuildNavigationPath();
		}

		public static string GetEditTemperatureControlScriptPageNavigationPath(Guid? scriptId)
		{
			// A null id still uses the one-argument builder, whereas the new-script path below
			// calls the parameterless one.
			return TemperatureControlScriptPage.BuildNavigationPath(scriptId);
		}

		public static string GetNewTemperatureControlScriptPageNavigationPath()
		{
			return TemperatureControlScriptPage.BuildNavigationPath();
		}

		public static string GetTestCellListNavigationPath()
		{
			return TestCellList.BuildNavigationPath();
		}

		public static string GetTemperatureControllerPageNavigationPath(Guid? temperatureControllerId)
		{
			return TemperatureControllerPage.BuildNavigationPath(temperatureControllerId);
		}

		public static string GetTemperatureControllerListNavigationPath()
		{
			return TemperatureControllerList.BuildNavigationPath();
		}

		public static string GetApplicationRestartAndWaitNavigationPath(string returnUri)
		{
			return ApplicationRestartAndWait.BuildNavigationPath(returnUri);
		}

		public static string GetDocumentationPageNavigationPath(string path)
		{
			return DocumentationPage.BuildNavigationPath(path);
		}

		public static string GetDocumentationTocNavigationPath()
		{
			return DocumentationToc.BuildNavigationPath();
		}

		public static string DashboardPagePath()
		{
			return DashboardPage.BuildNavigationPath();
		}

		public static string GetBackgroundJobsNavigationPath()
		{
			return DebuggingBackgroundJobs.BuildNavigationPath();
		}

		public static string GetBackgroundJobNavigationPath(Guid backgroundJobId)
		{
			return DebuggingBackgroundJobPage.BuildNavigationPath(backgroundJobId);
		}

		public static string WindowsUpdatePage()
		{
			return WindowsUpdate.BuildNavigationPath();
		}

		public static string LinuxAutomaticUpdatePage()
		{
			return AutomaticUpdatePage.BuildNavigationPath();
		}

		public static string InformationPage()
		{
			// Information resolves through the using alias at the top of the file to
			// SollaRix.Server.WebUi.Pages.Information.
			return Information.BuildNavigationPath();
		}
	}
}
