/*
 * Proposes a name for a duplicated experiment by appending " - Copy" to the old name. While that
 * name is already used by an experiment in the read model, it tries " - Copy (2)", " - Copy (3)"
 * and so on. The result carries only the name, with an empty id and 0 as its second argument.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.DuplicateExperimentNames;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Experiments;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.DuplicateExperimentNames;

public class GetDuplicateExperimentName :
	IHandleSingleQuery<DuplicateExperimentNameQuery, DuplicateExperimentName>
{
	private readonly IReadModelReader<Experiment> _experimentReader;

	public GetDuplicateExperimentName(IReadModelReader<Experiment> experimentReader) =>
		_experimentReader = experimentReader;

	#region IHandleQuery<in DuplicateExperimentNameQuery,out DuplicateExperimentName> 
	public Task<DuplicateExperimentName> HandleAsync(
		DuplicateExperimentNameQuery query,
		CancellationToken                  token)
	{
		var newName = GenerateExperimentName(query.OldName);

		var result = new DuplicateExperimentName(Guid.Empty, 0L) { Name = newName };

		return Task.FromResult(result);
	}

	private string GenerateExperimentName(string oldName)
	{
		var newName       = $"{oldName} - Copy";
		var fitName       = false;
		var copyNumber    = 1;
		var nameToQuery = newName;

		// Each pass rescans all experiments. For example, with "A - Copy" and "A - Copy (2)"
		// taken, copyNumber moves to 2 and then 3, and "A - Copy (3)" is returned; a "(1)" suffix
		// is never produced.
		while (!fitName)
		{
			if (_experimentReader.Get().Any(item => item.Name == nameToQuery))
			{
				copyNumber++;
				nameToQuery = $"{newName} ({copyNumber})";
			}
			else
			{
				fitName = true;
			}
		}

		return nameToQuery;
	}
	#endregion
}
