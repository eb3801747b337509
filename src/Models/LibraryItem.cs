/*
 * Immutable name-and-path pair that serves as both a library item and a movie element.
 */
namespace Calvirel.BrabeLor.Models
{
    public class LibraryItem : IMovieElement
    {
        public LibraryItem(string name, string fullPath)
        {
            Name = name;
            FullPath = fullPath;
        }

        public string Name { get; private set; }
        public string FullPath { get; private set; }
    }
}
