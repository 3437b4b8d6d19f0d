namespace GallaNix.Models
{
    /// <summary>
    /// iOS facts the shared code needs; an iOS head would fill them at start.
    /// </summary>
    public sealed class IosConfig
    {
        public bool HasICloud { get; set; }
    }
}
