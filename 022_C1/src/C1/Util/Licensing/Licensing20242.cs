/*
 * Defines two metadata attributes that only keep the strings passed to their constructors and
 * return them through read-only properties, with no validation or other logic.
 */
using System;
using System.Reflection;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Threading;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using Microsoft.Win32;
using System.Collections.Concurrent;
using System.Web;
using System.Web.SessionState;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.CompilerServices;
using C1.Util.Licensing;
using System.Linq;


namespace C1.Util.Licensing
{
    /// <summary>
    /// It can be placed on any target, but only once per target because AllowMultiple is left at
    /// its default of false, and derived classes do not inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    internal sealed class C1AboutNameAttribute : Attribute
    {
        private string _aboutName;

        public C1AboutNameAttribute(string aboutName)
        {
            _aboutName = aboutName;
        }

        public string AboutName { get { return _aboutName; } }
    }

    /// <summary>
    /// AllowMultiple lets one assembly or class carry several code and GUID pairs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    internal sealed class C1ProductInfoAttribute : Attribute
    {
        private string _productCode;
        private string _productGUID;

        /// <summary>
        /// Both values are stored exactly as given, including null.
        /// </summary>
        public C1ProductInfoAttribute(string productCode, string productGUID) 
        {
            _productCode = productCode;
            _productGUID = productGUID;
        }

        public string ProductCode { get { return _productCode; } }
        public string ProductGUID { get { return _productGUID; } }
    }
}
