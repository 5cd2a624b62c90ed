/*
 * The XmlEnum names make these angles serialize as plain 0, 90, 180 and 270.
 */
using System.Xml.Serialization;

namespace SpinnakerNET.GUI.WPFControls
{
    public enum RotationAngle
    {
        [XmlEnum(Name = "0")]
        _0,
        [XmlEnum(Name = "90")]
        _90,
        [XmlEnum(Name = "180")]
        _180,
        [XmlEnum(Name = "270")]
        _270
    }
}
