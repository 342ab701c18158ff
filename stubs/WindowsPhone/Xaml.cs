// Stand-in for the Silverlight XAML parser behind Application.LoadComponent. What it does not have
// (an element type, a property, a value it can't convert, a markup extension) is skipped with
// everything under it.
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    internal static class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        internal static XElement Read(Assembly assembly, string path)
        {
            using Stream stream = assembly.GetManifestResourceStream(path);
            return XElement.Load(stream);
        }

        // The URI has the form /Assembly;component/File.xaml; its root element is the component itself
        internal static void Load(object component, Uri uri)
        {
            string[] parts = uri.OriginalString.TrimStart('/').Split(";component/");
            Fill(component, Read(Assembly.Load(parts[0]), parts[1]), component);
        }

        static void Fill(object target, XElement element, object component)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name == X + "Name" || attribute.Name == "Name")
                {
                    (component as FrameworkElement)?.Names[attribute.Value] = target;
                }
                else if (attribute.Name.Namespace == XNamespace.None)
                {
                    EventInfo info = target.GetType().GetEvent(name);
                    if (info != null)
                    {
                        info.AddEventHandler(target, Delegate.CreateDelegate(info.EventHandlerType, component, attribute.Value));
                    }
                    else
                    {
                        Set(target, target.GetType().GetProperty(name), attribute.Value);
                    }
                }
            }
            foreach (XElement child in element.Elements())
            {
                // Owner.Property puts its children into that property; other children go into
                // Children, Items or Content
                string name = child.Name.LocalName;
                bool isProperty = name.Contains('.');
                PropertyInfo property = isProperty
                    ? target.GetType().GetProperty(name.Substring(name.IndexOf('.') + 1))
                    : new[] { "Children", "Items", "Content" }.Select(target.GetType().GetProperty).FirstOrDefault(p => p != null);
                foreach (XElement item in isProperty ? child.Elements() : new[] { child })
                {
                    object value = Create(item, component);
                    if (value == null || property == null)
                    {
                        continue;
                    }
                    object current = property.GetValue(target);
                    if (current is IDictionary dictionary)
                    {
                        dictionary[(string)item.Attribute(X + "Key") ?? (string)item.Attribute(X + "Name")] = value;
                    }
                    else if (current is IList list)
                    {
                        list.Add(value);
                    }
                    else
                    {
                        property.SetValue(target, value);
                    }
                }
            }
        }

        // The default namespace maps to System.Windows.*, clr-namespace:NS to NS
        static object Create(XElement element, object component)
        {
            string ns = element.Name.NamespaceName;
            string clr = ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] : null;
            Type type = typeof(XamlLoader).Assembly.GetExportedTypes().Append(typeof(string)).FirstOrDefault(t =>
                t.Name == element.Name.LocalName && (clr == null ? t.Namespace.StartsWith("System.Windows") : t.Namespace == clr));
            if (type == null || type == typeof(string))
            {
                return type == null ? null : element.Value;
            }
            object value = Activator.CreateInstance(type);
            Fill(value, element, component);
            return value;
        }

        static void Set(object target, PropertyInfo property, string text)
        {
            if (property == null || !property.CanWrite || text.StartsWith("{"))
            {
                return;
            }
            Type type = property.PropertyType;
            try
            {
                property.SetValue(target, type == typeof(string) || type == typeof(object) ? text
                    : type.IsEnum ? Enum.Parse(type, text)
                    : type == typeof(Uri) ? new Uri(text, UriKind.RelativeOrAbsolute)
                    : Convert.ChangeType(text, type, CultureInfo.InvariantCulture));
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is ArgumentException)
            {
            }
        }
    }
}
