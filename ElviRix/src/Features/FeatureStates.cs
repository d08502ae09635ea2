/*
 * Defines five states, each serialized to XML as its numeric value in text form rather than by its
 * member name.
 */
using System.Xml.Serialization;

namespace ElviRix.Features
{
    public enum FeatureStates
    {
        [XmlEnum("0")]
        Start = 0,
        [XmlEnum("1")]
        Active = 1,
        [XmlEnum("2")]
        Close = 2,
        [XmlEnum("3")]
        TimeOut = 3,
        [XmlEnum("4")]
        Shutdown = 4,
    };
}
