using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace EvraRen.Utilities.DomainTools
{
    /// <summary>
    ///     XML-Serializable dictionary with unique id type key and integer value.
    /// </summary>
    public class SerializableDictionary : Dictionary<SystemUniqueIdType, int>, IXmlSerializable
    {
        /// <summary>
        ///     XML key attribute.
        /// </summary>
        const string XmlKeyAttribute = "Key";

        /// <summary>
        ///     XML value attribute.
        /// </summary>
        private const string XmlValueAttribute = "Value";

        /// <summary>
        ///     The XML pair element.
        /// </summary>
        private const string XmlPairElement = "Pair";

        /// <summary>
        ///     Initializes a new instance of the <see cref="SerializableDictionary" /> class.
        /// </summary>
        public SerializableDictionary()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="SerializableDictionary" /> class to the value of <see cref="Dictionary{TKey,TValue}" />.
        /// </summary>
        public SerializableDictionary(Dictionary<SystemUniqueIdType, int> dictionary) : base(dictionary)
        {
        }

        /// <summary>
        ///     Gets the schema.
        /// </summary>
        /// <returns>An empty XMLSchema.</returns>
        public XmlSchema GetSchema()
        {
            // By IXmlSerializable convention this returns null.
            return null;
        }

        /// <summary>
        ///     Load list of pairs.
        /// </summary>
        /// <param name="reader">The <see cref="XmlReader" /> which stores actual XML data.</param>
        public void ReadXml(XmlReader reader)
        {
            // An empty element such as <SerializableDictionary/> has no children and no end tag.
            // Only the element itself is consumed, so the nodes that follow it are left in place.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            var typeConverter = TypeDescriptor.GetConverter(typeof (SystemUniqueIdType));
            if (typeConverter == null)
            {
                throw new System.InvalidOperationException();
            }

            // Stops at the closing tag of the wrapping element, whatever name it carries.
            var depth = reader.Depth;
            while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
            {
                // Nodes without a Key attribute, such as whitespace or end tags, are skipped.
                var key = reader[XmlKeyAttribute];
                if (key != null)
                {
                    // Converts the enum name back to a value. An unknown name makes the converter
                    // throw.
                    var val = (SystemUniqueIdType) (typeConverter.ConvertFromString(key) ?? string.Empty);
                    int intVal;
                    // A missing or non-numeric Value is read as 0.
                    if (!int.TryParse(reader[XmlValueAttribute], out intVal))
                    {
                        intVal = 0;
                    }
                    // The indexer is used, so a duplicate key keeps the last value read.
                    this[val] = intVal;
                }
            }

            if (reader.NodeType == XmlNodeType.EndElement)
            {
                reader.ReadEndElement();
            }
        }

        /// <summary>
        ///     Serialize list of pairs.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter" /> which will be filled with new XML data.</param>
        public void WriteXml(XmlWriter writer)
        {
            foreach (var key in Keys)
            {
                writer.WriteStartElement(XmlPairElement);
                // Written as the enum name, which ReadXml parses back with the type converter.
                writer.WriteAttributeString(XmlKeyAttribute, key.ToString());
                writer.WriteAttributeString(XmlValueAttribute, this[key].ToString());
                writer.WriteEndElement();
            }
        }
    }
}
