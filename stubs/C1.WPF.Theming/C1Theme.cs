// Stand-in for the theming library's theme base class C1Theme: a resource dictionary that merges a theme's
// embedded XAML (and optional overrides) into itself; holds only the members the theme parts call.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Xml.Linq;
using C1.WPF.Theming.Primitives;

namespace C1.WPF.Theming
{
    /// <summary>
    /// A theme: merged into an element's resources (element.Resources.MergedDictionaries.Add(theme)) it styles the
    /// element's controls.
    /// </summary>
    public class C1Theme : ResourceDictionary
    {
        internal static readonly XNamespace XamlPresentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        internal static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// The generic control styles shared by all themes: no control assembly is merged into this stand-in, so the
        /// document is an empty resource dictionary.
        /// </summary>
        protected static readonly XDocument _c1GenericsMergedDoc = new XDocument(NewDictionary());

        /// <summary>
        /// Loads the theme "themeName" embedded in themeAssembly under the namespace of the same name.
        /// </summary>
        public C1Theme(Assembly themeAssembly, string themeName, Assembly overridesAssembly, string overrides)
            : this(themeAssembly, themeName, themeName, overridesAssembly, overrides)
        {
        }

        /// <summary>
        /// Loads the base theme "baseName" embedded in themeAssembly under C1.WPF.Theming.nsLastName, then the
        /// overrides resource of overridesAssembly, when one is named, on top of it.
        /// </summary>
        public C1Theme(Assembly themeAssembly, string baseName, string nsLastName, Assembly overridesAssembly, string overrides)
        {
            MergedDictionaries.Add(Load(themeAssembly.GetManifestResourceStream(C1ResName(baseName, nsLastName))));
            if (overridesAssembly != null && !string.IsNullOrEmpty(overrides))
            {
                MergedDictionaries.Add(Load(overridesAssembly.GetManifestResourceStream(overrides)));
            }
        }

        /// <summary>
        /// Loads the theme from a stream holding one XAML resource dictionary.
        /// </summary>
        public C1Theme(Stream stream)
        {
            MergedDictionaries.Add(Load(stream));
        }

        /// <summary>
        /// The name of the embedded resource holding a theme.
        /// </summary>
        public static string C1ResName(string themeName, string nsLastName)
        {
            return string.Format("C1.WPF.Theming.{0}.{1}.xaml", nsLastName, themeName);
        }

        /// <summary>
        /// Adds each part's embedded resource dictionary to the session, in order.
        /// </summary>
        protected static void AddParts(MaterialThemingSession session, IEnumerable<C1ThemePart> parts)
        {
            foreach (C1ThemePart part in parts)
            {
                using (Stream stream = part.Assembly.GetManifestResourceStream(part.UriSource))
                {
                    session.Add(XDocument.Load(stream), part.UriSource, "");
                }
            }
        }

        /// <summary>
        /// Merges the session's dictionaries into one XAML resource dictionary stream.
        /// </summary>
        protected static Stream Merge(MaterialThemingSession session)
        {
            var stream = new MemoryStream();
            session.Merge().Save(stream);
            stream.Position = 0;
            return stream;
        }

        internal static XElement NewDictionary()
        {
            return new XElement(XamlPresentation + "ResourceDictionary",
                new XAttribute("xmlns", XamlPresentation.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "x", Xaml.NamespaceName));
        }

        private static ResourceDictionary Load(Stream stream)
        {
            using (stream)
            {
                return (ResourceDictionary)XamlReader.Load(stream);
            }
        }
    }
}
