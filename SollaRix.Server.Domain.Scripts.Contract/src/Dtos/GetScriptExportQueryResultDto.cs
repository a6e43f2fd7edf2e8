/*
 * Carries the result of a script export query as an array of export files, and is marked as a
 * server DTO.
 */
using SollaRix.Server.Domain.Scripts.Contract.Requests;
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Scripts.Contract.Dtos;

public record GetScriptExportQueryResultDto(GetScriptExportQueryResultFile[] Exports) : IServerDto;
