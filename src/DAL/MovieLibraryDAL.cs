using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.DAL
{
    /// <summary>
    /// Reads the movies of the movie library file, MovieLibrary.xml next to the entry executable.
    /// </summary>
    public class MovieLibraryDAL
    {
        static MovieLibraryDAL m_instance;

        private MovieLibraryDAL()
        {
        }

        public static MovieLibraryDAL GetInstance()
        {
            if (null == m_instance)
            {
                m_instance = new MovieLibraryDAL();
            }

            return m_instance;
        }

        /// <summary>
        /// Fills the refs with the movie named movieName and returns true; returns false, leaving
        /// the refs as they were, when the library file or the movie is missing.
        /// </summary>
        public bool LoadMovie(string movieName, ref string name, ref string description,
            ref List<IMovieElement> videos, ref List<IMovieElement> musics, ref List<IMovieElement> graphics,
            bool option)
        {
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "MovieLibrary.xml");

            if (!File.Exists(path))
            {
                return false;
            }

            foreach (XElement movie in XDocument.Load(path).Root.Elements("Movie"))
            {
                if ((string)movie.Attribute("Name") == movieName)
                {
                    name = (string)movie.Attribute("Name");
                    description = (string)movie.Attribute("Description") ?? String.Empty;
                    videos = GetElements(movie, "Video");
                    musics = GetElements(movie, "Music");
                    graphics = GetElements(movie, "Graphic");

                    return true;
                }
            }

            return false;
        }

        private static List<IMovieElement> GetElements(XElement movie, string kind)
        {
            List<IMovieElement> elements = new List<IMovieElement>();

            foreach (XElement element in movie.Elements(kind))
            {
                elements.Add(new LibraryItem((string)element.Attribute("Name"), (string)element.Attribute("FullPath")));
            }

            return elements;
        }
    }
}
