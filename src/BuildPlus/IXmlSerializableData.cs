using System.Xml.Serialization;
using UnityEngine;

namespace BuildPlus
{
    /// <summary>
    /// Both unknown handlers match the XmlSerializer event delegate signatures, so they can be
    /// subscribed to the deserializer directly before reading.
    /// </summary>
    public interface IXmlSerializableData
    {
        // Begin executing after Deserialization
        void PostDeserialize();

        // Begin executing before Serialization
        void PreSerialize();

        /// <summary>
        /// Called when the xml deserializer encounters an unknown element.
        /// </summary>
        /// <param name="sender">The deserializer which encountered the element.</param>
        /// <param name="e">Information about the element.</param>
        void OnUnknownElement(object sender, XmlElementEventArgs e);

        /// <summary>
        /// Called when the xml deserializer encounters an unknown node.
        /// </summary>
        /// <param name="sender">The deserializer which encountered the node.</param>
        /// <param name="e">Information about the node.</param>
        void OnUnknownNode(object sender, XmlNodeEventArgs e);
    }
}
