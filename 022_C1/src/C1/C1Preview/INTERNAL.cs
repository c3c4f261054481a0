/*
 * Small support types for the preview namespace: a registry of services keyed by type, warning
 * records holding a code, text and source object, a typed list of those warnings, and a
 * two-segment linear mapping between zoom factors and slider positions. The types share no state;
 * each instance keeps its own fields.
 */
namespace C1.C1Preview
{

  /** 
   *
   * Default implementation for IServiceProvider.
   *
   */
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public class ServiceBag : System.IServiceProvider
  {
    #region Service bag

    /// <summary>
    /// Keeps the first registration for a type, so a second AddService with the same key is
    /// silently ignored; call RemoveService first to replace a service. A null serviceType makes
    /// the Dictionary lookup throw ArgumentNullException.
    /// </summary>
    public void AddService(System.Type serviceType, object service)
    {
      if (!myThis.ContainsKey(serviceType))
      {
        myThis.Add(serviceType, service);
      }
    }

    /// <summary>
    /// Removing a type that was never added does nothing.
    /// </summary>
    public void RemoveService(System.Type serviceType)
    {
      if (myThis.ContainsKey(serviceType))
      {
        myThis.Remove(serviceType);
      }
    }

    /// <summary>
    /// An unregistered type yields null rather than an exception.
    /// </summary>
    public object GetService(System.Type serviceType)
    {
      if (myThis.ContainsKey(serviceType))
      {
        return myThis[serviceType];
      }
      return null;
    }

    #endregion Service bag

    // PRIVATE ITEMS

    #region Implementation
    private System.Collections.Generic.Dictionary<System.Type, object> myThis =
      new System.Collections.Generic.Dictionary<System.Type, object>();
    #endregion Implementation
  }

  public class Warning
  {

    #region Public interface

    public Warning(GenerateErrorEnum code, string description, object source)
      : this()
    {
      myCode = code;
      myDescription = description;
      mySource = source;
    }

    public GenerateErrorEnum Code
    {
      get
      {
        return myCode;
      }
    }

    /// <summary>
    /// A null description passed to the constructor reads back as an empty string.
    /// </summary>
    public string Description
    {
      get
      {
        if (myDescription != null)
        {
          return myDescription;
        }
        return System.String.Empty;
      }
    }

    public object Source
    {
      get
      {
        return mySource;
      }
    }

    #endregion Public interface

    #region Implementation

    /// <summary>
    /// Chained by the public constructor; being private, it stops outside code from creating a
    /// warning without a code.
    /// </summary>
    private Warning()
    {
    }

    private GenerateErrorEnum myCode;

    private string myDescription;

    private object mySource;

    #endregion Implementation
  }

  public class WarningCollection : System.Collections.CollectionBase
  {
    /// <summary>
    /// Returns the index the warning was stored at, which equals the count before the call.
    /// </summary>
    public int Add(Warning item)
    {
      return InnerList.Add(item);
    }

    public Warning this[int index]
    {
      get
      {
        return ((Warning)(InnerList[index]));
      }
    }
  }

  /// <summary>
  /// Maps minZoom..1 onto the lower half of the slider and 1..maxZoom onto the upper half, each
  /// half linear, so zoom 1 sits at the midpoint.
  /// </summary>
  public class ZoomSliderScale
  {
    public ZoomSliderScale(double minZoom, double maxZoom, int minSlider, int maxSlider)
    {
      myMinZoom = minZoom;
      myMaxZoom = maxZoom;
      myMinSlider = minSlider;
      myMaxSlider = maxSlider;
      // The midpoint may be fractional: a slider of 0..99 gives 49.5.
      myMidSlider = myMinSlider + ((myMaxSlider - myMinSlider) / 2.0);
      // Example used below: zoom 0.1..4 on slider 0..100 gives mid 50, low step 0.9/50 = 0.018 and
      // high step 3/50 = 0.06 per slider unit.
      myStepLow = (1.0 - minZoom) / (myMidSlider - myMinSlider);
      myStepHigh = (maxZoom - 1.0) / (myMaxSlider - myMidSlider);
    }

    public int SliderValue(double zoomFactor)
    {
      if (zoomFactor < 1)
      {
        // Zoom 0.5 gives 0 + round(0.4 / 0.018) = round(22.2) = 22.
        return myMinSlider + (int)System.Math.Round((zoomFactor - myMinZoom) / myStepLow);
      }
      else
      {
        // Measured back from the top end: zoom 2.5 gives 100 + round(-1.5 / 0.06) = 75, and zoom
        // exactly 1 lands here at 50.
        return myMaxSlider + (int)System.Math.Round((zoomFactor - myMaxZoom) / myStepHigh);
      }
    }

    public double ZoomFactor(int sliderValue)
    {
      if (sliderValue < myMidSlider)
      {
        return myMinZoom + (myStepLow * (sliderValue - myMinSlider));
      }
      else if (sliderValue > myMidSlider)
      {
        // Slider 75 gives 4 + 0.06 * (75 - 100) = 2.5.
        return myMaxZoom + (myStepHigh * (sliderValue - myMaxSlider));
      }
      else
      {
        // Reached only when the midpoint is a whole number, that is, when the slider span is even.
        return 1.0;
      }
    }

    private double myMinZoom;
    private double myMaxZoom;
    private int myMinSlider;
    private int myMaxSlider;
    private double myMidSlider;
    private double myStepLow;
    private double myStepHigh;
  }

}
