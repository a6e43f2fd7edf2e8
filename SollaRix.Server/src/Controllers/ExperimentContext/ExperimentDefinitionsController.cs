/*
 * Exposes experiment definitions over HTTP, splitting every action into one of two paths. Read
 * actions bind a query object from route values and the query string, pass it with the request's
 * cancellation token to a paged or single query handler injected for that exact query/result pair,
 * and turn the result into an IActionResult with ToActionResult. Write actions read a command from
 * the JSON body and hand it, together with the controller instance, to the one IDynamicHandler,
 * with the command's type given as the generic argument. The controller holds no state of its own
 * beyond the handler references set once in the constructor.
 */
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AssignableCells;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellGroupNames;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsAssembly;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsAssignment;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsCompositions;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsGroups;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.DuplicateExperimentNames;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentComposers;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.ExperimentNames;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Experiments;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellGroup;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsAssembly;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsAssignment;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.CellsComposition;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Experiment;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.CreateCellGroups;
using SollaRix.Server.Services.Contexts.ExperimentContext.ProcessManagers.DeleteComposerFromExperiments;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.AddComposerToExperiments;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposerInExperiments;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.DuplicateExperiments;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UpdateCustomScripts;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScriptToExperiments;
using Microsoft.AspNetCore.Mvc;

namespace SollaRix.Server.Controllers.ExperimentContext
{
	/// <summary>
	/// [controller] is replaced by the class name without its Controller suffix, so every URL below
	/// starts with api/ExperimentDefinitions and renaming the class changes them all. The class has
	/// no [ApiController], so complex parameters without [FromBody] bind from form, route values
	/// and query string rather than from the body.
	/// </summary>
	[Route("api/[controller]")]
	[Produces("application/json")]
	public class ExperimentDefinitionsController : ControllerBase
  {
	  /// <summary>
	  /// Paged handlers serve the list endpoints, whose 200 responses are documented as
	  /// PagedQueryResponse of the item type. There is one field per query/result pair.
	  /// </summary>
	  private readonly IHandlePagedQuery<GetFilteredQuery, Experiment> _getAllExperimentHandler;
	  private readonly IHandlePagedQuery<GetCellAssemblyFilteredQuery, CellAssembly> _getAllCellsAssemblyHandler;
	  private readonly IHandlePagedQuery<GetCellsAssignmentQuery, CellAssignment> _getAllCellsAssignmentHandler;
	  private readonly IHandlePagedQuery<GetAssignableCellsQuery, AssignableCell> _getAllAssignableCells;
	  private readonly IHandlePagedQuery<GetFilteredQueryByResponseId, CellGroup> _getAllCellGroupsHandler;
	  private readonly IHandlePagedQuery<GetComposerFilteredQuery, ExperimentComposer> _getAllComposer;
	  /// <summary>
	  /// Single handlers return one item. GetSingleQuery is shared by the experiment lookup and the
	  /// cell group name lookup, and only the result type tells their two injected services apart.
	  /// </summary>
	  private readonly IHandleSingleQuery<GetSingleCellsCompositionQuery, CellsComposition> _getOneCellsCompositionHandler;
	  private readonly IHandleSingleQuery<GetNoSingleQuery, ExperimentName> _getExperimentNameHandler;
	  private readonly IHandleSingleQuery<GetSingleQuery, CellGroupName> _getCellGroupNameHandler;
	  private readonly IHandleSingleQuery<DuplicateExperimentNameQuery, DuplicateExperimentName> _getDuplicateExperimentNameHandler;
	  private readonly IHandleSingleQuery<GetSingleCellGroupQuery, CellGroup> _getOneCellGroupHandler;
	  private readonly IHandleSingleQuery<GetSingleQuery, Experiment> _getOneExperimentHandler;
	  /// <summary>
	  /// Every command endpoint goes through this one handler, with the command type as the generic
	  /// argument. Adding a command endpoint therefore needs no new field or constructor parameter
	  /// here.
	  /// </summary>
	  private readonly IDynamicHandler _dynamicHandler;

	  /// <summary>
	  /// The parameter order differs from the field order. Dependency injection resolves by type,
	  /// so the order matters only to code that builds the controller by hand. The fully qualified
	  /// Experiment in the third parameter has to be the same type as the field's Experiment, or
	  /// the assignment below would not compile.
	  /// </summary>
	  public ExperimentDefinitionsController(
	    IDynamicHandler dynamicHandler,
	    IHandlePagedQuery<GetFilteredQuery, Experiment> getAllExperimentHandler,
		IHandleSingleQuery<GetSingleQuery, Contract.Contexts.ExperimentContext.Queries.Experiments.Experiment> getOneExperimentHandler,
		IHandlePagedQuery<GetCellAssemblyFilteredQuery, CellAssembly> getAllCellsAssemblyHandler,
		IHandlePagedQuery<GetCellsAssignmentQuery, CellAssignment> getAllCellsAssignmentHandler,
		IHandlePagedQuery<GetAssignableCellsQuery, AssignableCell> getAllAssignableCells,
		IHandlePagedQuery<GetFilteredQueryByResponseId, CellGroup> getAllCellGroupsHandler,
		IHandleSingleQuery<GetSingleCellGroupQuery, CellGroup> getOneCellGroupHandler,
		IHandlePagedQuery<GetComposerFilteredQuery, ExperimentComposer> getAllComposer,
		IHandleSingleQuery<GetSingleCellsCompositionQuery, CellsComposition> getOneCellsCompositionHandler,
		IHandleSingleQuery<GetNoSingleQuery, ExperimentName> getExperimentNameHandler,
		IHandleSingleQuery<GetSingleQuery, CellGroupName> getCellGroupNameHandler,
		IHandleSingleQuery<DuplicateExperimentNameQuery, DuplicateExperimentName> getDuplicateExperimentNameHandler
		) 
	  {
		  // These are plain assignments with no null checks. A handler that is not registered
		  // therefore shows up as a failure to resolve the controller, not as an error in this
		  // body.
		  _dynamicHandler = dynamicHandler;
		  _getAllExperimentHandler = getAllExperimentHandler;
		  _getOneExperimentHandler = getOneExperimentHandler;
		  _getAllCellsAssemblyHandler = getAllCellsAssemblyHandler;
		  _getAllCellsAssignmentHandler = getAllCellsAssignmentHandler;
		  _getAllAssignableCells = getAllAssignableCells;
		  _getAllCellGroupsHandler = getAllCellGroupsHandler;
		  _getOneCellGroupHandler = getOneCellGroupHandler;
		  _getAllComposer = getAllComposer;
		  _getOneCellsCompositionHandler = getOneCellsCompositionHandler;
		  _getExperimentNameHandler = getExperimentNameHandler;
		  _getCellGroupNameHandler = getCellGroupNameHandler;
		  _getDuplicateExperimentNameHandler = getDuplicateExperimentNameHandler;
	  }

	  /// <summary>
	  /// Filter and paging values for GetFilteredQuery come from the query string. ASP.NET Core
	  /// binds the CancellationToken to the request-aborted token, so a client that disconnects can
	  /// cancel the handler.
	  /// </summary>
	  [HttpGet]
	  [ProducesResponseType(200, Type = typeof(PagedQueryResponse<Experiment>))]
	  public async Task<IActionResult> Get(GetFilteredQuery query, CancellationToken token)
	    => this.ToActionResult(await _getAllExperimentHandler.HandleAsync(query, token).ConfigureAwait(false));

	  /// <summary>
	  /// Nothing is bound from the request: an empty GetNoSingleQuery is built here. Because a
	  /// literal segment outranks a parameter segment in attribute routing, GET .../newname reaches
	  /// this action and not the {ResponseId} lookup.
	  /// </summary>
	  [HttpGet("newname")]
	  [ProducesResponseType(200, Type = typeof(ExperimentName))]
	  public async Task<IActionResult> Get(CancellationToken token)
	    => this.ToActionResult(
	      await _getExperimentNameHandler.HandleAsync(new GetNoSingleQuery(), token).ConfigureAwait(false));

	  /// <summary>
	  /// The ResponseId route value fills the query property of that name, matched
	  /// case-insensitively. This action uses the same query type as the single-experiment lookup
	  /// but is answered by the cell group name handler.
	  /// </summary>
	  [HttpGet("{ResponseId}/newCellGroupName")]
	  [ProducesResponseType(200, Type = typeof(CellGroupName))]
	  public async Task<IActionResult> GetCellGroupName(GetSingleQuery query, CancellationToken token)
	    => this.ToActionResult(
	      await _getCellGroupNameHandler.HandleAsync(query, token).ConfigureAwait(false));

	  /// <summary>
	  /// Like newname, the literal duplicatename outranks {ResponseId}. The
	  /// DuplicateExperimentNameQuery is filled from the query string.
	  /// </summary>
	  [HttpGet("duplicatename")]
	  [ProducesResponseType(200, Type = typeof(DuplicateExperimentName))]
	  public async Task<IActionResult> GetDuplicateName(DuplicateExperimentNameQuery query, CancellationToken token)
	    => this.ToActionResult(
	      await _getDuplicateExperimentNameHandler.HandleAsync(query, token).ConfigureAwait(false));

	  /// <summary>
	  /// The C# method names play no part in routing. The HTTP verb and template select the action,
	  /// so two actions sharing both would fail at request time with an ambiguous match.
	  /// </summary>
	  [HttpGet("{ResponseId}")]
	  [ProducesResponseType(200, Type = typeof(Experiment))]
	  public async Task<IActionResult> Get(GetSingleQuery query, CancellationToken token)
	    => this.ToActionResult(await _getOneExperimentHandler.HandleAsync(query, token).ConfigureAwait(false));

	  /// <summary>
	  /// Creation takes no route value, so everything the command needs must be in the JSON body.
	  /// Command actions, unlike query actions, pass no CancellationToken along.
	  /// </summary>
	  [HttpPut]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Put([FromBody] CreateExperiment command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<CreateExperiment>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// [FromBody] binds the command from the JSON body only. The {AggregateId} route value is not
	  /// bound into it by model binding; the controller itself goes to the handler as the first
	  /// argument.
	  /// </summary>
	  [HttpPost("{AggregateId}/name")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] RenameExperiment command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<RenameExperiment>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// Each experiment property gets its own POST sub-route and command type. The trailing
	  /// literal segment is what tells these actions apart.
	  /// </summary>
	  [HttpPost("{AggregateId}/refid")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] ChangeExperimentRefId command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<ChangeExperimentRefId>(this, command).ConfigureAwait(false));

	  [HttpPost("{AggregateId}/description")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] ChangeExperimentDescription command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<ChangeExperimentDescription>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// Follows the same body-bound command path as the property changes above.
	  /// </summary>
	  [HttpPost("{AggregateId}/start")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] StartExperiment command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<StartExperiment>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// POST .../duplicate differs from GET .../duplicatename in both verb and template depth, so
	  /// the two never compete.
	  /// </summary>
	  [HttpPost("{AggregateId}/duplicate")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] DuplicateExperiment command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<DuplicateExperiment>(this, command).ConfigureAwait(false));
	  
	  /// <summary>
	  /// DELETE carries a JSON body here, and callers must send the command in that body because
	  /// nothing else populates it.
	  /// </summary>
	  [HttpDelete("{AggregateId}")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Delete([FromBody] DeleteExperiment command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<DeleteExperiment>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// Lists the cell groups under one experiment as a paged result. The ResponseId route value
	  /// must land on a property of that name in GetFilteredQueryByResponseId.
	  /// </summary>
	  [HttpGet("{ResponseId}/cells")]
	  [ProducesResponseType(200, Type = typeof(PagedQueryResponse<CellGroup>))]
	  public async Task<IActionResult> Get(GetFilteredQueryByResponseId query, CancellationToken token)
	    => this.ToActionResult(await _getAllCellGroupsHandler.HandleAsync(query, token).ConfigureAwait(false));

	  /// <summary>
	  /// Same path shape as the GET above but a different verb, so routing keeps them apart. The
	  /// placeholder is named AggregateId for writes, while reads name it ResponseId or
	  /// ExperimentId.
	  /// </summary>
	  [HttpPut("{AggregateId}/cells")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Put([FromBody] CreateCellGroup command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<CreateCellGroup>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// Both route values, ExperimentId and CellGroupId, reach the query only through properties
	  /// with the same names. Renaming a placeholder without the property silently leaves it unset.
	  /// </summary>
	  [HttpGet("{ExperimentId}/cells/{CellGroupId}")]
	  [ProducesResponseType(200, Type = typeof(CellGroup))]
	  public async Task<IActionResult> GetCellGroup(GetSingleCellGroupQuery query, CancellationToken token)
	    => this.ToActionResult(
	      await _getOneCellGroupHandler.HandleAsync(query, token).ConfigureAwait(false));

	  /// <summary>
	  /// This is one of the cell group commands. CellGroupId in the path, like AggregateId, is
	  /// matched by routing but not bound into the body.
	  /// </summary>
	  [HttpPost("{AggregateId}/cells/{CellGroupId}/changeAvailableTestCells")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] ChangeAvailableTestCells command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<ChangeAvailableTestCells>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// This is the deepest command route, carrying experiment, cell group and composer ids in the
	  /// path. The command itself still comes wholly from the body.
	  /// </summary>
	  [HttpPost("{AggregateId}/cells/{CellGroupId}/composer/{ComposerId}/updatecustomscript")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] UpdateCustomScriptCommand command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<UpdateCustomScriptCommand>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// Returns a single composition object, not a paged list, through the single-query handler.
	  /// </summary>
	  [HttpGet("{ExperimentId}/cells/{CellGroupId}/composition")]
	  [ProducesResponseType(200, Type = typeof(CellsComposition))]
	  public async Task<IActionResult> GetCellsComposition(GetSingleCellsCompositionQuery query, CancellationToken token)
	    => this.ToActionResult(
	      await _getOneCellsCompositionHandler.HandleAsync(query, token).ConfigureAwait(false));

	  /// <summary>
	  /// Returns a paged list of cell assignments for one cell group.
	  /// </summary>
	  [HttpGet("{ExperimentId}/cells/{CellGroupId}/assignment")]
	  [ProducesResponseType(200, Type = typeof(PagedQueryResponse<CellAssignment>))]
	  public async Task<IActionResult> GetCellsAssignment(GetCellsAssignmentQuery query, CancellationToken token)
	    => this.ToActionResult(
	      await _getAllCellsAssignmentHandler.HandleAsync(query, token).ConfigureAwait(false));

	  /// <summary>
	  /// This read action uses AggregateId where the other reads use ExperimentId. The route value
	  /// therefore fills GetAssignableCellsQuery only through a property named AggregateId.
	  /// </summary>
	  [HttpGet("{AggregateId}/cells/{CellGroupId}/assignablecells")]
	  [ProducesResponseType(200, Type = typeof(PagedQueryResponse<AssignableCell>))]
	  public async Task<IActionResult> GetAssignAbleCells(GetAssignableCellsQuery query, CancellationToken token)
	    => this.ToActionResult(
	      await _getAllAssignableCells.HandleAsync(query, token).ConfigureAwait(false));

	  /// <summary>
	  /// PUT and DELETE share this template, and the verb alone picks assign or remove. Each sends
	  /// its own command type in the body.
	  /// </summary>
	  [HttpPut("{AggregateId}/cells/{CellGroupId}/assignment/{ExperimentCellId}")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Put([FromBody] AssignCell command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<AssignCell>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// This is the removal counterpart of the PUT above on the identical path.
	  /// </summary>
	  [HttpDelete("{AggregateId}/cells/{CellGroupId}/assignment/{ExperimentCellId}")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Delete([FromBody] RemoveCellAssignment command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<RemoveCellAssignment>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// Reads the paged assembly list. The weight change below targets one ExperimentCellId
	  /// beneath this path.
	  /// </summary>
	  [HttpGet("{ExperimentId}/cells/{CellGroupId}/assembly")]
	  [ProducesResponseType(200, Type = typeof(PagedQueryResponse<CellAssembly>))]
	  public async Task<IActionResult> GetCellsAssembly(GetCellAssemblyFilteredQuery query, CancellationToken token)
	    => this.ToActionResult(
	      await _getAllCellsAssemblyHandler.HandleAsync(query, token).ConfigureAwait(false));

	  /// <summary>
	  /// Adds the weight literal after ExperimentCellId, so it cannot collide with the assignment
	  /// routes, which end at the id.
	  /// </summary>
	  [HttpPost("{AggregateId}/cells/{CellGroupId}/assembly/{ExperimentCellId}/weight")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] ChangeElectrodeWeight command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<ChangeElectrodeWeight>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// Lists the composers of a cell group as a paged result, with ExperimentId and CellGroupId
	  /// bound from the route.
	  /// </summary>
	  [HttpGet("{ExperimentId}/cells/{CellGroupId}/composer")]
	  [ProducesResponseType(200, Type = typeof(PagedQueryResponse<ExperimentComposer>))]
	  public async Task<IActionResult> GetComposer(GetComposerFilteredQuery query, CancellationToken token)
	    => this.ToActionResult(
	      await _getAllComposer.HandleAsync(query, token).ConfigureAwait(false));

	  /// <summary>
	  /// Three PUT actions share the cells/{CellGroupId} prefix and differ only in the last literal
	  /// segment: createcomposer, uploadscript and addcomposer.
	  /// </summary>
	  [HttpPut("{AggregateId}/cells/{CellGroupId}/createcomposer")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Put([FromBody] CreateComposerInExperiment command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<CreateComposerInExperiment>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// The upload travels as a JSON-bound command, so any script content has to be serialised
	  /// inside the body.
	  /// </summary>
	  [HttpPut("{AggregateId}/cells/{CellGroupId}/uploadscript")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Put([FromBody] UploadCustomScriptToExperiment command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<UploadCustomScriptToExperiment>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// This action pairs with the composer DELETE further down, which addresses one composer by
	  /// ComposerId.
	  /// </summary>
	  [HttpPut("{AggregateId}/cells/{CellGroupId}/addcomposer")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Put([FromBody] AddComposerToExperiment command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<AddComposerToExperiment>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// Unlike the cell group DELETE, this template continues with composer/{ComposerId}, so the
	  /// two deletes match paths of different lengths.
	  /// </summary>
	  [HttpDelete("{AggregateId}/cells/{CellGroupId}/composer/{ComposerId}")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Delete([FromBody] DeleteComposerFromExperiment command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<DeleteComposerFromExperiment>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// Increment and decrement are separate POST routes with their own command types. The
	  /// direction is fixed by the path, not by a value in the body.
	  /// </summary>
	  [HttpPost("{AggregateId}/cells/{CellGroupId}/composer/{ComposerId}/increment")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] IncrementExecutionOrder command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<IncrementExecutionOrder>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// This is the mirror of increment and follows the same binding path.
	  /// </summary>
	  [HttpPost("{AggregateId}/cells/{CellGroupId}/composer/{ComposerId}/decrement")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] DecrementExecutionOrder command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<DecrementExecutionOrder>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// The cell group property changes follow the experiment pattern: one literal sub-route and
	  /// one command type per property.
	  /// </summary>
	  [HttpPost("{AggregateId}/cells/{CellGroupId}/name")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] RenameCellGroup command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<RenameCellGroup>(this, command).ConfigureAwait(false));

	  [HttpPost("{AggregateId}/cells/{CellGroupId}/description")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] ChangeCellGroupDescription command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<ChangeCellGroupDescription>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// Temperature, number of cells and the composition parts below all share the
	  /// cells/{CellGroupId} prefix and are told apart only by their trailing literals.
	  /// </summary>
	  [HttpPost("{AggregateId}/cells/{CellGroupId}/temperature")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] ChangeCellGroupTemperature command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<ChangeCellGroupTemperature>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// Only the route and the command type differ from the neighbouring actions. The value itself
	  /// comes from the body.
	  /// </summary>
	  [HttpPost("{AggregateId}/cells/{CellGroupId}/numberofcells")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] ChangeCellGroupNumberOfCells command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<ChangeCellGroupNumberOfCells>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// The composition parts, upper plunger, sealing ring, lower plunger, electrodes, sleeve and
	  /// electrolyte, each have their own command. Changing one part does not go through a shared
	  /// composition command.
	  /// </summary>
	  [HttpPost("{AggregateId}/cells/{CellGroupId}/upperplunger")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] ChangeCellsCompositionUpperPlunger command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<ChangeCellsCompositionUpperPlunger>(this, command).ConfigureAwait(false));

	  [HttpPost("{AggregateId}/cells/{CellGroupId}/sealingring")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] ChangeCellsCompositionSealingRing command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<ChangeCellsCompositionSealingRing>(this, command).ConfigureAwait(false));

	  [HttpPost("{AggregateId}/cells/{CellGroupId}/lowerplunger")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] ChangeCellsCompositionLowerPlunger command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<ChangeCellsCompositionLowerPlunger>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// Here 1 and 2 are literal segments, not a route parameter. Each electrode has its own
	  /// action and command type, and a third would need a new action.
	  /// </summary>
	  [HttpPost("{AggregateId}/cells/{CellGroupId}/electrode/1")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] ChangeCellsCompositionElectrode1 command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<ChangeCellsCompositionElectrode1>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// This is the second electrode's fixed route, built the same way as electrode/1.
	  /// </summary>
	  [HttpPost("{AggregateId}/cells/{CellGroupId}/electrode/2")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] ChangeCellsCompositionElectrode2 command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<ChangeCellsCompositionElectrode2>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// The command type is used under its declared name. The route literal insulationsleeve is
	  /// what clients call.
	  /// </summary>
	  [HttpPost("{AggregateId}/cells/{CellGroupId}/insulationsleeve")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] ChangeCellsCompositionInsualtionSleeve command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<ChangeCellsCompositionInsualtionSleeve>(this, command).ConfigureAwait(false));

	  [HttpPost("{AggregateId}/cells/{CellGroupId}/electrolyte")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] ChangeCellsCompositionElectrolyte command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<ChangeCellsCompositionElectrolyte>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// Marking a composition as a template uses the same POST and body-bound command path as the
	  /// part changes.
	  /// </summary>
	  [HttpPost("{AggregateId}/cells/{CellGroupId}/template")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] SetCompositionAsTemplate command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<SetCompositionAsTemplate>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// electrolyte/volume is one segment longer than electrolyte. Since both templates are fully
	  /// literal after CellGroupId, a POST to one never matches the other.
	  /// </summary>
	  [HttpPost("{AggregateId}/cells/{CellGroupId}/electrolyte/volume")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Post([FromBody] ChangeCellsCompositionElectrolyteVolume command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<ChangeCellsCompositionElectrolyteVolume>(this, command).ConfigureAwait(false));

	  /// <summary>
	  /// This removes a whole cell group. The template ends at CellGroupId, which keeps it apart
	  /// from the deeper assignment and composer DELETE routes.
	  /// </summary>
	  [HttpDelete("{AggregateId}/cells/{CellGroupId}")]
	  [ProducesResponseType(200, Type = typeof(CommandResult))]
	  public async Task<IActionResult> Delete([FromBody] DeleteCellGroup command)
	    => ToActionResult(
	      await _dynamicHandler.HandleAsync<DeleteCellGroup>(this, command).ConfigureAwait(false));
	}
}
