/*
 * Base for clients that call the report server's SOAP services over WCF, holding the server URL,
 * the ConnectionOptions and an optional language. SetConnectionOptions must run before
 * CreateBinding or OnProcessClientCredentials, since both read the stored options. Those two then
 * agree on authentication: the binding picks the HTTP credential type, and the credential method
 * fills in the matching user name and password or Windows credential. Each call gets an
 * Accept-Language header set inside an OperationContextScope, through OnOperationContextChanged or
 * WCFApply. The same effective language drives conversion of report parameter values to and from
 * strings, and static helpers classify WCF faults and join URL parts.
 */
using C1.WPF.ImportServices.ReportExecutionWPF;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace C1.WPF.Ssrs
{
    public abstract class ConnectionBase : IDisposable
    {
        /// <summary>
        /// ReportService2005.asmx.
        /// </summary>
        internal const string RS = "ReportService2005.asmx";

        /// <summary>
        /// ReportExecution2005.asmx.
        /// </summary>
        internal const string RE = "ReportExecution2005.asmx";

        /// <summary>
        /// AltDirectorySeparator.
        /// </summary>
        public static readonly string AltDirectorySeparator = new string(Path.AltDirectorySeparatorChar, 1);

        // Private instance members.
        private string _reportServer;
        /// <summary>
        /// Stays null until SetConnectionOptions is called; every member that reads it needs that
        /// call first.
        /// </summary>
        private ConnectionOptions _options;
        /// <summary>
        /// Null means follow the calling thread's UI culture; see EffectiveLanguage.
        /// </summary>
        private CultureInfo _language;

        #region Constructor and destructor.

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConnectionBase()
        {
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~ConnectionBase()
        {
            // Runs the virtual Dispose, so a derived override also runs on the finalizer thread
            // and must cope with being called again after an explicit Dispose.
            Dispose();
        }

        #endregion.

        #region Internal.

        /// <summary>
        /// Builds a BasicHttpBinding for the given service URL: the scheme picks the security mode,
        /// and the options pick the credential type and timeouts.
        /// </summary>
        internal System.ServiceModel.Channels.Binding CreateBinding(string url)
        {
            System.ServiceModel.BasicHttpBinding binding = new System.ServiceModel.BasicHttpBinding();
            // Only an https: prefix, in any case, gets full transport security; every other URL,
            // such as http:, sends credentials over plain HTTP via TransportCredentialOnly.
            if (url.StartsWith("https:", StringComparison.OrdinalIgnoreCase))
            {
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
            }
            else
            {
                binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
            }
            // Must match OnProcessClientCredentials: Basic pairs with a user name and password,
            // and the other types pair with the Windows credential.
            switch (_options.AuthenticationType)
            {
                case AuthenticationType.NTLM:
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Ntlm;
                    break;
                case AuthenticationType.Basic:
                    // Basic without a user name or password falls back to no client credential, so
                    // requests go out anonymously.
                    if (_options.HasCredentials)
                    {
                        binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
                    }
                    else
                    {
                        binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                    }
                    break;
                default:
                    // Any type other than NTLM and Basic negotiates Windows authentication.
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
                    break;
            }
            // Lifts WCF's 64 KB default so large responses are not rejected; both values must
            // agree because buffered transfer requires MaxBufferSize to equal
            // MaxReceivedMessageSize.
            binding.MaxBufferSize = int.MaxValue;
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.AllowCookies = true;
            // Timeout is in milliseconds, so the default of 600000 becomes a TimeSpan of 10
            // minutes, shared by all four timeouts.
            binding.CloseTimeout = new TimeSpan(0, 0, 0, 0, _options.Timeout);
            binding.OpenTimeout = binding.CloseTimeout;
            binding.SendTimeout = binding.CloseTimeout;
            binding.ReceiveTimeout = binding.CloseTimeout;
            return binding;
        }

        /// <summary>
        /// Fills a channel's client credentials from the options, matching the credential type
        /// CreateBinding chose.
        /// </summary>
        internal void OnProcessClientCredentials(ClientCredentials credentials)
        {
            if (_options.AuthenticationType == AuthenticationType.Basic)
            {
                if (_options.HasCredentials)
                {
                    if (string.IsNullOrEmpty(_options.Credential.Domain))
                    {
                        credentials.UserName.UserName = _options.Credential.UserName;
                    }
                    else
                    {
                        credentials.UserName.UserName = _options.Credential.Domain + "\\" + _options.Credential.UserName;
                    }
                    credentials.UserName.Password = _options.Credential.Password;
                }
            }
            else
            {
                // For NTLM and Windows a null credential leaves WCF's default Windows credential
                // in place.
                if (_options.Credential != null)
                {
                    credentials.Windows.ClientCredential = _options.Credential;
                }
            }
            // Set in every mode, so under Windows authentication the server may act as the caller.
            credentials.Windows.AllowedImpersonationLevel = TokenImpersonationLevel.Impersonation;
        }

        /// <summary>
        /// Must run while an OperationContextScope is active, because it writes to
        /// OperationContext.Current; the header then goes out on the next call of that scope's
        /// channel, e.g. Language de-DE sends "Accept-Language: de-DE".
        /// </summary>
        internal void SetHttpRequestHeaders()
        {
            HttpRequestMessageProperty httpRequestProperty = new HttpRequestMessageProperty();
            httpRequestProperty.Headers.Add(HttpRequestHeader.AcceptLanguage, EffectiveLanguage.Name);
            OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = httpRequestProperty;
        }

        /// <summary>
        /// Creates the scope first so OperationContext.Current refers to this channel before the
        /// header is set; the caller owns the returned scope and must dispose it after the call.
        /// </summary>
        internal OperationContextScope OnOperationContextChanged(IClientChannel channel)
        {
            OperationContextScope scope = new OperationContextScope(channel);
            SetHttpRequestHeaders();
            return scope;
        }

        /// <summary>
        /// Wraps a proxy for a using block: the constructor opens a scope and sets Accept-Language,
        /// and disposing closes the scope and aborts the proxy.
        /// </summary>
        internal struct WCFApply<T> : IDisposable where T : class, IClientChannel
        {
            public T proxy;
            private OperationContextScope scope;

            /// <summary>
            /// Constructor.
            /// </summary>
            public WCFApply(T proxy)
            {
                this.proxy = proxy;
                if (proxy != null)
                {
                    // Creates the <OperationContextScope>.
                    scope = new OperationContextScope(this.proxy);

                    // Sets the languange.
                    HttpRequestMessageProperty httpRequestProperty = new HttpRequestMessageProperty();
                    // Uses the thread's CurrentCulture, not the connection's Language, since the
                    // struct holds no ConnectionBase instance.
                    httpRequestProperty.Headers[HttpRequestHeader.AcceptLanguage] = CultureInfo.CurrentCulture.Name;
                    OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = httpRequestProperty;

                }
                else
                {
                    // A null proxy leaves both fields null, so disposing does nothing.
                    this.scope = null;
                }
            }

            /// <summary>
            /// When aborted, the scope is cleared without being disposed; both paths then abort and
            /// clear the proxy, so a second call on the same copy of the struct does nothing.
            /// </summary>
            private void OnDispose(bool aborted)
            {
                if (this.proxy != null)
                {
                    if (scope != null)
                    {
                        if (!aborted)
                        {
                            scope.Dispose();
                        }
                        scope = null;
                    }

                    proxy.Abort();
                    proxy = default(T);
                }
            }

            public void Dispose()
            {
                OnDispose(false);
            }

            /// <summary>
            /// Aborts WCF connection explicitly.
            /// </summary>
            public void Abort()
            {
                OnDispose(true);
            }
        }

        /// <summary>
        /// Language when set, otherwise the calling thread's CurrentUICulture, read again on each
        /// access.
        /// </summary>
        internal System.Globalization.CultureInfo EffectiveLanguage
        {
            get
            {
                if (_language != null)
                {
                    return _language;
                }
                return System.Globalization.CultureInfo.CurrentUICulture;
            }
        }

        #endregion.

        #region IDisposable

        /// <summary>
        /// Determines whether the exception indicates an aborted WCF communication object.
        /// </summary>
        internal static bool IsWcfAborted(Exception ex)
        {
            return (ex is CommunicationObjectAbortedException);
        }

        /// <summary>
        /// Determines whether the exception is a message security exception.
        /// </summary>
        internal static bool IsSecurityException(Exception ex)
        {
            return (ex is System.ServiceModel.Security.MessageSecurityException);
        }

        /// <summary>
        /// Determines whether the server answered that the asked data does not exist, as it does
        /// for the document map of a report that has none.
        /// </summary>
        internal static bool IsDataNotFoundException(Exception ex)
        {
            // The server's error code stands in the fault's detail: <ErrorCode>rsDataNotFound</ErrorCode>.
            FaultException fault = ex as FaultException;
            if (fault == null)
            {
                return false;
            }
            // Turns the fault into a MessageFault so its detail XML can be read; a fault without
            // detail cannot carry the code.
            MessageFault messageFault = fault.CreateMessageFault();
            if (!messageFault.HasDetail)
            {
                return false;
            }
            using (System.Xml.XmlDictionaryReader reader = messageFault.GetReaderAtDetailContents())
            {
                // Walks the detail in document order and decides on the first ErrorCode element
                // only; the code must equal rsDataNotFound exactly, case included.
                while (!reader.EOF)
                {
                    if (reader.NodeType == System.Xml.XmlNodeType.Element && reader.LocalName == "ErrorCode")
                    {
                        return reader.ReadElementContentAsString() == "rsDataNotFound";
                    }
                    reader.Read();
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the factory by ref so the caller's field is cleared; Abort ends it at once without
        /// waiting on open channels.
        /// </summary>
        internal static void CloseChannelFactory<T>(ref ChannelFactory<T> factory)
        {
            if (factory != null)
            {
                factory.Abort();
                factory = null;
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// Converts the specified parameter value to string based on the report language.
        /// </summary>
        /// <param name="value">Parameter value.</param>
        /// <returns>The converted string.</returns>
        public string ParameterValueToString(object value)
        {
            // Null stays null; each numeric type and DateTime is formatted with EffectiveLanguage,
            // e.g. the double 1234.5 under de-DE gives "1234,5".
            if (value == null)
            {
                return null;
            }
            else if (value is double)
            {
                return ((double)value).ToString(EffectiveLanguage);
            }
            else if (value is float)
            {
                return ((float)value).ToString(EffectiveLanguage);
            }
            else if (value is decimal)
            {
                return ((decimal)value).ToString(EffectiveLanguage);
            }
            else if (value is sbyte)
            {
                return ((sbyte)value).ToString(EffectiveLanguage);
            }
            else if (value is byte)
            {
                return ((byte)value).ToString(EffectiveLanguage);
            }
            else if (value is short)
            {
                return ((short)value).ToString(EffectiveLanguage);
            }
            else if (value is int)
            {
                return ((int)value).ToString(EffectiveLanguage);
            }
            else if (value is long)
            {
                return ((long)value).ToString(EffectiveLanguage);
            }
            else if (value is ushort)
            {
                return ((ushort)value).ToString(EffectiveLanguage);
            }
            else if (value is uint)
            {
                return ((uint)value).ToString(EffectiveLanguage);
            }
            else if (value is ulong)
            {
                return ((ulong)value).ToString(EffectiveLanguage);
            }
            else if (value is DateTime)
            {
                return ((DateTime)value).ToString(EffectiveLanguage);
            }
            else if (value is bool)
            {
                // Writes lowercase "true" or "false" in every culture, where bool.ToString would
                // give "True" or "False".
                return ((bool)value) ? "true" : "false";
            }
            else
            {
                // Any other type, strings included, uses its own ToString with no culture.
                return value.ToString();
            }
        }

        /// <summary>
        /// Tries to parse the parameter value from the specified string.
        /// </summary>
        /// <param name="str">The source string.</param>
        /// <param name="parameterType">The type of the parameter value.</param>
        /// <param name="v">The result.</param>
        /// <returns>True if parse successfully; otherwise, false.</returns>
        public bool TryParameterValueFromString(string str, ParameterTypeEnum parameterType, out object v)
        {
            // v stays null whenever parsing fails.
            v = null;
            switch (parameterType)
            {
                // ParameterTypeEnum.Boolean
                case ParameterTypeEnum.Boolean:
                    // Compared with the current culture, ignoring case but without trimming:
                    // "TRUE" parses, " true" does not.
                    if (string.Compare(str, "true", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        v = true;
                        return true;
                    }
                    else if (string.Compare(str, "false", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        v = false;
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                // ParameterTypeEnum.DateTime
                case ParameterTypeEnum.DateTime:
                    DateTime dateTime;
                    // Parsed with EffectiveLanguage, so the order of day and month in an ambiguous
                    // date follows the language, as between en-US and en-GB.
                    if (DateTime.TryParse(str, EffectiveLanguage, DateTimeStyles.None, out dateTime))
                    {
                        v = dateTime;
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                // ParameterTypeEnum.Float
                case ParameterTypeEnum.Float:
                    double db;
                    // NumberStyles.Any accepts group separators, currency symbols and parentheses,
                    // so "1,234.5" under en-US gives 1234.5.
                    if (double.TryParse(str, NumberStyles.Any, EffectiveLanguage, out db))
                    {
                        v = db;
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                // ParameterTypeEnum.Integer
                case ParameterTypeEnum.Integer:
                    int it;
                    // Group separators are allowed here too, so "1,000" under en-US gives 1000;
                    // values outside the int range fail.
                    if (int.TryParse(str, NumberStyles.Any, EffectiveLanguage, out it))
                    {
                        v = it;
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                // Other types keep the text unparsed and always succeed, even for null.
                default:
                    v = str;
                    return true;
            }
        }

        /// <summary>
        /// Releases the unmanaged resources.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Must be called before any binding or credential work; both values are stored as given.
        /// </summary>
        public virtual void SetConnectionOptions(string reportServer, ConnectionOptions connectionOptions)
        {
            _reportServer = reportServer;
            _options = connectionOptions;
        }

        /// <summary>
        /// Gets or sets the culture used for report application.
        /// </summary>
        public CultureInfo Language
        {
            get { return _language; }
            set { _language = value; }
        }

        /// <summary>
        /// Gets the "Url" of root item in the report server.
        /// </summary>
        public string ReportServer
        {
            get { return _reportServer; }
        }

        /// <summary>
        /// Gets the connection options tuned.
        /// </summary>
        public ConnectionOptions ConnectionOptions
        {
            get { return _options; }
        }

        public static string Combine(string addr1, string addr2)
        {
            if (string.IsNullOrEmpty(addr1))
                return addr2;
            if (string.IsNullOrEmpty(addr2))
                return addr1;
            return (addr1.EndsWith(AltDirectorySeparator) ? addr1 : addr1 + AltDirectorySeparator) +
                (addr2.StartsWith(AltDirectorySeparator) ? addr2.Substring(1) : addr2);
        }

        #endregion
    }
}
