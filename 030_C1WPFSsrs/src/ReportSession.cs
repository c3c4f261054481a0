/*
 * Keeps one report execution on a report server and runs each report operation over WCF channels.
 * SetConnectionOptions builds two channel factories on one shared binding. Every operation creates
 * a fresh channel from one of them under the same lock that Dispose and SetConnectionOptions take.
 * Open must run first: it loads the report by path, by drillthrough or from an existing session,
 * then stores the path, execution ID, parameter list and default page layout that later calls send
 * or reuse. Each remote call starts asynchronously, waits for completion or cancellation, aborts
 * on cancellation and wraps security failures in SecurityException.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using C1.WPF.ImportServices.ReportExecutionWPF;
using ReportExecutionWPF = C1.WPF.ImportServices.ReportExecutionWPF;
using ReportingService2005 = C1.WPF.ImportServices.ReportingServiceWPF;

namespace C1.WPF.Ssrs
{ 
	public partial class ReportSession : ConnectionBase 
    {
		#region Fields


		/// <summary>
		/// Set only at the end of a successful Open, after SetupParameters, so it stays null while
		/// a load is running or after a load fails.
		/// </summary>
		private ReportAddressBase _reportAddress = null; 
		/// <summary>
		/// Taken from the server's execution info rather than from the address, so drillthrough and
		/// session opens fill it too. RefreshParameters sends it, and error messages quote it.
		/// </summary>
		private string _reportPath = null;
		/// <summary>
		/// Sent in the ExecutionHeader of every execution-service call after Open, so all of those
		/// calls act on the execution this ID names.
		/// </summary>
		private string _executionID = null;
		/// <summary>
		/// ApplyParameterValues replaces this list outright, but RefreshParameters edits its
		/// entries in place, so a reference taken earlier from Parameters sees the second kind of
		/// change but not the first.
		/// </summary>
		private IList<ReportParameter> _parameters = null;
        /// <summary>
        /// Fallback for GetContent and GetPageCount when they receive a null layout; both throw
        /// ArgumentException while this is still null, as before Open.
        /// </summary>
        private PageLayout _defaultPageLayout = null;
		/// <summary>
		/// Both factories are replaced by SetConnectionOptions and closed by Dispose, and the
		/// channel getters read them; all of these hold lock(this) while touching them.
		/// </summary>
		private ChannelFactory<ReportingService2005.ReportingService2005SoapChannel> _reportingService = null;
        private ChannelFactory<ReportExecutionServiceSoapChannel> _reportExecutionService = null;


		/// <summary>
		/// Open calls this first, so a failed load leaves none of the previous report's fields
		/// behind; the channel factories are kept.
		/// </summary>
		private void ResetReport()
        {
            _reportAddress = null;
            _reportPath = null;
            _executionID = null;
            _parameters = null;
            _defaultPageLayout = null;
        }
        

        /// <summary>
        /// Returns a wrapper with a null proxy when no factory exists, as before
        /// SetConnectionOptions. Callers test proxy for null instead of catching an exception. The
        /// lock keeps CreateChannel from running while another thread closes or replaces the
        /// factory.
        /// </summary>
        private WCFApply<ReportExecutionServiceSoapChannel> GetChannel_ReportExecution()
        {
            lock (this)
            {
				if (this._reportExecutionService == null)
				{
					return new WCFApply<ReportExecutionServiceSoapChannel>(null);
				}
                return new WCFApply<ReportExecutionServiceSoapChannel>(
                    this._reportExecutionService.CreateChannel());
            }
        }
        /// <summary>
        /// Same contract as GetChannel_ReportExecution, but for the reporting-service factory,
        /// which only RefreshParameters uses.
        /// </summary>
        private WCFApply<ReportingService2005.ReportingService2005SoapChannel> GetChannel_ReportingService()
        {
            lock (this)
            {
				if (this._reportingService == null)
				{
					return new WCFApply<ReportingService2005.ReportingService2005SoapChannel>(null);
				}
                return new WCFApply<ReportingService2005.ReportingService2005SoapChannel>(
                    this._reportingService.CreateChannel());
            }
        }

		/// <summary>
		/// Copies the parts of a freshly loaded execution into the session fields; Open calls this
		/// only after the server call has returned.
		/// </summary>
		private void SetupParameters(ExecutionInfo reportExecutionInfo)
        {
            this._reportPath = reportExecutionInfo.ReportPath;
            this._executionID = reportExecutionInfo.ExecutionID;
            // The list is new, so adding to or removing from it leaves the ExecutionInfo array
            // untouched, but the parameter objects are the same instances.
            List<ReportParameter> parameters = new List<ReportParameter>();
            foreach (ReportParameter reportExecutionParameter in reportExecutionInfo.Parameters)
            {
                parameters.Add(reportExecutionParameter);
            }
            this._parameters = parameters;

            // Starts as a single column with no spacing. Margins and size are copied without
            // conversion, and ReportFormat.ToInches later divides them by 25.4, treating them as
            // millimetres.
            this._defaultPageLayout = new PageLayout
            {
                Columns = 1,
                ColumnSpacing = 0,
                MarginLeft = reportExecutionInfo.ReportPageSettings.Margins.Left,
                MarginTop = reportExecutionInfo.ReportPageSettings.Margins.Top,
                MarginRight = reportExecutionInfo.ReportPageSettings.Margins.Right,
                MarginBottom = reportExecutionInfo.ReportPageSettings.Margins.Bottom,
                PageWidth = reportExecutionInfo.ReportPageSettings.PaperSize.Width,
                PageHeight = reportExecutionInfo.ReportPageSettings.PaperSize.Height,
            };
        }


        /// <summary>Converts the execution parameter structure.</summary>
        /// <param name="value">The value.</param>
        /// <returns>Converted parameter.</returns>
        public static ReportingService2005.ParameterValue FromExecutionParameter(ParameterValue value)
        {
            // Copies only Label, Name and Value; a null input gives null.
            if (value == null) return null;
            return new ReportingService2005.ParameterValue
            {
				Label = value.Label,
				Name = value.Name,
				Value = value.Value,
            };
        }
        private static ReportingService2005.ParameterValue[] FromExecutionParameters(IList<ParameterValue> values)
        {
            // Null and empty input both give null rather than an empty array. A list of two values
            // gives a two-element array converted in the same order, and a null entry stays null.
            if (values != null && values.Count > 0)
            {
                ReportingService2005.ParameterValue[] result = new ReportingService2005.ParameterValue[values.Count];
                for (int i = 0; i < values.Count; i++)
                    result[i] = FromExecutionParameter(values[i]);
                return result;
            }
            return null;
        }
        
        /// <summary>Converts the validValues array.</summary>
        /// <param name="validValues">The validValues array.</param>
        /// <returns>Converted validValues array.</returns>
        public static ValidValue[] FromValidValues(ReportingService2005.ValidValue[] validValues)
        {
            // Empty input also gives null, not an empty array; each element keeps only its Label
            // and Value.
            if (validValues == null || validValues.Length == 0)
                return null;
            ValidValue[] result = new ValidValue[validValues.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new ValidValue
                {
                    Label = validValues[i].Label,
                    Value = validValues[i].Value,
                };
            }
            return result;
        }
        /// <summary>Converts the parameter structure.</summary>
        /// <param name="value">The value.</param>
        /// <returns>Converted parameter.</returns>
        public static ReportExecutionWPF.ReportParameter
            ToExecutionParameter(ReportingService2005.ReportParameter value)
        {
            if (value == null) return null;
            // State and Type are cast by numeric value between two separate enum types, so their
            // members must have matching underlying values. ValidValues is rebuilt through
            // FromValidValues, while DefaultValues and Dependencies are assigned as they are.
            return new ReportExecutionWPF.ReportParameter
            {
                AllowBlank = value.AllowBlank,
                AllowBlankSpecified = value.AllowBlankSpecified,
                DefaultValues = value.DefaultValues,
                DefaultValuesQueryBased = value.DefaultValuesQueryBased,
                DefaultValuesQueryBasedSpecified = value.DefaultValuesQueryBasedSpecified,
                Dependencies = value.Dependencies,
                ErrorMessage = value.ErrorMessage,
                MultiValue = value.MultiValue,
                MultiValueSpecified = value.MultiValueSpecified,
                Name = value.Name,
                Nullable = value.Nullable,
                NullableSpecified = value.NullableSpecified,
                Prompt = value.Prompt,
                PromptUser = value.PromptUser,
                PromptUserSpecified = value.PromptUserSpecified,
                QueryParameter = value.QueryParameter,
                QueryParameterSpecified = value.QueryParameterSpecified,
                State = (ParameterStateEnum)value.State,
                StateSpecified = value.StateSpecified,
                Type = (ParameterTypeEnum)value.Type,
                TypeSpecified = value.TypeSpecified,
                ValidValues = FromValidValues(value.ValidValues),
                ValidValuesQueryBased = value.ValidValuesQueryBased,
                ValidValuesQueryBasedSpecified = value.ValidValuesQueryBasedSpecified,
            };
        }
        /// <summary>Converts the parameter array.</summary>
        /// <param name="values">The values.</param>
        /// <returns>Converted parameter array.</returns>
        public static ReportExecutionWPF.ReportParameter[]
            ToExecutionParameters(ReportingService2005.ReportParameter[] values)
        {
            // Null or empty input gives null; otherwise each element is converted by
            // ToExecutionParameter at the same index.
            if (values == null || values.Length == 0)
                return null;
            var param = new ReportExecutionWPF.ReportParameter[values.Length];
            for (int i = 0; i < values.Length; i++)
                param[i] = ToExecutionParameter(values[i]);
            return param;
        }

        #endregion

        #region Connection Methods

        /// <summary>Disposes the connection.</summary>
        public override void Dispose()
        {
            // Takes the same lock as the channel getters and SetConnectionOptions, so closing
            // cannot interleave with channel creation or with the factories being replaced.
            lock (this)
            {
                CloseChannelFactory(ref this._reportingService);
                CloseChannelFactory(ref this._reportExecutionService);
            }
        }
        /// <summary>Sets the server connection.</summary>
        /// <param name="reportServer">The report server.</param>
        /// <param name="connectionOptions">The connection options.</param>
        public override void SetConnectionOptions(string reportServer, ConnectionOptions connectionOptions)
        {
            // The base connection settings are applied first, outside the lock, before the
            // factories are rebuilt from reportServer.
            base.SetConnectionOptions(reportServer, connectionOptions);
            // Held across the whole swap, so a concurrent GetChannel call sees either both old
            // factories or both new ones, never a mix.
            lock (this)
            {
                // The old factories are passed to CloseChannelFactory before the fields receive
                // new ones.
                CloseChannelFactory(ref this._reportingService);
                CloseChannelFactory(ref this._reportExecutionService);
                // setup report web service
                Binding binding = CreateBinding(reportServer);
                // Both factories share one binding from CreateBinding and differ only in endpoint:
                // reportServer combined with RS or with RE. The execution factory serves every
                // operation except RefreshParameters.
                this._reportingService = new ChannelFactory<ReportingService2005.ReportingService2005SoapChannel>(
                    binding, new EndpointAddress(Combine(reportServer, RS)));
                // Each factory's credentials go through OnProcessClientCredentials before any
                // channel is created from it.
                OnProcessClientCredentials(this._reportingService.Credentials);
                this._reportExecutionService = new ChannelFactory<ReportExecutionServiceSoapChannel>(
                    binding, new EndpointAddress(Combine(reportServer, RE)));
                OnProcessClientCredentials(this._reportExecutionService.Credentials);
            }
        }

        #endregion

        #region Report Session Methods

        /// <summary>Opens the report for viewing.</summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        public void Open(ReportAddressBase reportAddress, CancellationToken cancellationToken)
        {
            // Because the fields are cleared first, ReportAddress, ExecutionID and the others read
            // null after any failure below, until another Open succeeds.
            ResetReport();

            ExecutionInfo reportExecutionInfo = null;



            // Open report client.
            using (WCFApply<ReportExecutionServiceSoapChannel> reportExecution =
                GetChannel_ReportExecution())
            {
                // A null proxy means no factory is configured, and this is reported as
                // cancellation rather than as a connection error.
                if (reportExecution.proxy == null)
                    throw new OperationCanceledException();
                try
                {
                    // Open report.
                    
                    if (reportAddress is ReportAddress pathAddress)
                    {
                        // The scope returned by OnOperationContextChanged is disposed right after
                        // the call, so it covers only the request made inside it.
                        using (var scope = base.OnOperationContextChanged(reportExecution.proxy))
                        {
                            var request = new LoadReportRequest();
                            // CheckReportPath adds the leading AltDirectorySeparator when it is
                            // absent, so a path with or without it loads the same report.
                            request.Report = CheckReportPath(pathAddress.ReportPath);
                            var response = reportExecution.proxy.BeginLoadReport(request, null, null);
                            // WaitAny returns the lowest index among the signalled handles, so 1
                            // means cancellation arrived while the response was still pending. If
                            // both are set, index 0 wins and the result is used. A synchronous
                            // completion skips the wait entirely.
                            if (!response.CompletedSynchronously &&
                                WaitHandle.WaitAny(new WaitHandle[] { response.AsyncWaitHandle, cancellationToken.WaitHandle }) ==
                                1)
                            {
                                // The pending call is abandoned through Abort before
                                // OperationCanceledException is raised, and EndLoadReport is never
                                // called for it.
                                reportExecution.Abort();
                                throw new OperationCanceledException();
                            }
                            reportExecutionInfo = reportExecution.proxy.EndLoadReport(response).executionInfo;
                        }
                    }
                    else if (reportAddress is DrillthroughReportAddress drillthroughAddress)
                    {
                        using (var scope = base.OnOperationContextChanged(reportExecution.proxy))
                        {
                            // A drillthrough target is loaded from the parent execution's ID and
                            // the drillthrough item's ID, both taken from the address.
                            var request = new LoadDrillthroughTargetRequest();
                            request.ExecutionHeader = new ExecutionHeader
                            {
                                ExecutionID = drillthroughAddress.ExecutionID
                            };
                            request.DrillthroughID = drillthroughAddress.DrillthroughID;
                            var response = reportExecution.proxy.BeginLoadDrillthroughTarget(request, null, null);
                            if (!response.CompletedSynchronously &&
                                WaitHandle.WaitAny(new WaitHandle[] { response.AsyncWaitHandle, cancellationToken.WaitHandle }) ==
                                1)
                            {
                                reportExecution.Abort();
                                throw new OperationCanceledException();
                            }
                            reportExecutionInfo = reportExecution.proxy.EndLoadDrillthroughTarget(response).ExecutionInfo;
                        }
                    }
                    else if (reportAddress is SessionReportAddress sessionAddress)
                    {
                        using (var scope = base.OnOperationContextChanged(reportExecution.proxy))
                        {
                            // The address's SessionID is sent as the execution ID, and the
                            // server's info for that execution is read back instead of loading a
                            // report.
                            var request = new GetExecutionInfoRequest();
                            request.ExecutionHeader = new ExecutionHeader
                            {
                                ExecutionID = sessionAddress.SessionID
                            };
                            // Only this request sets a TrustedUserHeader, and it is left empty.
                            request.TrustedUserHeader = new TrustedUserHeader();
                            var response = reportExecution.proxy.BeginGetExecutionInfo(request, null, null);
                            if (!response.CompletedSynchronously &&
                                WaitHandle.WaitAny(new WaitHandle[] { response.AsyncWaitHandle, cancellationToken.WaitHandle }) ==
                                1)
                            {
                                reportExecution.Abort();
                                throw new OperationCanceledException();
                            }
                            reportExecutionInfo = reportExecution.proxy.EndGetExecutionInfo(response).executionInfo;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Security failures are wrapped with the server and the address's ToString
                    // text, because no report path is known yet. Anything IsSecurityException does
                    // not match, including the OperationCanceledException thrown above, is
                    // rethrown unchanged.
                    if (IsSecurityException(ex))
                        throw new SecurityException(Combine(ReportServer, reportAddress.ToString()), ex);
                    throw;
                }
            }


            // Runs after the channel wrapper has been disposed and reads only the ExecutionInfo
            // the server returned.
            SetupParameters(reportExecutionInfo);

            // Set last, so ReportAddress is non-null only once the parameters and the default
            // layout are in place.
            this._reportAddress = reportAddress;
        }
        /// <summary>Refreshes report parameters.</summary>
        /// <param name="values">The parameter values.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public void RefreshParameters(IList<ParameterValue> values, CancellationToken cancellationToken)
        {
            // Asks the reporting service for parameter metadata evaluated against the given
            // values, then copies it onto the matching entries of the session's list.
            ReportingService2005.ReportParameter[] reportingParameters;
            using (WCFApply<ReportingService2005.ReportingService2005SoapChannel> 
                reportingService = GetChannel_ReportingService())
            {
                if (reportingService.proxy == null)
                    throw new OperationCanceledException();
                try
                {
                    using (var scope = base.OnOperationContextChanged(reportingService.proxy))
                    {
                        var request = new ReportingService2005.GetReportParametersRequest();
                        // Uses the path stored by Open, so Open must have run; this call does not
                        // send the execution ID.
                        request.Report = CheckReportPath(this._reportPath);
                        request.ForRendering = true;
                        // Null or empty values become null, which leaves Values unset in the
                        // request.
                        request.Values = FromExecutionParameters(values);
                        var response = reportingService.proxy.BeginGetReportParameters(request, null, null);
                        if (!response.CompletedSynchronously &&
                            WaitHandle.WaitAny(new WaitHandle[] { response.AsyncWaitHandle, cancellationToken.WaitHandle }) == 
                            1)
                        {
                            reportingService.Abort();
                            throw new OperationCanceledException();
                        }
                        reportingParameters = reportingService.proxy.EndGetReportParameters(response).Parameters;
                    }
                }
                catch (Exception ex)
                {
                    // Unlike Open, errors here quote the stored report path.
                    if (IsSecurityException(ex)) 
                        throw new SecurityException(Combine(ReportServer, _reportPath), ex);
                    throw;
                }
            }

            // Server parameters with no same-named local entry are skipped, and local entries the
            // server did not return are left untouched; the list never grows or shrinks here.
            for (int i = 0; i < reportingParameters.Length; i++)
            {
                var srcParam = reportingParameters[i];
                ReportParameter dstParam = null;
                foreach (var reportExecutionParameter in this._parameters)
                {
                    // Names are compared ordinally ignoring case, and the first match wins, so a
                    // server "Year" updates a local "YEAR".
                    if (string.Compare(reportExecutionParameter.Name, srcParam.Name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        dstParam = reportExecutionParameter;
                        break;
                    }
                }
                // Fields are written into the existing object, so anything holding it through
                // Parameters sees the update. Name is never overwritten, so the local casing is
                // kept.
                if (dstParam != null)
                {
                    dstParam.AllowBlank = srcParam.AllowBlank;
                    dstParam.AllowBlankSpecified = srcParam.AllowBlankSpecified;
                    dstParam.DefaultValues = srcParam.DefaultValues;
                    dstParam.DefaultValuesQueryBased = srcParam.DefaultValuesQueryBased;
                    dstParam.DefaultValuesQueryBasedSpecified = srcParam.DefaultValuesQueryBasedSpecified;
                    dstParam.Dependencies = srcParam.Dependencies;
                    dstParam.ErrorMessage = srcParam.ErrorMessage;
                    dstParam.MultiValue = srcParam.MultiValue;
                    dstParam.MultiValueSpecified = srcParam.MultiValueSpecified;
                    dstParam.Nullable = srcParam.Nullable;
                    dstParam.NullableSpecified = srcParam.NullableSpecified;
                    dstParam.Prompt = srcParam.Prompt;
                    dstParam.PromptUser = srcParam.PromptUser;
                    dstParam.PromptUserSpecified = srcParam.PromptUserSpecified;
                    dstParam.QueryParameter = srcParam.QueryParameter;
                    dstParam.QueryParameterSpecified = srcParam.QueryParameterSpecified;
                    dstParam.State = (ParameterStateEnum)srcParam.State;
                    dstParam.StateSpecified = srcParam.StateSpecified;
                    dstParam.Type = (ParameterTypeEnum)srcParam.Type;
                    dstParam.TypeSpecified = srcParam.TypeSpecified;
                    dstParam.ValidValues = FromValidValues(srcParam.ValidValues);
                    dstParam.ValidValuesQueryBased = srcParam.ValidValuesQueryBased;
                    dstParam.ValidValuesQueryBasedSpecified = srcParam.ValidValuesQueryBasedSpecified;
                }
            }
        }
        /// <summary>Applies changed parameters to the report.</summary>
        /// <param name="values">The parameter values.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public void ApplyParameterValues(ParameterValue[] values, CancellationToken cancellationToken)
        {
            ReportParameter[] result;
            using (WCFApply<ReportExecutionServiceSoapChannel> 
                reportExecution = GetChannel_ReportExecution())
            {
                if (reportExecution.proxy == null)
                    throw new OperationCanceledException();
                try
                {
                    using (var scope = base.OnOperationContextChanged(reportExecution.proxy))
                    {
                        // Sets the values on the execution named by _executionID and reads the
                        // parameter list from the ExecutionInfo the server returns.
                        var request = new SetExecutionParametersRequest();
                        request.ExecutionHeader = new ExecutionHeader
                        {
                            ExecutionID = this._executionID
                        };
                        // The server receives the name of EffectiveLanguage alongside the values
                        // as their parameter language.
                        request.ParameterLanguage = EffectiveLanguage.Name;
                        request.Parameters = values;
                        var response = reportExecution.proxy.BeginSetExecutionParameters(request, null, null);
                        if (!response.CompletedSynchronously &&
                            WaitHandle.WaitAny(new WaitHandle[] { response.AsyncWaitHandle, cancellationToken.WaitHandle }) ==
                            1)
                        {
                            reportExecution.Abort();
                            throw new OperationCanceledException();
                        }
                        result = reportExecution.proxy.EndSetExecutionParameters(response).executionInfo.Parameters;
                    }
                }
                catch (Exception ex)
                {
                    if (IsSecurityException(ex))
                        throw new SecurityException(Combine(ReportServer, _reportPath), ex);
                    throw;
                }
            }
            // Replaces the list outright with the server's array, unlike RefreshParameters, which
            // edits entries in place; earlier references to Parameters keep the old objects.
            this._parameters = result;
        }
        /// <summary>Gets a page of the report.</summary>
        /// <param name="startPageIndex">The start page index.</param>
        /// <param name="pageCount">The page count.</param>
        /// <param name="format">The report format.</param>
        /// <param name="pageLayout">The page layout; or null to use the default.</param>
        /// <param name="dpiX">The dpiX.</param>
        /// <param name="dpiY">The dpiY.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The report page as byte stream.</returns>
        public byte[] GetContent(int startPageIndex, int pageCount, ReportFormat format, PageLayout pageLayout,
            int? dpiX, int? dpiY, CancellationToken cancellationToken)
        {
            // A null layout falls back to the one from Open; if both are null, ArgumentException
            // is thrown before any channel is created.
            if (pageLayout == null)
            {
                pageLayout = this._defaultPageLayout;
            }
            if (pageLayout == null)
            {
                throw new ArgumentException();
            }

			using (WCFApply<ReportExecutionServiceSoapChannel> 
                reportExecution = GetChannel_ReportExecution())
            {
                if (reportExecution.proxy == null)
                    throw new OperationCanceledException();
                try
                {
                    string deviceInfo;
                    // A non-positive count or int.MaxValue means no upper bound, so the
                    // layout-and-DPI overload is used. ReportRpl, ReportRgdi and ReportImage
                    // reject that overload with NotSupportedException, which passes through the
                    // catch below.
                    if (pageCount <= 0 || pageCount == int.MaxValue)
                    {
						deviceInfo = format.BuildDeviceInfo(pageLayout, dpiX, dpiY);
                    }
                    else
                    {
						// Turns the zero-based start index into the one-based inclusive range the
						// device info expects: startPageIndex 4 with pageCount 1 gives StartPage 5
						// and EndPage 5. RPL, RGDI and image formats throw ArgumentException
						// unless pageCount is 1.
						deviceInfo = format.BuildDeviceInfo(startPageIndex + 1,
							startPageIndex + pageCount, pageLayout, dpiX, dpiY);
					}
                    using (var scope = base.OnOperationContextChanged(reportExecution.proxy))
                    {
                        var request = new RenderRequest();
                        request.ExecutionHeader = new ExecutionHeader
                        {
                            ExecutionID = _executionID
                        };
                        // DeviceType and the device info come from the same format object, so the
                        // renderer name and its settings always match.
                        request.Format = format.DeviceType;
                        request.DeviceInfo = deviceInfo;
                        var response = reportExecution.proxy.BeginRender(request, null, null);
                        if (!response.CompletedSynchronously &&
                            WaitHandle.WaitAny(new WaitHandle[] { response.AsyncWaitHandle, cancellationToken.WaitHandle }) ==
                            1)
                        {
                            reportExecution.Abort();
                            throw new OperationCanceledException();
                        }
                        // Returns the response's Result bytes as they are, without any processing.
                        return reportExecution.proxy.EndRender(response).Result;
                    }
                }
                catch (Exception ex)
                {
                    if (IsSecurityException(ex))
                        throw new SecurityException(Combine(ReportServer, _reportPath), ex);
                    throw;
                }
            }
        }
        /// <summary>Renders the report.</summary>
        /// <param name="format">The format.</param>
        /// <param name="deviceInfo">The deviceInfo.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The report as byte stream.</returns>
        public byte[] GetContent(string format, string deviceInfo, CancellationToken cancellationToken)
        {
            // Lower-level variant that sends format and deviceInfo exactly as given, with no
            // layout fallback or page-range handling, so the caller must supply device info that
            // matches the format.
            using (WCFApply<ReportExecutionServiceSoapChannel> 
                reportExecution = GetChannel_ReportExecution())
            {
                if (reportExecution.proxy == null)
                    throw new OperationCanceledException();
                try
                {
                    using (var scope = base.OnOperationContextChanged(reportExecution.proxy))
                    {
                        var request = new RenderRequest();
                        request.ExecutionHeader = new ExecutionHeader
                        {
                            ExecutionID = _executionID
                        };
                        request.Format = format;
                        request.DeviceInfo = deviceInfo;
                        var response = reportExecution.proxy.BeginRender(request, null, null);
                        if (!response.CompletedSynchronously &&
                            WaitHandle.WaitAny(new WaitHandle[] { response.AsyncWaitHandle, cancellationToken.WaitHandle }) ==
                            1)
                        {
                            reportExecution.Abort();
                            throw new OperationCanceledException();
                        }
                        return reportExecution.proxy.EndRender(response).Result;
                    }
                }
                catch (Exception ex)
                {
                    if (IsSecurityException(ex))
                        throw new SecurityException(Combine(ReportServer, _reportPath), ex);
                    throw;
                }
            }
        }
        /// <summary>Gets number of pages of the report.</summary>
        /// <param name="format">The report format.</param>
        /// <param name="pageLayout">The page layout; or null to use the default.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The number of pages.</returns>
        public int GetPageCount(ReportFormat format, PageLayout pageLayout,
            CancellationToken cancellationToken)
        {
            // Checked before anything else: ReportPdf and ReportImage report IsSupported false and
            // fail here.
            if (!format.IsSupported)
            {
                throw new NotSupportedException();
            }
            if (pageLayout == null)
            {
                pageLayout = this._defaultPageLayout;
            }
            if (pageLayout == null)
            {
                throw new ArgumentException();
            }
            using (WCFApply<ReportExecutionServiceSoapChannel> 
                reportExecution = GetChannel_ReportExecution())
            {
                if (reportExecution.proxy == null)
                    throw new OperationCanceledException();
                try
                {
                    using (var scope = base.OnOperationContextChanged(reportExecution.proxy))
                    {
                        var request1 = new RenderRequest();
                        request1.ExecutionHeader = new ExecutionHeader
                        {
                            ExecutionID = this._executionID
                        };
                        request1.Format = format.DeviceType;
                        // The layout-only builder gives page bounds 0 and 0 for RPL and RGDI and
                        // does not read the layout itself.
                        request1.DeviceInfo = format.BuildDeviceInfo(pageLayout);
                        var response1 = reportExecution.proxy.BeginRender(request1, null, null);
                        if (!response1.CompletedSynchronously &&
                            WaitHandle.WaitAny(new WaitHandle[] { response1.AsyncWaitHandle, cancellationToken.WaitHandle }) ==
                            1)
                        {
                            reportExecution.Abort();
                            throw new OperationCanceledException();
                        }
                        // The rendered bytes are discarded; the page count is read afterwards from
                        // the execution info fetched on the same channel.
                        reportExecution.proxy.EndRender(response1);

                        // This request carries only the execution header, unlike the session
                        // lookup in Open, which also sets a TrustedUserHeader.
                        var request2 = new GetExecutionInfoRequest();
                        request2.ExecutionHeader = new ExecutionHeader
                        {
                            ExecutionID = this._executionID
                        };
                        var response2 = reportExecution.proxy.BeginGetExecutionInfo(request2, null, null);
                        if (!response2.CompletedSynchronously &&
                            WaitHandle.WaitAny(new WaitHandle[] { response2.AsyncWaitHandle, cancellationToken.WaitHandle }) ==
                            1)
                        {
                            reportExecution.Abort();
                            throw new OperationCanceledException();
                        }
                        // NumPages is returned as the server reports it, with no adjustment,
                        // unlike the zero-based page indexes that Sort and the navigation methods
                        // return.
                        return reportExecution.proxy.EndGetExecutionInfo(response2).executionInfo.NumPages;
                    }
                }
                catch (Exception ex)
                {
                    if (IsSecurityException(ex))
                        throw new SecurityException(Combine(ReportServer, _reportPath), ex);
                    throw;
                }
            }
        }

        /// <summary>Gets the document map.</summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        public DocumentMapNode GetDocumentMap(CancellationToken cancellationToken)
        {
            using (WCFApply<ReportExecutionServiceSoapChannel> 
                reportExecution = GetChannel_ReportExecution())
            {
                // Unlike the other operations, a missing proxy, a cancellation and a
                // data-not-found error all give null here rather than an exception, so callers
                // must treat null as "no map".
                if (reportExecution.proxy == null)
                    return null;
                try
                {
                    using (var scope = base.OnOperationContextChanged(reportExecution.proxy))
                    {
                        var request = new GetDocumentMapRequest();
                        request.ExecutionHeader = new ExecutionHeader
                        {
                            ExecutionID = this._executionID
                        };
                        var response = reportExecution.proxy.BeginGetDocumentMap(request, null, null);
                        if (!response.CompletedSynchronously &&
                            WaitHandle.WaitAny(new WaitHandle[] { response.AsyncWaitHandle, cancellationToken.WaitHandle }) ==
                            1)
                        {
                            // Cancellation aborts the call and returns null instead of throwing
                            // OperationCanceledException.
                            reportExecution.Abort();
                            return null;
                        }
                        return reportExecution.proxy.EndGetDocumentMap(response).result;
                    }
                }
                catch (Exception ex)
                {
                    if (IsSecurityException(ex))
                        throw new SecurityException(Combine(ReportServer, _reportPath), ex);
                    // Tested after the security check, so a security failure is still thrown even
                    // if this test would also match it.
                    if (IsDataNotFoundException(ex))
                        return null;
                    throw;
                }
            }
        }
        /// <summary>Toggles the report item.</summary>
        /// <param name="toggleID">The toggleID.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public bool ToggleItem(string toggleID, CancellationToken cancellationToken)
        {
            using (WCFApply<ReportExecutionServiceSoapChannel> 
                reportExecution = GetChannel_ReportExecution())
            {
                if (reportExecution.proxy == null)
                    throw new OperationCanceledException();
                try
                {
                    using (var scope = base.OnOperationContextChanged(reportExecution.proxy))
                    {
                        var request = new ToggleItemRequest();
                        request.ExecutionHeader = new ExecutionHeader
                        {
                            ExecutionID = this._executionID
                        };
                        request.ToggleID = toggleID;
                        var response = reportExecution.proxy.BeginToggleItem(request, null, null);
                        if (!response.CompletedSynchronously &&
                            WaitHandle.WaitAny(new WaitHandle[] { response.AsyncWaitHandle, cancellationToken.WaitHandle }) ==
                            1)
                        {
                            reportExecution.Abort();
                            throw new OperationCanceledException();
                        }
                        // Returns the server's Found flag for toggleID; none of the session's
                        // fields change.
                        return reportExecution.proxy.EndToggleItem(response).Found;
                    }
                }
                catch (Exception ex)
                {
                    if (IsSecurityException(ex))
                        throw new SecurityException(Combine(ReportServer, _reportPath), ex);
                    throw;
                }
            }
        }


        /// <summary>Sorts the specified sortID.</summary>
        /// <param name="sortID">The sortID.</param>
        /// <param name="direction">The direction.</param>
        /// <param name="clear">The clear.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public ReportPosition Sort(string sortID,
            SortDirectionEnum direction, bool clear, CancellationToken cancellationToken)
        {
            using (WCFApply<ReportExecutionServiceSoapChannel> 
                reportExecution = GetChannel_ReportExecution())
            {
                if (reportExecution.proxy == null)
                    throw new OperationCanceledException();
                try
                {
                    using (var scope = base.OnOperationContextChanged(reportExecution.proxy))
                    {
                        // Set the sort direction and sort.
                        var request = new SortRequest();
                        request.ExecutionHeader = new ExecutionHeader
                        {
                            ExecutionID = this._executionID
                        };
                        // clear, direction and sortID are passed through unchanged, and the
                        // execution ID selects which execution is sorted.
                        request.Clear = clear;
                        request.Direction = direction;
                        request.SortItem = sortID;
                        var response = reportExecution.proxy.BeginSort(request, null, null);
                        if (!response.CompletedSynchronously &&
                            WaitHandle.WaitAny(new WaitHandle[] { response.AsyncWaitHandle, cancellationToken.WaitHandle }) ==
                            1)
                        {
                            reportExecution.Abort();
                            throw new OperationCanceledException();
                        }
                        SortResponse srcResult = reportExecution.proxy.EndSort(response);
                        // Server page numbers are one-based; subtracting 1 gives the zero-based
                        // index that GetContent takes as startPageIndex, so PageNumber 3 becomes
                        // 2.
                        return new ReportPosition(
                            srcResult.ReportItem,
                            srcResult.PageNumber-1);
                    }
                }
                catch (Exception ex)
                {
                    if (IsSecurityException(ex))
                        throw new SecurityException(Combine(ReportServer, _reportPath), ex);
                    throw;
                }
            }
        }

        /// <summary>Navigate the document map.</summary>
        /// <param name="docMapID">The document map id.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public ReportPosition NavigateDocumentMap(string docMapID, CancellationToken cancellationToken)
        {
            using (WCFApply<ReportExecutionServiceSoapChannel> 
                reportExecution = GetChannel_ReportExecution())
            {
                if (reportExecution.proxy == null)
                    throw new OperationCanceledException();
                try
                {
                    using (var scope = base.OnOperationContextChanged(reportExecution.proxy))
                    {
                        var request = new NavigateDocumentMapRequest();
                        request.ExecutionHeader = new ExecutionHeader
                        {
                            ExecutionID = this._executionID
                        };
                        request.DocMapID = docMapID;
                        var response = reportExecution.proxy.BeginNavigateDocumentMap(request, null, null);
                        if (!response.CompletedSynchronously &&
                            WaitHandle.WaitAny(new WaitHandle[] { response.AsyncWaitHandle, cancellationToken.WaitHandle }) ==
                            1)
                        {
                            reportExecution.Abort();
                            throw new OperationCanceledException();
                        }
                        NavigateDocumentMapResponse srcResult = reportExecution.proxy.EndNavigateDocumentMap(response);
                        // The response gives only a page number, so docMapID is reused as the
                        // position's item; page 1 becomes index 0.
                        return new ReportPosition(docMapID, srcResult.PageNumber - 1);
                    }
                }
                catch (Exception ex)
                {
                    if (IsSecurityException(ex))
                        throw new SecurityException(Combine(ReportServer, _reportPath), ex);
                    throw;
                }
            }
        }
        /// <summary>Navigates to the bookmark.</summary>
        /// <param name="bookmarkID">The bookmark id.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public ReportPosition NavigateBookmark(string bookmarkID, CancellationToken cancellationToken)
        {
            using (WCFApply<ReportExecutionServiceSoapChannel> 
                reportExecution = GetChannel_ReportExecution())
            {
                if (reportExecution.proxy == null)
                    throw new OperationCanceledException();
                try
                {
                    using (var scope = base.OnOperationContextChanged(reportExecution.proxy))
                    {
                        var request = new NavigateBookmarkRequest();
                        request.ExecutionHeader = new ExecutionHeader
                        {
                            ExecutionID = this._executionID
                        };
                        request.BookmarkID = bookmarkID;
                        var response = reportExecution.proxy.BeginNavigateBookmark(request, null, null);
                        if (!response.CompletedSynchronously &&
                            WaitHandle.WaitAny(new WaitHandle[] { response.AsyncWaitHandle, cancellationToken.WaitHandle }) ==
                            1)
                        {
                            reportExecution.Abort();
                            throw new OperationCanceledException();
                        }
                        NavigateBookmarkResponse srcResult = reportExecution.proxy.EndNavigateBookmark(response);
                        // The position uses the server's UniqueName rather than bookmarkID, and
                        // the page is made zero-based as in Sort.
                        return new ReportPosition(srcResult.UniqueName, srcResult.PageNumber-1);
                    }
                }
                catch (Exception ex)
                {
                    if (IsSecurityException(ex))
                        throw new SecurityException(Combine(ReportServer, _reportPath), ex);
                    throw;
                }
            }
        }

        #endregion

        #region Other Report Service Methods

        /// <summary>Ensures the report path starts with the directory separator.</summary>
        /// <param name="reportPath">The report path.</param>
        /// <returns>The checked report path.</returns>
        public static string CheckReportPath(string reportPath)
        {
            // A path that already starts with AltDirectorySeparator is returned unchanged;
            // otherwise the separator is prefixed. A null path throws NullReferenceException from
            // StartsWith.
            if (reportPath.StartsWith(AltDirectorySeparator))
            {
                return reportPath;
            }
            return AltDirectorySeparator + reportPath;
        }
		
        #endregion

        #region Public Properties

        /// <summary>Gets ReportAddress</summary>
        public ReportAddressBase ReportAddress
        {
            get
            {
                // Null until Open completes, and null again after a failed Open.
                return this._reportAddress;
            }
        }

        /// <summary>Gets ReportPath</summary>
        public string ReportPath
        {
            get
            {
                return this._reportPath;
            }
        }

        /// <summary>Gets ExecutionID</summary>
        public string ExecutionID
        {
            get
            {
                return this._executionID;
            }
        }

        /// <summary>Gets report parameters.</summary>
        public IList<ReportParameter> Parameters
        {
            get
            {
                // Returns the live collection, not a copy: RefreshParameters changes its entries
                // and ApplyParameterValues replaces it with a new array. It is null before Open.
                return this._parameters;
            }
        }
        /// <summary>Gets DefaultPageLayout</summary>
        public PageLayout DefaultPageLayout
        {
            get
            {
                // Built by SetupParameters from the report's own page settings and used when
                // GetContent or GetPageCount receive a null layout.
                return this._defaultPageLayout;
            }
        }

        #endregion
	}
}
