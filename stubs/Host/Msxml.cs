// Stand-in for the MSXML2 COM type library that the host uses to hand XML settings to its controls:
// the DOM interfaces the code calls, wrapping System.Xml.
namespace MSXML2
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;

    public interface IXMLDOMNode
    {
        string nodeName { get; }
        string baseName { get; }
        string xml { get; }
        IXMLDOMNodeList childNodes { get; }
        IXMLDOMNamedNodeMap attributes { get; }
        IXMLDOMDocument ownerDocument { get; }
        IXMLDOMNode firstChild { get; }
        IXMLDOMNode appendChild(IXMLDOMNode newChild);
        IXMLDOMNode removeChild(IXMLDOMNode childNode);
    }

    public interface IXMLDOMElement : IXMLDOMNode
    {
        object getAttribute(string name);
        void setAttribute(string name, object value);
    }

    public interface IXMLDOMAttribute : IXMLDOMNode
    {
        object value { get; }
    }

    public interface IXMLDOMDocument : IXMLDOMNode
    {
        IXMLDOMElement documentElement { get; }
        IXMLDOMElement createElement(string tagName);
        void loadXML(string xml);
    }

    public interface IXMLDOMNodeList : IEnumerable
    {
        int length { get; }
    }

    public interface IXMLDOMNamedNodeMap : IEnumerable
    {
        int length { get; }
    }

    public class DOMNode : IXMLDOMNode, IXMLDOMElement, IXMLDOMAttribute
    {
        internal DOMNode(XmlNode node)
        {
            Node = node;
        }

        public XmlNode Node { get; }

        public string nodeName => Node.Name;
        public string baseName => Node.LocalName;
        public string xml => Node.OuterXml;
        public object value => Node.Value;
        public IXMLDOMNodeList childNodes => new NodeList(Node.ChildNodes);
        public IXMLDOMNamedNodeMap attributes => Node.Attributes == null ? null : new NodeList(Node.Attributes);
        /// <summary>
        /// The document node gives itself as its own owner here, whereas MSXML, like the DOM, gives
        /// null for a document.
        /// </summary>
        public IXMLDOMDocument ownerDocument => (IXMLDOMDocument)Wrap(Node.OwnerDocument ?? (XmlDocument)Node);
        public IXMLDOMNode firstChild => Wrap(Node.FirstChild);

        public IXMLDOMNode appendChild(IXMLDOMNode newChild)
        {
            Node.AppendChild(((DOMNode)newChild).Node);
            return newChild;
        }

        public IXMLDOMNode removeChild(IXMLDOMNode childNode)
        {
            Node.RemoveChild(childNode is PlainNode ? ((PlainNode)childNode).Inner.Node : ((DOMNode)childNode).Node);
            return childNode;
        }

        public object getAttribute(string name)
        {
            XmlAttribute attribute = ((XmlElement)Node).GetAttributeNode(name);
            return attribute == null ? null : attribute.Value;
        }

        public void setAttribute(string name, object value)
        {
            ((XmlElement)Node).SetAttribute(name, System.Convert.ToString(value));
        }

        /// <summary>
        /// Elements and attributes are wrapped as what they are; other nodes only as IXMLDOMNode.
        /// </summary>
        internal static IXMLDOMNode Wrap(XmlNode node)
        {
            if (node == null)
            {
                return null;
            }
            if (node is XmlDocument)
            {
                return new DOMDocument((XmlDocument)node);
            }
            if (node is XmlElement || node is XmlAttribute)
            {
                return new DOMNode(node);
            }
            return new PlainNode(node);
        }
    }

    internal class PlainNode : IXMLDOMNode
    {
        private readonly DOMNode _Inner;

        internal PlainNode(XmlNode node)
        {
            _Inner = new DOMNode(node);
        }

        internal DOMNode Inner => _Inner;

        public string nodeName => _Inner.nodeName;
        public string baseName => _Inner.baseName;
        public string xml => _Inner.xml;
        public IXMLDOMNodeList childNodes => _Inner.childNodes;
        public IXMLDOMNamedNodeMap attributes => _Inner.attributes;
        public IXMLDOMDocument ownerDocument => _Inner.ownerDocument;
        public IXMLDOMNode firstChild => _Inner.firstChild;

        public IXMLDOMNode appendChild(IXMLDOMNode newChild)
        {
            return _Inner.appendChild(newChild);
        }

        public IXMLDOMNode removeChild(IXMLDOMNode childNode)
        {
            return _Inner.removeChild(childNode);
        }
    }

    internal class NodeList : IXMLDOMNodeList, IXMLDOMNamedNodeMap
    {
        private readonly IEnumerable _Nodes;

        internal NodeList(IEnumerable nodes)
        {
            _Nodes = nodes;
        }

        public int length
        {
            get
            {
                int count = 0;
                foreach (object node in _Nodes)
                {
                    count++;
                }
                return count;
            }
        }

        public IEnumerator GetEnumerator()
        {
            List<IXMLDOMNode> nodes = new List<IXMLDOMNode>();
            foreach (XmlNode node in _Nodes)
            {
                nodes.Add(DOMNode.Wrap(node));
            }
            return nodes.GetEnumerator();
        }
    }

    public class DOMDocument : DOMNode, IXMLDOMDocument
    {
        public DOMDocument()
            : this(new XmlDocument())
        {
        }

        internal DOMDocument(XmlDocument document)
            : base(document)
        {
        }

        public XmlDocument Document => (XmlDocument)Node;

        public IXMLDOMElement documentElement => (IXMLDOMElement)Wrap(Document.DocumentElement);

        public IXMLDOMElement createElement(string tagName)
        {
            return (IXMLDOMElement)Wrap(Document.CreateElement(tagName));
        }

        public void loadXML(string xml)
        {
            // A malformed string throws XmlException here; MSXML's loadXML instead returns false
            // and reports the error through parseError.
            Document.LoadXml(xml);
        }
    }
}
