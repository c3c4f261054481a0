using System;
using System.ComponentModel;

namespace C1.Util.Licensing
{
	/// <summary>
	/// Contains Licensing information of a C1 control.
	/// </summary>
	internal class LicenseInfo : License
	{
		/// <summary>
		/// The length of the trial in days, used when no explicit day count was set.
		/// </summary>
		internal const int EVAL_DURATION = 30;
		// ------------------------------------------------------------------------
		// General license methods

		public override void Dispose()
		{
		}

		public override string LicenseKey
		{
			get
			{
				return Key;
			}
		}

		internal string Key { get; set; }

		/// <summary>
		/// Stays at int.MaxValue unless set, which makes the computed days left very negative.
		/// </summary>
		internal int evalDaysElapsed = int.MaxValue;

		/// <summary>
		/// int.MinValue marks "not set yet", so EvaluationDaysLeft computes the value once and
		/// caches it.
		/// </summary>
		private int _explicitEvalDaysLeft = int.MinValue;
		// ------------------------------------------------------------------------
		// constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="LicenseInfo"/> class.
		/// </summary>
		/// <param name="type">The asociated control <see cref="Type"/>.</param>
		/// <param name="licenseStatus">The structural Id of the license.</param>
		internal LicenseInfo(Type type, LicenseStatus licenseStatus)
		{
			Type = type;
			LicenseStatus = licenseStatus;
		}

		// ------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets a value that says what is the current state of the license.
		/// </summary>
		internal LicenseStatus LicenseStatus { get; set; }

		/// <summary>
		/// Gets or sets the actual type used by license.
		/// </summary>
		/// <remarks>Multiple controls can use a common instance of the <see cref="LicenseInfo"/> class.</remarks>
		internal Type Type { get; set; }

		/// <summary>
		/// Gets amount days passed since we have started evaluating the product.
		/// </summary>
		internal int EvaluationDaysElapsed
		{
			get
			{
				// An Exception status reports -1 elapsed days. For example, 30 - (-1) gives 31
				// days left.
				return LicenseStatus == LicenseStatus.Exception ? -1 : evalDaysElapsed;
			}
		}

		/// <summary>
		/// Gets or sets whether a nagging screen should be shown to the user
		/// the next time the control is invoked.
		/// </summary>
		internal bool ShouldNag
		{
			get;
			set;
		}

		/// <summary>
		/// Gets a value that tells whether the license is valid.
		/// </summary>
		internal bool IsValid
		{
			get { return LicenseStatus == LicenseStatus.Licensed; }
		}

		/// <summary>
		/// Gets a value telling whether the evaluation period is over.
		/// </summary>
		internal bool IsExpired
		{
			get { return LicenseStatus == LicenseStatus.Expired; }
		}

		/// <summary>
		/// Gets or sets a value that tells whether the license was validated over the local host.
		/// Used for local validation of distributed licenses.
		/// </summary>
		internal bool IsLocalHost
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the remaining evaluation days.
		/// </summary>
		internal int EvaluationDaysLeft
		{
			get
			{
				if (_explicitEvalDaysLeft == int.MinValue)
				{
					// Computed once. A later status change does not refresh the cached value.
					_explicitEvalDaysLeft = LicenseInfo.EVAL_DURATION - EvaluationDaysElapsed;
				}
				return _explicitEvalDaysLeft;
			}

			set
			{
				_explicitEvalDaysLeft = value;

				// Any non-positive count forces the Expired status.
				if (_explicitEvalDaysLeft <= 0)
				{
					if (_explicitEvalDaysLeft == 0)
					{   // -1 will cause the message to show but still work on fixed-size applications.
						_explicitEvalDaysLeft = -1;
					}
					LicenseStatus = LicenseStatus.Expired;
				}
			}
		}
	}
}
