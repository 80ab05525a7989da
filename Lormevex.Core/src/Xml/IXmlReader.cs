/*
 * Contract for validating and reading XML from an input stream.
 */
using System.IO;

namespace Lormevex.Core.Xml
{
    internal interface IXmlReader
    {
        string Namespace { get; }

        bool ValidateXml(Stream inputStream);
        void ReadXml(Stream  inputStream);
    }
}
