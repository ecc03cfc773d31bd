// Stand-in for the part of the Silverlight runtime that loads a component's XAML and its resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    /// <summary>
    /// Resolves /Assembly;component/path to the resource embedded under that path.
    /// </summary>
    internal static class ComponentResources
    {
        /// <summary>
        /// XamlLoader.Load parses the bytes that ComponentResources.Load finds for the URI and
        /// fills the component from the root element. Apply and Create then recurse through the
        /// tree, setting attributes first and then turning child elements into content or property
        /// values. Every x:Name is gathered into one dictionary that is handed to SetNameScope. A
        /// repeated name replaces the earlier entry here, whereas Silverlight rejects duplicate
        /// names in one scope.
        /// </summary>
        public static byte[] Load(Uri uri)
        {
            var match = Regex.Match(uri.OriginalString, "^/?([^;/]+);component/(.+)$", RegexOptions.IgnoreCase);
            if (!match.Success)
                throw new ArgumentException("Not a component URI: " + uri.OriginalString);
            var assembly = Assembly.Load(match.Groups[1].Value);
            var name = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => string.Equals(n.Replace('\\', '/'), match.Groups[2].Value, StringComparison.OrdinalIgnoreCase));
            if (name == null)
                throw new FileNotFoundException("No resource for " + uri.OriginalString);
            using (var stream = assembly.GetManifestResourceStream(name))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }

    /// <summary>
    /// Builds a component's tree from its XAML: elements from their xmlns, attributes to properties
    /// or to the component's event handlers, property elements, content and x:Name.
    /// </summary>
    internal static class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] Presentation = { "System.Windows", "System.Windows.Controls", "System.Windows.Shapes", "System.Windows.Media" };

        public static void Load(object component, Uri uri)
        {
            XElement root;
            using (var stream = new MemoryStream(ComponentResources.Load(uri)))
                root = XDocument.Load(stream).Root;
            var names = new Dictionary<string, object>();
            Apply(component, root, component, names);
            var element = component as FrameworkElement;
            if (element != null)
                element.SetNameScope(names);
        }

        private static object Create(XElement element, object component, Dictionary<string, object> names)
        {
            var instance = Activator.CreateInstance(Resolve(element.Name));
            Apply(instance, element, component, names);
            return instance;
        }

        private static Type Resolve(XName name)
        {
            var ns = name.NamespaceName;
            Type type;
            if (ns.StartsWith("clr-namespace:"))
            {
                var parts = ns.Substring(14).Split(';');
                type = Assembly.Load(parts[1].Substring(parts[1].IndexOf('=') + 1)).GetType(parts[0] + "." + name.LocalName);
            }
            else
            {
                type = Presentation.Select(n => typeof(Application).Assembly.GetType(n + "." + name.LocalName)).FirstOrDefault(t => t != null);
            }
            if (type == null)
                throw new InvalidOperationException("Unknown XAML element " + name);
            return type;
        }

        private static void Apply(object instance, XElement element, object component, Dictionary<string, object> names)
        {
            var type = instance.GetType();
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                var local = attribute.Name.LocalName;
                if (attribute.Name.Namespace == X)
                {
                    if (local == "Name")
                    {
                        names[attribute.Value] = instance;
                        var nameProperty = type.GetProperty("Name");
                        if (nameProperty != null && nameProperty.CanWrite)
                            nameProperty.SetValue(instance, attribute.Value);
                    }
                    continue;
                }
                var eventInfo = type.GetEvent(local);
                if (eventInfo != null)
                {
                    var handler = component.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (handler == null)
                        throw new InvalidOperationException("No handler " + attribute.Value + " for " + local);
                    eventInfo.AddEventHandler(instance, Delegate.CreateDelegate(eventInfo.EventHandlerType, component, handler));
                    continue;
                }
                var property = type.GetProperty(local);
                if (property == null)
                    throw new InvalidOperationException("Unknown XAML attribute " + local + " on " + type.Name);
                property.SetValue(instance, Convert(attribute.Value, property.PropertyType));
            }

            foreach (var child in element.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    AddContent(instance, Create(child, component, names));
                    continue;
                }
                var property = type.GetProperty(child.Name.LocalName.Substring(dot + 1));
                if (property == null)
                    throw new InvalidOperationException("Unknown XAML property element " + child.Name.LocalName);
                foreach (var item in child.Elements())
                {
                    var value = Create(item, component, names);
                    var current = property.GetValue(instance);
                    if (current is IDictionary)
                        ((IDictionary)current).Add((string)item.Attribute(X + "Name") ?? (string)item.Attribute(X + "Key"), value);
                    else
                        property.SetValue(instance, value);
                }
            }
        }

        private static void AddContent(object instance, object content)
        {
            if (instance is Panel)
                ((Panel)instance).Children.Add((UIElement)content);
            else if (instance is ContentControl)
                ((ContentControl)instance).Content = content;
            else
                throw new InvalidOperationException(instance.GetType().Name + " takes no content");
        }

        /// <summary>
        /// Text becomes a value only for enums, URIs and types that System.Convert handles.
        /// Silverlight's parser also uses type converters and markup extensions, so a brush name or
        /// a margin it accepts throws here, and a {StaticResource} set on a string property stays
        /// literal text.
        /// </summary>
        private static object Convert(string value, Type type)
        {
            if (type.IsEnum)
                return Enum.Parse(type, value);
            if (type == typeof(Uri))
                return new Uri(value, UriKind.RelativeOrAbsolute);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
