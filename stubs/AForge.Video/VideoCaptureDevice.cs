// Stand-in for AForge.Video.DirectShow's VideoCaptureDevice (a camera is a device), holding only the members the program calls: with no DirectShow here it delivers a blank 320x240 frame ten times a second while running.
using System;
using System.Drawing;
using System.Threading;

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

        private Thread _thread;

        public void Start()
        {
            IsRunning = true;
            _thread = new Thread(() =>
            {
                while (IsRunning)
                {
                    using (Bitmap frame = new Bitmap(320, 240))
                    {
                        OnNewFrame(frame);
                    }
                    Thread.Sleep(100);
                }
            }) { IsBackground = true };
            _thread.Start();
        }

        public void SignalToStop()
        {
            IsRunning = false;
        }

        public void WaitForStop()
        {
            IsRunning = false;
            _thread?.Join();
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
