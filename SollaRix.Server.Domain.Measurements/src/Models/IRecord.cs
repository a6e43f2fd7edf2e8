namespace SollaRix.Server.Domain.Measurements.Models;

/// <summary>
/// A row of its own table (not a JSON entity), read column by column; the Description attributes
/// of its properties name the columns.
/// </summary>
public interface IRecord;
