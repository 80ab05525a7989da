/*
 * Reports a fixed XML format version of 1 for schema writing.
 */
namespace Lormevex.Core.Xml
{
    internal class SchemaXmlWriterV1
    {
        public int Version
        {
            get { return 1; }
        }
    }
}
