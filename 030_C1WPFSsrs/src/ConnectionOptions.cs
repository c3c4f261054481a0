using System;
using System.Net;
using System.Security.Principal;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace C1.WPF.Ssrs
{
    /// <summary>
    /// Tunes the options used for <see cref="ConnectionBase"/>.
    /// </summary>
    public class ConnectionOptions
    {
        // Default values.
        private const AuthenticationType DefaultAuthenticationType = AuthenticationType.NTLM;
        /// <summary>
        /// Ten minutes in milliseconds.
        /// </summary>
        private const int DefaultTimeout = 10 * 60 * 1000;

        // Private instance members.
        private NetworkCredential _credential;
        private AuthenticationType _authType = AuthenticationType.NTLM;
        private int _timeout = DefaultTimeout;

        /// <summary>
        /// Initializes a new instance of the ConnectionOptions class.
        /// </summary>
        public ConnectionOptions()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionOptions" /> class.
        /// </summary>
        /// <param name="credential">The credential.</param>
        public ConnectionOptions(NetworkCredential credential)
        {
            _credential = credential;
        }

        /// <summary>
        /// Removes connect info. This method is primarily used for securety stuffs.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void ResetConnectInfo()
        {
            _credential = null;
        }

        /// <summary>
        /// Determines whether connect information should be serialized.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool ShouldSerializeConnectInfo()
        {
            return _credential != null && (!string.IsNullOrEmpty(_credential.UserName) ||
                !string.IsNullOrEmpty(_credential.Password) || !string.IsNullOrEmpty(_credential.Domain));
        }
        /// <summary>
        /// Base64 of UTF-16 text "user\tpassword\tdomain". This is reversible encoding, not
        /// encryption. A tab in any field shifts the split on reading.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public string ConnectInfo
        {
            get
            {
                if (_credential == null)
                {
                    return null;
                }

                string info = string.Format("{0}\t{1}\t{2}", _credential.UserName, _credential.Password, _credential.Domain);
                return System.Convert.ToBase64String(Encoding.Unicode.GetBytes(info));
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _credential = null;
                    return;
                }
                // Any malformed value, such as bad base64 or fewer than three fields, clears the
                // credential instead of throwing.
                try
                {
                    byte[] buffer = System.Convert.FromBase64String(value);
                    string[] t = Encoding.Unicode.GetString(buffer).Split('\t');
                    _credential = new NetworkCredential(t[0], t[1], t[2]);
                }
                catch
                {
                    _credential = null;
                }
            }
        }

        /// <summary>
        /// A domain on its own does not count as credentials.
        /// </summary>
        internal bool HasCredentials
        {
            get
            {
                if (_credential == null
                    || (string.IsNullOrEmpty(_credential.UserName)
                        && string.IsNullOrEmpty(_credential.Password)))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Determines whether properties of ConnectionOptions should be serialized..
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerialize()
        {
            return _authType != DefaultAuthenticationType ||
                _timeout != DefaultTimeout || ShouldSerializeConnectInfo();
        }

        /// <summary>
        /// The type of authentication to use when connecting to the report server.
        /// Default value = NTLM
        /// </summary>
        [DefaultValue(DefaultAuthenticationType)]
        public AuthenticationType AuthenticationType
        {
            get
            {
                return _authType;
            }
            set
            {
                _authType = value;
            }
        }

        /// <summary>
        /// The number of milliseconds to be used for all service communication functions.
        /// Default value = 600000.
        /// </summary>
        public int Timeout
        {
            get
            {
                return _timeout;
            }
            set
            {
                _timeout = value;
            }
        }

        /// <summary>
        /// The credential to use when connecting to a report server.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [TypeConverter(typeof(NetworkCredentialTypeConverter))]
        public NetworkCredential Credential
        {
            get
            {
                return _credential;
            }
            set
            {
                _credential = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public class NetworkCredentialTypeConverter : TypeConverter
        {
            public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
            {
                if (type == typeof(string))
                {
                    return true;
                }
                return base.CanConvertTo(context, type);
            }

            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type type)
            {
                if (type == typeof(string))
                {
                    NetworkCredential credential = (NetworkCredential)value;
                    if (credential == null || string.IsNullOrEmpty(credential.UserName))
                    {
                        return string.Empty;
                    }
                    if (!string.IsNullOrEmpty(credential.Domain))
                    {
                        return credential.Domain + "\\" + credential.UserName;
                    }
                    return credential.UserName;
                }
                return base.ConvertTo(context, culture, value, type);
            }
        }
    }
}
