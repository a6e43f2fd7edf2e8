/*
 * Value kind of a graph field, numbered from zero in declaration order.
 */
namespace SollaRix.Server.Contract.Notification.Graph;

public enum FieldType
{
   Text,
   Decimal,
   Integer,
   Timespan
}
