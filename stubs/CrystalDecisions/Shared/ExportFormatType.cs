// Stand-in of the report engine (CrystalDecisions): the formats its exports write.
namespace CrystalDecisions.Shared
{
    /// <summary>
    /// Text: the values separated by tabs; CharacterSeparatedValues: by commas, quoted.
    /// </summary>
    public enum ExportFormatType
    {
        Text,
        CharacterSeparatedValues
    }
}
