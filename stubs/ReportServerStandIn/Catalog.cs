// Stand-in for the report server (a whole server, not rebuilt): its catalog, a folder whose
// sub-folders are folders, whose *.rdl files are reports and whose other files are resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using C1.WPF.ImportServices.ReportingServiceWPF;
using Execution = C1.WPF.ImportServices.ReportExecutionWPF;

namespace ReportServerStandIn
{
    internal class Catalog
    {
        private const string ReportExtension = ".rdl";
        private readonly string _root;

        public Catalog(string root)
        {
            _root = Path.GetFullPath(root);
        }

        /// <summary>
        /// Maps a catalog path ("/Sales/Q1") to the file system path below the root, refusing any
        /// path that leaves the root.
        /// </summary>
        private string ToFileSystem(string itemPath)
        {
            string relative = (itemPath ?? string.Empty).Trim('/').Replace('/', Path.DirectorySeparatorChar);
            string full = Path.GetFullPath(Path.Combine(_root, relative));
            if (!full.StartsWith(_root, StringComparison.Ordinal))
                throw new ServerFault("rsItemNotFound", "The item '" + itemPath + "' cannot be found.");
            return full;
        }

        private string ToItemPath(string fileSystemPath)
        {
            string relative = fileSystemPath.Substring(_root.Length).Replace(Path.DirectorySeparatorChar, '/');
            if (relative.EndsWith(ReportExtension, StringComparison.OrdinalIgnoreCase))
                relative = relative.Substring(0, relative.Length - ReportExtension.Length);
            return relative.StartsWith("/") ? relative : "/" + relative;
        }

        public ItemTypeEnum GetItemType(string itemPath)
        {
            string fs = ToFileSystem(itemPath);
            if (Directory.Exists(fs))
                return ItemTypeEnum.Folder;
            if (File.Exists(fs + ReportExtension))
                return ItemTypeEnum.Report;
            if (File.Exists(fs))
                return ItemTypeEnum.Resource;
            return ItemTypeEnum.Unknown;
        }

        public CatalogItem[] ListChildren(string itemPath, bool recursive)
        {
            string fs = ToFileSystem(itemPath);
            if (!Directory.Exists(fs))
                throw new ServerFault("rsItemNotFound", "The item '" + itemPath + "' cannot be found.");
            List<CatalogItem> items = new List<CatalogItem>();
            AddChildren(fs, recursive, items);
            return items.ToArray();
        }

        private void AddChildren(string folder, bool recursive, List<CatalogItem> items)
        {
            foreach (string dir in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal))
            {
                // Only the name, path and type are filled in here. The real catalog also returns
                // fields such as the item's ID, size and creation and modification dates, which
                // stay unset in these items.
                items.Add(new CatalogItem { Name = Path.GetFileName(dir), Path = ToItemPath(dir), Type = ItemTypeEnum.Folder });
                if (recursive)
                    AddChildren(dir, true, items);
            }
            foreach (string file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
            {
                bool isReport = file.EndsWith(ReportExtension, StringComparison.OrdinalIgnoreCase);
                // Every file that is not .rdl is listed as a resource, including data source
                // files. The real catalog also has other item types, such as data sources and
                // linked reports, that this catalog never returns.
                items.Add(new CatalogItem
                {
                    Name = isReport ? Path.GetFileNameWithoutExtension(file) : Path.GetFileName(file),
                    Path = ToItemPath(file),
                    Type = isReport ? ItemTypeEnum.Report : ItemTypeEnum.Resource,
                });
            }
        }

        /// <summary>
        /// Reads the definition of a report: its parameters, page settings and sections.
        /// </summary>
        public ReportDefinition LoadReport(string itemPath)
        {
            string fs = ToFileSystem(itemPath) + ReportExtension;
            if (!File.Exists(fs))
                throw new ServerFault("rsItemNotFound", "The item '" + itemPath + "' cannot be found.");
            return new ReportDefinition(ToItemPath(fs), XDocument.Load(fs).Root);
        }
    }

    /// <summary>
    /// What the stand-in takes from a report definition (RDL): the report parameters, the page
    /// size and margins in millimetres, and one page for each report section, with the items on it.
    /// </summary>
    internal class ReportDefinition
    {
        public readonly string Path;
        public readonly string Name;
        public readonly List<ReportParameter> Parameters = new List<ReportParameter>();
        public readonly Execution.PageSettings PageSettings;
        public readonly int PageCount;
        private readonly XElement[] _pages;

        public ReportDefinition(string path, XElement report)
        {
            Path = path;
            Name = path.Substring(path.LastIndexOf('/') + 1);
            foreach (XElement p in Elements(report, "ReportParameters", "ReportParameter"))
            {
                Parameters.Add(new ReportParameter
                {
                    Name = (string)p.Attribute("Name"),
                    Type = ParseEnum(Value(p, "DataType"), ParameterTypeEnum.String),
                    TypeSpecified = true,
                    Prompt = Value(p, "Prompt"),
                    PromptUser = true,
                    PromptUserSpecified = true,
                    Nullable = Value(p, "Nullable") == "true",
                    NullableSpecified = true,
                    AllowBlank = Value(p, "AllowBlank") == "true",
                    AllowBlankSpecified = true,
                    MultiValue = Value(p, "MultiValue") == "true",
                    MultiValueSpecified = true,
                    DefaultValues = Elements(p, "DefaultValue", "Values", "Value").Select(v => v.Value).ToArray(),
                    ValidValues = Elements(p, "ValidValues", "ParameterValues", "ParameterValue")
                        .Select(v => new ValidValue { Value = Value(v, "Value"), Label = Value(v, "Label") ?? Value(v, "Value") })
                        .ToArray(),
                });
            }
            XElement page = report.Descendants().FirstOrDefault(e => e.Name.LocalName == "Page");
            PageSettings = new Execution.PageSettings
            {
                PaperSize = new Execution.ReportPaperSize
                {
                    Width = Millimetres(Value(page, "PageWidth"), 215.9),
                    Height = Millimetres(Value(page, "PageHeight"), 279.4),
                },
                Margins = new Execution.ReportMargins
                {
                    Left = Millimetres(Value(page, "LeftMargin"), 0),
                    Top = Millimetres(Value(page, "TopMargin"), 0),
                    Right = Millimetres(Value(page, "RightMargin"), 0),
                    Bottom = Millimetres(Value(page, "BottomMargin"), 0),
                },
            };
            _pages = report.Descendants().Where(e => e.Name.LocalName == "ReportSection").DefaultIfEmpty(report).ToArray();
            PageCount = _pages.Length;
        }

        /// <summary>
        /// The first element of the pages that matches, and the page (one-based) holding it; null
        /// and page 0 when none does.
        /// </summary>
        public XElement Find(Func<XElement, bool> match, out int page)
        {
            for (page = 1; page <= _pages.Length; page++)
            {
                XElement found = _pages[page - 1].Descendants().FirstOrDefault(match);
                if (found != null)
                    return found;
            }
            page = 0;
            return null;
        }

        private static IEnumerable<XElement> Elements(XElement e, params string[] names)
        {
            IEnumerable<XElement> r = new[] { e };
            foreach (string name in names)
                r = r.SelectMany(x => x.Elements().Where(c => c.Name.LocalName == name));
            return r;
        }

        private static string Value(XElement e, string name)
        {
            XElement c = e == null ? null : e.Elements().FirstOrDefault(x => x.Name.LocalName == name);
            return c == null ? null : c.Value;
        }

        private static T ParseEnum<T>(string s, T def) where T : struct
        {
            T v;
            return s != null && Enum.TryParse(s, true, out v) ? v : def;
        }

        /// <summary>
        /// Converts an RDL size ("8.5in", "21cm", "12pt") to millimetres.
        /// </summary>
        private static double Millimetres(string size, double def)
        {
            if (string.IsNullOrEmpty(size) || size.Length < 3)
                return def;
            double v;
            if (!double.TryParse(size.Substring(0, size.Length - 2), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                return def;
            switch (size.Substring(size.Length - 2))
            {
                case "in": return v * 25.4;
                case "cm": return v * 10;
                case "mm": return v;
                case "pt": return v * 25.4 / 72;
                case "pc": return v * 25.4 / 6;
                default: return def;
            }
        }
    }
}
