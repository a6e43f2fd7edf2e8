/*
 * Record describing one script execution's output file: its execution id, file name and header
 * field types.
 */
using System.Collections.Generic;
using NorraVio.Board.Messages;
using NorraVio.Core.Message;

namespace NorraVio.Persistance.Models;

public sealed record ScriptExecutionOutput
{
	/// <summary>
	/// Id and PositiveHashForIndex can still be set after construction, while the remaining members
	/// are init-only.
	/// </summary>
	public long Id
	{
		get;
		set;
	}
	public int PositiveHashForIndex
	{
		get;
		set;
	}
	public ScriptExecutionId ScriptExecutionId
	{
		get;
		init;
	}
	public string FileName
	{
		get;
		init;
	}
	public IList<HeaderFieldType> FieldTypes
	{
		get;
		init;
	}
}
