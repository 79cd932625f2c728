#region Using directives
using System.Collections.Generic;
using System.Xml;
using ZallaLio.WebDAV.Property;

#endregion

namespace ZallaLio.WebDAV {
    /// <summary>
    /// A WebDAV Property that can be returned in the DAV service
    /// </summary>
    public class WebDAVProperty {
        /// <summary>
        /// The sub properties of this property
        /// </summary>
        /// <remarks>Only a few properties would have sub properties</remarks>
        public WebDAVPropertyCollection SubProperties {
            get {
                return _subProperties;
            }
        }

        #region "Properties"
        /// <summary>
        /// Name of the property
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The (X)Namespace of the property
        /// </summary>
        public string Namespace { get; set; }

        /// <summary>
        /// The value of the property
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Determines whether the property is modifyable
        /// </summary>
        public bool Protected { get; set; }

        /// <summary>
        /// Determines whether the property should be returned in "allprops" responses
        /// </summary>
        public bool VisibleInAllProps { get; set; }
        #endregion

        #region "Attributes"
        /// <summary>
        /// Gets a dictionary of the attributes of this property
        /// </summary>
        public Dictionary<string, string> Attributes {
            get {
                return _attributes;
            }
        }
        #endregion

        #region "Constructors"
        /// <summary>
        /// Constructor for a WebDAVProperty
        /// </summary>
        public WebDAVProperty(string Name, string Namespace, string Value) {
            Protected = false;
            this.Name = Name;
            this.Namespace = Namespace;
            this.Value = Value;
        }

        private WebDAVPropertyCollection _subProperties = new WebDAVPropertyCollection();
        public Dictionary<string, string> _attributes = new Dictionary<string, string>();
        #endregion

        #region "Methods"
        /// <summary>
        ///  Gets the string format of this property
        /// </summary>
        public override string ToString() {
            return string.Format("{0}{1} = {2}", Namespace, Name, Value);
        }

        public void ToXML(XmlTextWriter writer, bool nameOnly) {
            // The nameOnly flag is not read; this overload always writes an empty element with no
            // attributes, value or sub properties, which is what a property-names listing needs.
            writer.WriteElementString(Types.Namespaces.GetPrefix(Namespace), Name, Namespace, "");
        }

        /// <summary>
        /// Writes the property in XML format
        /// </summary>
        /// <param name="writer">The XmlTextWriter to write to</param>
        public void ToXML(XmlTextWriter writer) {
            // GetPrefix returns an empty prefix for any namespace it does not know, so such a
            // property is written with the namespace but without a prefix.
            writer.WriteStartElement(Types.Namespaces.GetPrefix(this.Namespace), this.Name, this.Namespace);
            foreach (string sKey in this.Attributes.Keys) {
                writer.WriteAttributeString(sKey, this.Attributes[sKey]);
            }
            // An empty or null value writes no text, so the element stays empty unless it has sub
            // properties.
            if (Value.HasValue()) {
                writer.WriteString(Value);
            }
            // Sub properties are written recursively inside this element, so nesting in the
            // collection maps directly to nesting in the XML.
            foreach (WebDAVProperty prop in this.SubProperties) {
                prop.ToXML(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Clones this instance of a WebDAV property
        /// </summary>
        public WebDAVProperty Clone() {
            // MemberwiseClone copies the collection and dictionary references, so both are
            // replaced below; otherwise the copy and the original would share and change the same
            // sub properties and attributes.
            WebDAVProperty Copy = (WebDAVProperty)this.MemberwiseClone();
            // The sub properties are cloned through the collection's own Clone, so how deep that
            // copy goes depends on WebDAVPropertyCollection.
            Copy._subProperties = this.SubProperties.Clone();
            Copy._attributes = new Dictionary<string, string>(this.Attributes);
            return Copy;
        }
        #endregion
    }


}
