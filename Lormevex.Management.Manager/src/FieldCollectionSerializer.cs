using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Lormevex.Management.Manager {
    /// <summary>
    /// Named text fields kept as XML: &lt;Fields&gt;&lt;Field Name="..." Value="..." /&gt;&lt;/Fields&gt;.
    /// </summary>
    class FieldCollectionSerializer {
        readonly Dictionary<string, string> _fields = new Dictionary<string, string>();

        /// <summary>
        /// Replaces the fields with those of the given XML.
        /// </summary>
        public void Parse(string xml) {
            _fields.Clear();
            foreach (var field in XElement.Parse(xml).Elements("Field")) {
                _fields[(string)field.Attribute("Name")] = (string)field.Attribute("Value");
            }
        }

        /// <summary>
        /// Returns the value of the field, or null when it is not set.
        /// </summary>
        public string GetFieldValue(string fieldName) {
            string value;
            return (_fields.TryGetValue(fieldName, out value) ? value : null);
        }

        /// <summary>
        /// Sets the field; a null value removes it.
        /// </summary>
        public void SetFieldValue(string fieldName, string fieldValue) {
            if (fieldValue == null) _fields.Remove(fieldName);
            else _fields[fieldName] = fieldValue;
        }

        public override string ToString() {
            return (new XElement("Fields",
                _fields.Select(f => new XElement("Field", new XAttribute("Name", f.Key), new XAttribute("Value", f.Value)))).ToString());
        }
    }
}
