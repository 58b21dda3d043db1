// Stand-in for Android.Util: the attributes of one layout element, and the display metrics.
using System.Linq;
using System.Xml.Linq;

namespace Android.Util
{
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceURI, string name);
    }

    /// <summary>The attributes of a layout element, by local name whatever their namespace.</summary>
    public class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        readonly XElement element;

        public XmlAttributeSet(XElement element) { this.element = element; }

        public string GetAttributeValue(string namespaceURI, string name)
        {
            XAttribute attribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
            return attribute == null ? null : attribute.Value;
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels;
        public int HeightPixels;
    }
}
