namespace VelvaTo.Core.Models
{
    /// <summary>
    /// Maps a source field to a destination field.
    /// </summary>
    public class MappingField
    {
        public string Source { get; set; }
        public string Destination { get; set; }
    }
}
