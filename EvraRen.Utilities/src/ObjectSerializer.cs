using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Saves objects as XML with the data contract serializer, and loads them back. Members
    /// declared with a base class or interface may hold any derived data contract: the serializer
    /// knows every data contract type of T's assembly and of the program's (EvraRen) assemblies
    /// it references, except those marked [IgnoreInDiscovery] (legacy formats whose contract names
    /// the current types reuse).
    /// </summary>
    public static class ObjectSerializer<T>
    {
        private static readonly XmlWriterSettings WriterSettings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };

        private static readonly Lazy<Type[]> KnownTypes = new Lazy<Type[]>(DiscoverKnownTypes);

        private static DataContractSerializer CreateSerializer()
        {
            return new DataContractSerializer(typeof(T), KnownTypes.Value);
        }

        private static Type[] DiscoverKnownTypes()
        {
            var assemblies = new List<Assembly>();
            var pending = new Queue<Assembly>(new[] { typeof(T).Assembly });
            while (pending.Count > 0)
            {
                var assembly = pending.Dequeue();
                if (assemblies.Contains(assembly) || (assembly != typeof(T).Assembly && IsPlatformAssembly(assembly.GetName())))
                    continue;
                assemblies.Add(assembly);
                foreach (var name in assembly.GetReferencedAssemblies().Where(name => !IsPlatformAssembly(name)))
                {
                    try { pending.Enqueue(Assembly.Load(name)); }
                    catch (IOException) { }
                    catch (BadImageFormatException) { }
                }
            }

            return assemblies
                .SelectMany(assembly =>
                {
                    try { return assembly.GetTypes(); }
                    catch (ReflectionTypeLoadException ex) { return ex.Types.Where(type => type != null).ToArray(); }
                })
                .Where(type => !type.ContainsGenericParameters && type != typeof(T)
                               && (type.IsDefined(typeof(DataContractAttribute), false) || type.IsDefined(typeof(CollectionDataContractAttribute), false))
                               && !type.IsDefined(typeof(IgnoreInDiscoveryAttribute), false))
                .ToArray();
        }

        /// <summary>Outside the program's own EvraRen assemblies (framework and outside libraries).</summary>
        private static bool IsPlatformAssembly(AssemblyName name)
        {
            return !name.Name.StartsWith("EvraRen", StringComparison.Ordinal);
        }

        /// <param name="immediatelyFlush">True to write the file through to the disk before returning.</param>
        public static void Serialize(string filePath, T obj, bool immediatelyFlush = false)
        {
            using (var file = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                using (var writer = XmlWriter.Create(file, WriterSettings))
                    CreateSerializer().WriteObject(writer, obj);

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
                CreateSerializer().WriteObject(writer, obj);
            return text.ToString();
        }

        /// <param name="immediatelyFlush">Kept for symmetry with <see cref="Serialize(string,T,bool)"/>; reading has nothing to flush.</param>
        public static T DeserializeFromFile(string filePath, bool immediatelyFlush = false)
        {
            using (var file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            using (var reader = XmlDictionaryReader.CreateTextReader(file, XmlDictionaryReaderQuotas.Max))
                return (T)CreateSerializer().ReadObject(reader);
        }
    }
}
