/*
 * Declares two values serialized to XML as the digits 0 and 1.
 */
using System.Xml.Serialization;
using ElviRix.Utility;

namespace ElviRix.Features
{
    public enum SNSContractType
    {
        [XmlEnum("0")]
        Login,
        [XmlEnum("1")]
        Connect
    }
}
