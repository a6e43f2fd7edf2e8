/*
 * One entry of OutputHeaderMessage.FieldListType: name, unit and field type as nullable strings.
 */
namespace NorraVio.Board.Messages
{
    public class HeaderFieldType
    {
        public string? Name { get; set; }
        public string? Unit { get; set; }
        public string? FieldType { get; set; }
    }
}
