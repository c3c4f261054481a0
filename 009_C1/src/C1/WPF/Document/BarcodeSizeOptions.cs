using System;

namespace C1.WPF.Document
{
    /// <summary>
    /// Specifies the size of the bar-code. 
    /// </summary>
    public class BarcodeSizeOptions : C1.BarCode.BarCodeOptionsBase
    {
        internal const double ReferenceSize15 = 15;
        internal const double ReferenceSize75 = 75;
        internal const double ReferenceSize60 = 60;
        internal const double ReferenceSize45 = 45;
        internal const double ReferenceSecond45 = 45;
        internal const double ReferenceSize30 = 30;
        internal const double DefaultNarrowWideRatio = 2;
        internal const BarcodeSizeMode DefaultSizeMode = BarcodeSizeMode.Normal;
        internal const double DefaultBarHeight = 720;
        internal const double DefaultSupplementSpacing = 150;
        /// <summary>
        /// Module size 0 is the default, which is also the value that ShouldSerialize treats as
        /// unchanged.
        /// </summary>
        internal const double DefaultModuleSize = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="BarcodeSizeOptions"/> class.
        /// </summary>
        public BarcodeSizeOptions()
		{
		}

        double _xDim;

        /// <summary>
        /// Gets or sets the X-dimension (narrow bar width) in twips.
        /// </summary>
        [System.ComponentModel.DefaultValue(0d)]
        public double ModuleSize
        {
            get
            {
                return _xDim;
            }
            set
            {
                // Zero is allowed and is also the default, so only negative widths are rejected.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", Strings.BarCodeNarrowBarWidthOutOfRange);
                }
                // Assigning the current value returns early, so listeners are notified only on an
                // actual change.
                if (this._xDim == value)
                {
                    return;
                }
                this._xDim = value;
                this.NotifyChangeValue();
            }
        }
            
        double _ratioNarrowWide = DefaultNarrowWideRatio;
        
        /// <summary>
        /// Gets or sets a value that describes the size of the wide bar relative to the width of the narrow bar.
        /// The value must be at least 2 and not greater than 3.
        /// </summary>
        [System.ComponentModel.DefaultValue(2d)]
        public double NarrowWideRatio
        {
            get
            {
                return _ratioNarrowWide;
            }
            set
            {
                // Zero is accepted because of operator precedence; only values above 0 and below
                // 2, or above 3, are rejected. For example, 0, 2 and 3 pass, while 1.5 and 3.5
                // throw.
                if (value != 0 && value < 2 || value > 3)
                {
                    throw new ArgumentOutOfRangeException("value", Strings.BarCodeNarrowWideRatioOutOfRange);
                }
                if (this._ratioNarrowWide == value)
                {
                    return;
                }
                this._ratioNarrowWide = value;
                this.NotifyChangeValue();
            }
        }

        BarcodeSizeMode _sizeMode;

        /// <summary>
        /// Gets or sets the size mode of the bar-code.
        /// </summary>
        [System.ComponentModel.DefaultValue(BarcodeSizeMode.Normal)]
        public BarcodeSizeMode SizeMode
        {
            get
            {
                return _sizeMode;
            }
            set
            {
                if (this._sizeMode == value)
                {
                    return;
                }
                this._sizeMode = value;
                this.NotifyChangeValue();
            }
        }

        double _barHeight = DefaultBarHeight;

        /// <summary>
        /// Gets or sets height of the bar-code (in twips).
        /// </summary>
        [System.ComponentModel.DefaultValue(720d)]
        public double BarHeight
        {
            get
            {
                return _barHeight;
            }
            set
            {
                // Height must be strictly positive; zero and negative values throw.
                if (value <=0)
                {
                    throw new ArgumentOutOfRangeException("value", Strings.BarCodeBarHeightOutOfRange);
                }
                if (this._barHeight == value)
                {
                    return;
                }
                this._barHeight = value;
                this.NotifyChangeValue();
            }
        }

        double _suppSpacing = DefaultSupplementSpacing;
        /// <summary>
        /// Gets or sets a value that describes the space between the main symbol and the supplement symbol (in thousandths of an inch).
        /// </summary>
        [System.ComponentModel.DefaultValue(150d)]
        public double SupplementSpacing
        {
            get
            {
                return _suppSpacing;
            }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", Strings.BarCodeSupplementSpacingOutOfRange);
                }
                if (this._suppSpacing == value)
                {
                    return;
                }
                _suppSpacing = value;
                this.NotifyChangeValue();
            }
        }        
        /// <summary>
        /// True when any field differs from its default, so an instance that only holds defaults
        /// can be omitted when saving. The module size is compared to 0, which matches
        /// DefaultModuleSize.
        /// </summary>
        internal bool ShouldSerialize()
        {
            return _xDim != 0 || _ratioNarrowWide != DefaultNarrowWideRatio || _sizeMode != DefaultSizeMode 
                || _barHeight != DefaultBarHeight || _suppSpacing != DefaultSupplementSpacing;
        }

        /// <summary>
        /// Fields are written directly, so resetting raises no change notification even when values
        /// differ from the defaults.
        /// </summary>
        internal void Reset()
        {
            _ratioNarrowWide = DefaultNarrowWideRatio;
            _xDim = DefaultModuleSize;
            _sizeMode = DefaultSizeMode;
            _barHeight = DefaultBarHeight;
            _suppSpacing = DefaultSupplementSpacing;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.</param>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Only another BarcodeSizeOptions can be equal. Null or any other type gives false.
            var other = obj as BarcodeSizeOptions;
            if (other == null)
            {
                return false;
            }
            return 
                _xDim == other._xDim 
                && _ratioNarrowWide == other._ratioNarrowWide
                && _sizeMode == other._sizeMode
                && _barHeight == other._barHeight
                && _suppSpacing == other._suppSpacing;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public override object Clone()
        {
            // Copies field by field through AssignFrom, so the clone starts with no listeners from
            // the source beyond what the base constructor sets up.
            var result = new BarcodeSizeOptions();
            result.AssignFrom(this);
            return result;
        }

        /// <summary>
        /// Assigns options from the specified source.
        /// </summary>
        /// <param name="source">The source option to assign from.</param>
        public override void AssignFrom(C1.BarCode.BarCodeOptionsBase source)
        {
            var other = source as BarcodeSizeOptions;
            if (other == null)
            {
                return;
            }
            this._xDim = other._xDim;
            this._ratioNarrowWide = other._ratioNarrowWide;
            this._sizeMode = other._sizeMode;
            this._barHeight = other._barHeight;
            this._suppSpacing = other._suppSpacing;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Each field is truncated to int before XOR, so fractional differences do not change
            // the hash. For example, ratios 2.5 and 2.9 both contribute 2. Objects that are equal
            // under Equals compare every field exactly, so they always produce the same hash.
            return (int)_xDim ^ (int)_ratioNarrowWide ^ (int)_sizeMode ^ (int)_barHeight ^ (int)_suppSpacing;
        }

        /// <summary>
        /// Returns the string represents current instance.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current instance.
        /// </returns>
        public override string ToString()
        {
            // Shows only the type name, never the option values.
            return "(" + this.GetType().Name + ")";
        }
    }
}
