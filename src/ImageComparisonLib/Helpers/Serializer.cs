/*
 * Converts objects of one class type to and from XML files, reusing a single XmlSerializer built
 * for that type.
 */
using System.Xml.Serialization;

namespace ImageComparisonLib.Helpers
{
    public class Serializer<T> where T : class
    {
        private readonly XmlSerializer serializer = new XmlSerializer(typeof(T));

        /// <summary>
        /// Yields null when the file is absent.
        /// </summary>
        public T Load(string path)
            => File.Exists(path) ? (T) serializer.Deserialize(new StringReader(File.ReadAllText(path))) : null;

        public void Save(string path, T obj)
        {
            // Creates any missing parent folders first.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (var stream = File.Create(path))
            {
                serializer.Serialize(stream, obj);
            }
        }
    }
}
