// Stand-in for AForge.Video.DirectShow's device enumeration (a camera is a device): holding only the members the program calls, it lists one stand-in camera.
using System;
using System.Collections.Generic;

namespace AForge.Video.DirectShow
{
    /// <summary>
    /// DirectShow filter categories that the program enumerates.
    /// </summary>
    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    /// <summary>
    /// One device: its display name and moniker string.
    /// </summary>
    public class FilterInfo
    {
        public string Name { get; }
        public string MonikerString { get; }

        public FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }
    }

    /// <summary>
    /// The devices of a category; with no DirectShow here the video inputs are one stand-in camera.
    /// </summary>
    public class FilterInfoCollection : List<FilterInfo>
    {
        public FilterInfoCollection(Guid category)
        {
            if (category == FilterCategory.VideoInputDevice)
            {
                Add(new FilterInfo("Stand-in camera", "@device:standin:camera0"));
            }
        }
    }
}
