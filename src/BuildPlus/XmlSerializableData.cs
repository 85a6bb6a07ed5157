using System.Xml.Serialization;
using UnityEngine;

namespace BuildPlus
{
    /// <summary>
    /// Base of the BuildPlus data kept as XML (T is the type itself): hooks run around serializing, and elements or
    /// nodes the reader does not know are reported and skipped.
    /// </summary>
    [System.Serializable]
    public abstract class XmlSerializableData<T> : IXmlSerializableData where T : XmlSerializableData<T>
    {
        public virtual void PostDeserialize()
        {
        }

        public virtual void PreSerialize()
        {
        }

        public virtual void OnUnknownElement(object sender, XmlElementEventArgs e)
        {
            Debug.LogWarning(typeof(T).Name + ": unknown element " + e.Element.Name);
        }

        public virtual void OnUnknownNode(object sender, XmlNodeEventArgs e)
        {
            Debug.LogWarning(typeof(T).Name + ": unknown node " + e.Name);
        }
    }
}
