/*
 * Contract for writing namespaced, versioned XML to an output stream.
 */
using System.IO;

namespace Lormevex.Core.Xml
{
    internal interface IXmlWriter
    {
       string Namespace { get; }

       int Version { get; }

       void WriteXml(Stream outputStream);
    }
}
