namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// An item of the editor's library: a media file known by its name.
    /// </summary>
    public interface ILibraryItem
    {
        string Name { get; }
        string FullPath { get; }
    }
}
