// Stand-in for the theming library's merge session: collects XAML resource dictionaries and merges them into one,
// a later entry replacing an earlier one with the same key.
using System.Collections.Generic;
using System.Xml.Linq;

namespace C1.WPF.Theming.Primitives
{
    public class MaterialThemingSession
    {
        private readonly List<XDocument> _documents = new List<XDocument>();
        private readonly List<string> _prefixes = new List<string>();

        public MaterialThemingSession(string themeName)
        {
        }

        /// <summary>
        /// Adds a dictionary; a non-empty keyPrefix is put before each of its keys.
        /// </summary>
        public void Add(XDocument document, string name, string keyPrefix)
        {
            _documents.Add(document);
            _prefixes.Add(keyPrefix ?? "");
        }

        internal XDocument Merge()
        {
            XElement root = C1Theme.NewDictionary();
            var byKey = new Dictionary<string, XElement>();
            for (int i = 0; i < _documents.Count; i++)
            {
                foreach (XElement entry in _documents[i].Root.Elements())
                {
                    XElement copy = new XElement(entry);
                    XAttribute key = copy.Attribute(C1Theme.Xaml + "Key");
                    if (key != null)
                    {
                        key.Value = _prefixes[i] + key.Value;
                        XElement earlier;
                        if (byKey.TryGetValue(key.Value, out earlier))
                        {
                            earlier.Remove();
                        }
                        byKey[key.Value] = copy;
                    }
                    root.Add(copy);
                }
            }
            return new XDocument(root);
        }
    }
}
