/*
 * Empty record with no members, so its instances carry no data beyond their type.
 */
using NorraVio.Core.Message;
using NorraVio.Worker.Messages;

namespace NorraVio.Worker.Work.Base;

public record CreateWorkResult;
