using System;
using System.Collections.Generic;
using System.Xml;

namespace EvbeDex.Common.XmlParser
{
    /// <summary>
    /// Walks an XmlTextReader and hands each start element to an element delegate and each value
    /// (the text of an element, or an empty element the delegate did not consume) to a value
    /// delegate.
    /// </summary>
    public class DelegatedXmlParser
    {
        private Action<string, string, string> _value;
        private Func<XmlTextReader, bool> _element;

        /// <summary>
        /// The element delegate returns true when it has already moved the reader itself.
        /// </summary>
        public DelegatedXmlParser(Func<XmlTextReader, bool> element) : this(null, element) { }

        public DelegatedXmlParser(Action<string, string, string> value) : this(value, null) { }

        public DelegatedXmlParser(Action<string, string, string> value, Func<XmlTextReader, bool> element)
        {
            _value = value;
            _element = element;
        }

        /// <summary>
        /// Parses to the end of the document.
        /// </summary>
        public void Parse(XmlTextReader reader)
        {
            Run(reader, null, 0, new List<KeyValuePair<string, string>>());
        }

        /// <summary>
        /// Parses the children of the element the reader is on, and leaves the reader on the end
        /// tag whose local or qualified name is tag. An empty element has no children: it returns
        /// at once.
        /// </summary>
        public void ParseUntil(XmlTextReader reader, string tag)
        {
            if (reader.NodeType == XmlNodeType.Element && reader.IsEmptyElement)
                return;

            var open = new List<KeyValuePair<string, string>>();
            open.Add(new KeyValuePair<string, string>(reader.LocalName, reader.NamespaceURI));
            Run(reader, tag, reader.Depth, open);
        }

        /// <summary>
        /// open holds the local name and namespace of each open element, the innermost last.
        /// </summary>
        private void Run(XmlTextReader reader, string tag, int depth, List<KeyValuePair<string, string>> open)
        {
            bool readOn = true;
            while (true)
            {
                if (readOn && !reader.Read())
                    return;
                if (reader.ReadState != ReadState.Interactive)
                    return;
                readOn = true;

                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        while (open.Count > reader.Depth - depth)
                            open.RemoveAt(open.Count - 1);
                        string localName = reader.LocalName;
                        string ns = reader.NamespaceURI;
                        bool empty = reader.IsEmptyElement;
                        int elementDepth = reader.Depth;
                        if (_element != null && _element(reader))
                        {
                            // The delegate has moved the reader: look at the node it is on now.
                            readOn = false;
                            break;
                        }
                        if (reader.Depth != elementDepth || reader.NodeType != XmlNodeType.Element)
                            break; // the delegate read the element through to its end
                        if (empty)
                        {
                            if (_value != null)
                                _value(localName, ns, "");
                        }
                        else
                        {
                            open.Add(new KeyValuePair<string, string>(localName, ns));
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (tag != null && reader.Depth == depth && (reader.LocalName == tag || reader.Name == tag))
                            return;
                        while (open.Count > 0 && open.Count > reader.Depth - depth)
                            open.RemoveAt(open.Count - 1);
                        break;
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                        if (_value != null)
                        {
                            var inner = open.Count > 0 ? open[open.Count - 1] : new KeyValuePair<string, string>(reader.LocalName, reader.NamespaceURI);
                            _value(inner.Key, inner.Value, reader.Value);
                        }
                        break;
                }
            }
        }
    }
}
