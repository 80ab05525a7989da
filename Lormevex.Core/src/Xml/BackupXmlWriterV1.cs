/*
 * Reports a fixed XML format version of 1 for backup writing.
 */
namespace Lormevex.Core.Xml
{
    internal class BackupXmlWriterV1
    {
        public int Version
        {
            get { return 1; }
        }
    }
}
