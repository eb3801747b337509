namespace Calvirel.BrabeLor.Models
{
    /// <summary>
    /// A library item placed on a movie: one of its videos, musics or graphics.
    /// </summary>
    public interface IMovieElement : ILibraryItem
    {
    }
}
