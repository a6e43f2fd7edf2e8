/*
 * Identifies an operation by a required Guid; no empty-value check applies to it.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace SollaRix.Server.Utils.Common.CQRS
{
    public record OperationDto
    {
        private readonly Guid _id;

        public required Guid Id { get => _id; init => _id = value; }
    }
}
