/*
 * Holds the outcome of one license check: its state, the licensed type, the key text and
 * evaluation-period figures. ProviderInfo creates it and sets EvaluationDaysLeft for trial keys,
 * and that setter turns a count of zero or less into Expired.
 */
using System;

namespace C1.Util.Licensing
{
    internal class LicenseInfo : System.ComponentModel.License
    {
        //size of evaluation period
        internal const int EVAL_DURATION = 30;
        /// <summary>
        /// Int32.MaxValue makes a non-valid license with no explicit count compute a large negative
        /// number of days left.
        /// </summary>
        internal int evalDaysElapsed = Int32.MaxValue;  //assume tested prior to evaluation time
        private int _explicitEvalDaysLeft = Int32.MinValue; //sentinel meaning not yet set or computed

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

        internal string Key
        {
            get;
            set;
        }

        internal LicenseInfo(Type type, LicenseState licenseStatus)
        {
            this.Type = type;
            this.LicenseStatus = licenseStatus;
        }

        internal LicenseState LicenseStatus
        {
            get;
            set;
        }

        internal Type Type
        {
            get;
            set;
        }

        internal int EvaluationDaysElapsed
        {
            get
            {
                // -1 marks valid licenses, which makes EvaluationDaysLeft one more than the full
                // period.
                if (LicenseStatus == LicenseState.Valid)
                {
                    return -1;
                } 
                return evalDaysElapsed;
            }
        }

        internal bool ShouldNag
        {
            get;
            set;
        }

        internal bool IsValid
        {
            get
            {
                return (LicenseStatus == LicenseState.Valid);
            }
        }

        internal bool IsExpired
        {
            get
            {
                return (LicenseStatus == LicenseState.Expired);
            }
        }

        internal bool IsLocalHost
        {
            get; set; 
        }

        internal int EvaluationDaysLeft
        {
            get
            {
                // Computed once and cached: a Valid license gives 30 - (-1) = 31, while another
                // state with the default elapsed value gives 30 - 2147483647 = -2147483617. A
                // later change of LicenseStatus does not refresh the cached value.
                if (_explicitEvalDaysLeft == Int32.MinValue) {
                    _explicitEvalDaysLeft = EVAL_DURATION - this.EvaluationDaysElapsed;
                } 
                return _explicitEvalDaysLeft;
            }
            set
            {
                _explicitEvalDaysLeft = value;
                if (_explicitEvalDaysLeft <= 0)
                { 
                    // Zero is stored as -1, so no expired count reads as 0; positive counts leave
                    // the state unchanged.
                    if (_explicitEvalDaysLeft == 0)
                        _explicitEvalDaysLeft = -1;
                    LicenseStatus = LicenseState.Expired;
                } 
            }
        }
    }
}
