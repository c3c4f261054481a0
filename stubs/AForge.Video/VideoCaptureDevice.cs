// Stand-in for AForge.Video.DirectShow's VideoCaptureDevice (a camera is a device), holding only the members the program calls: with no DirectShow here it starts and stops but delivers no frame.
using System;
using System.Drawing;

namespace AForge.Video
{
    public class NewFrameEventArgs : EventArgs
    {
        public Bitmap Frame { get; }

        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);
}

namespace AForge.Video.DirectShow
{
    /// <summary>
    /// The camera named by its moniker string.
    /// </summary>
    public class VideoCaptureDevice
    {
        public string Source { get; }
        public bool IsRunning { get; private set; }

        public event AForge.Video.NewFrameEventHandler NewFrame;

        public VideoCaptureDevice(string deviceMoniker)
        {
            Source = deviceMoniker;
        }

        public void Start()
        {
            IsRunning = true;
        }

        public void SignalToStop()
        {
            IsRunning = false;
        }

        public void WaitForStop()
        {
            IsRunning = false;
        }

        /// <summary>
        /// Hands a frame to the NewFrame handlers, as the device's capture thread does.
        /// </summary>
        protected void OnNewFrame(Bitmap frame)
        {
            NewFrame?.Invoke(this, new AForge.Video.NewFrameEventArgs(frame));
        }
    }
}
