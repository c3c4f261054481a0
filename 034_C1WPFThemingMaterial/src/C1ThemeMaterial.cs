using C1.WPF.Theming;
using C1.WPF.Theming.Primitives;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace C1.WPF.Theming.Material
{
    /// <summary>
    /// Material theme.
    /// </summary>
    public class C1ThemeMaterial : C1Theme
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ThemeMaterial"/> class.
        /// </summary>
        public C1ThemeMaterial() : this(typeof(C1ThemeMaterial).Assembly, "Material", "Material") { }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ThemeMaterial"/> class.
        /// </summary>
        public C1ThemeMaterial(Assembly resAssembly, string themeName, string nsLastName)
            : base(GetMergedStream(resAssembly, C1Theme.C1ResName(themeName, nsLastName)))
        {
        }

        /// <summary>
        /// Gets the stream of combined theme.
        /// </summary>
        /// <param name="resAssembly">
        /// The assembly in which the controls are
        /// </param>
        /// <param name="resourceRoot">
        /// Root name of the resource.
        /// </param>
        private static Stream GetMergedStream(Assembly resAssembly, string resourceRoot)
        {
            // Both lists start empty; this overload only ever fills After.
            C1ThemeParts themeParts = new C1ThemeParts()
            {
                After = new List<C1ThemePart>(),
                Before = new List<C1ThemePart>()
            };
            // With a null assembly, After stays empty and the theme holds only the generic styles.
            if (resAssembly != null)
                themeParts.After.Add(new C1ThemePart() { Assembly = resAssembly, UriSource = resourceRoot });
            return GetMergedStream(themeParts);
        }

        private static Stream GetMergedStream(C1ThemeParts themeParts)
        {
            // Parts are added to the session in the order they should merge, and Merge turns them
            // into the single stream the base theme applies.
            MaterialThemingSession mergeSession = new MaterialThemingSession("Material");
            AddParts(mergeSession, themeParts.Before);

            // The shared generic control styles sit between the Before and After parts, so the
            // program's own resources in After are merged after them.
            mergeSession.Add(C1Theme._c1GenericsMergedDoc, string.Format("{0}.{1}", typeof(C1Theme).Name, "MergedC1Assemblies"), "");
            AddParts(mergeSession, themeParts.After);
            return Merge(mergeSession);
        }
    }
}
