using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Saves objects as XML with the data contract serializer, and loads them back.
    /// </summary>
    public static class ObjectSerializer<T>
    {
        private static readonly XmlWriterSettings WriterSettings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };

        /// <param name="immediatelyFlush">True to write the file through to the disk before returning.</param>
        public static void Serialize(string filePath, T obj, bool immediatelyFlush = false)
        {
            using (var file = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                using (var writer = XmlWriter.Create(file, WriterSettings))
                    new DataContractSerializer(typeof(T)).WriteObject(writer, obj);

                if (immediatelyFlush)
                    file.Flush(true);
            }
        }

        /// <summary>
        /// The object as XML text.
        /// </summary>
        public static string Serialize(T obj)
        {
            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true }))
                new DataContractSerializer(typeof(T)).WriteObject(writer, obj);
            return text.ToString();
        }

        /// <param name="immediatelyFlush">Kept for symmetry with <see cref="Serialize(string,T,bool)"/>; reading has nothing to flush.</param>
        public static T DeserializeFromFile(string filePath, bool immediatelyFlush = false)
        {
            using (var file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            using (var reader = XmlDictionaryReader.CreateTextReader(file, XmlDictionaryReaderQuotas.Max))
                return (T)new DataContractSerializer(typeof(T)).ReadObject(reader);
        }
    }
}
