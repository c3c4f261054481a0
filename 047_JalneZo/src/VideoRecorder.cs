/*
 * Saves camera stills as JPEG files and clips as numbered JPEG frames plus a microphone WAV.
 * StartBuffering opens one capture device per camera moniker and one recorder per microphone GUID,
 * each feeding a TimedBuffer that drops entries older than its window, and StopBuffering stops and
 * forgets them. Photo takes the newest buffered frame, or captures one frame on the spot for a
 * camera that is not buffered. Record waits until its window ends and then writes what the buffers
 * hold for that window. Device callbacks run on their own threads, so the shown buffer reads and
 * writes lock the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using AForge.Video.DirectShow;
using NAudio.Wave;

namespace JalneZo
{
    public partial class Common
    {
        /// <summary>
        /// 静止画と動画の保存: カメラ(AForge)の映像をJPEGで、マイク(NAudio)の音をWAVで保存する
        /// </summary>
        public static class VideoRecorder
        {
            /// <summary>
            /// 保存先: PhotoNo/FolderPath 0 は機能のフォルダ、他は静止画の保存先一覧(PhotoGenerateData)の名前
            /// </summary>
            private static string Folder(string folderPath, int no, int index)
            {
                string folder = no == 0 ? folderPath : MotoData.m_CommonData.PhotoGenerateData[index].Name;
                // CreateDirectory also creates missing parent folders and does nothing if the
                // folder exists, so saving can follow directly.
                Directory.CreateDirectory(folder);
                return folder;
            }

            /// <summary>
            /// seconds秒の間カメラの映像を集める(届かなければ空)
            /// </summary>
            private static List<Bitmap> Capture(string moniker, double seconds, int maxFrames)
            {
                var frames = new List<Bitmap>();
                VideoCaptureDevice device = new VideoCaptureDevice(moniker);
                device.NewFrame += (s, e) =>
                {
                    lock (frames)
                    {
                        if (frames.Count < maxFrames)
                        {
                            // The frame is cloned because the bitmap handed to the handler belongs
                            // to the device and is not kept after the handler returns.
                            frames.Add((Bitmap)e.Frame.Clone());
                        }
                    }
                };
                device.Start();
                DateTime end = DateTime.Now.AddSeconds(seconds);
                // Polls every 20 ms and stops early once maxFrames frames have arrived, so a
                // one-frame capture returns as soon as the first frame comes.
                while (DateTime.Now < end && frames.Count < maxFrames)
                {
                    Thread.Sleep(20);
                }
                device.SignalToStop();
                // Waiting for the stop ensures no handler adds a frame after the list is copied.
                device.WaitForStop();
                lock (frames)
                {
                    return frames.ToList();
                }
            }

            public static void Photo(FuncClass_Photo func, DateTime time)
            {
                // 動画機能が動かしているカメラはその最新の映像を使う
                List<Bitmap> frames = _Cameras.TryGetValue(func.Moniker, out TimedBuffer<Bitmap> camera)
                    ? camera.Between(DateTime.MinValue, DateTime.MaxValue).AsEnumerable().Reverse().Take(1).ToList()
                    : Capture(func.Moniker, MotoData.m_CommonData.TimeoutData.Timeout / 1000.0, 1);
                if (frames.Count == 0)
                {
                    CameraNotFound(func.CameraPath);
                    return;
                }
                string path = Path.Combine(Folder(func.FolderPath, func.PhotoNo, func.Index), time.ToString("yyyyMMddHHmmss") + ".jpg");
                frames[0].Save(path, ImageFormat.Jpeg);
            }

            /// <summary>
            /// 接続中に動いているカメラ(モニカごと)とマイク(GUIDごと)の、時刻付きの直近の映像と音
            /// </summary>
            private class TimedBuffer<T>
            {
                public double Seconds;
                public readonly List<KeyValuePair<DateTime, T>> Items = new List<KeyValuePair<DateTime, T>>();
                public Action Stop;
                public WaveFormat Format;

                /// <summary>
                /// 追加して、Seconds秒より古いものを捨てる
                /// </summary>
                public void Add(T item)
                {
                    lock (Items)
                    {
                        Items.Add(new KeyValuePair<DateTime, T>(DateTime.Now, item));
                        // With Seconds 8, an item added at 12:00:10 drops every item stamped
                        // before 12:00:02.
                        Items.RemoveAll(i => i.Key < DateTime.Now.AddSeconds(-Seconds));
                    }
                }

                public List<T> Between(DateTime from, DateTime to)
                {
                    lock (Items)
                    {
                        return Items.Where(i => from <= i.Key && i.Key <= to).Select(i => i.Value).ToList();
                    }
                }
            }
            private static readonly Dictionary<string, TimedBuffer<Bitmap>> _Cameras = new Dictionary<string, TimedBuffer<Bitmap>>();
            private static readonly Dictionary<string, TimedBuffer<byte[]>> _Mikes = new Dictionary<string, TimedBuffer<byte[]>>();

            private static double Seconds(string text)
            {
                // Text that does not parse counts as 0 seconds.
                return double.TryParse(text, out double seconds) ? seconds : 0;
            }

            /// <summary>
            /// 動画機能のカメラとマイクを動かし、Before+After秒(機能の最大)の映像と音を持ち続ける
            /// </summary>
            public static void StartBuffering(IEnumerable<FuncClass_Video> funcs)
            {
                foreach (IGrouping<string, FuncClass_Video> camera in funcs.GroupBy(f => f.Moniker))
                {
                    // One device serves every function on the same camera, so the window is the
                    // largest Before+After among them: functions with 5+3 and 2+10 give a 12 s
                    // buffer.
                    var buffer = new TimedBuffer<Bitmap>() { Seconds = camera.Max(f => Seconds(f.Before) + Seconds(f.After)) };
                    VideoCaptureDevice device = new VideoCaptureDevice(camera.Key);
                    device.NewFrame += (s, e) => buffer.Add((Bitmap)e.Frame.Clone());
                    device.Start();
                    buffer.Stop = () => { device.SignalToStop(); device.WaitForStop(); };
                    _Cameras[camera.Key] = buffer;
                }
                // Only functions that enable sound and whose microphone GUID matches an installed
                // device get a recorder.
                foreach (IGrouping<string, FuncClass_Video> mike in funcs.Where(f => f.WaveEna > 0 && MikeDeviceNo(f.MikeGuid) >= 0).GroupBy(f => f.MikeGuid))
                {
                    WaveInEvent waveIn = new WaveInEvent() { DeviceNumber = MikeDeviceNo(mike.Key) };
                    var buffer = new TimedBuffer<byte[]>() { Seconds = mike.Max(f => Seconds(f.Before) + Seconds(f.After)), Format = waveIn.WaveFormat };
                    // Only the first BytesRecorded bytes of e.Buffer are recorded data, so just
                    // those are copied.
                    waveIn.DataAvailable += (s, e) => buffer.Add(e.Buffer.Take(e.BytesRecorded).ToArray());
                    waveIn.StartRecording();
                    buffer.Stop = () => { waveIn.StopRecording(); waveIn.Dispose(); };
                    _Mikes[mike.Key] = buffer;
                }
            }

            public static void StopBuffering()
            {
                foreach (var buffer in _Cameras.Values) buffer.Stop();
                foreach (var buffer in _Mikes.Values) buffer.Stop();
                // After clearing, Photo captures directly and Record finds no buffer until
                // StartBuffering runs again.
                _Cameras.Clear();
                _Mikes.Clear();
            }

            /// <summary>
            /// 条件成立のBefore秒前からAfter秒後までの映像(連番JPEG)と、WaveEna の時はマイクの音(WAV)を、時刻名のフォルダに保存する
            /// </summary>
            public static void Record(FuncClass_Video func, DateTime time)
            {
                string folder = Path.Combine(func.FolderPath, time.ToString("yyyyMMddHHmmss"));
                Directory.CreateDirectory(folder);
                DateTime from = time.AddSeconds(-Seconds(func.Before));
                DateTime to = time.AddSeconds(Seconds(func.After));
                // For a trigger at 12:00:00 with Before "5" and After "3", from is 11:59:55 and to
                // is 12:00:03, so this blocks the calling thread until 12:00:03 so the later
                // frames are in the buffer.
                TimeSpan wait = to - DateTime.Now;
                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep(wait);
                }
                // Sound is written only when enabled and the microphone is being buffered; its
                // WaveFormat supplies the WAV header.
                if (func.WaveEna > 0 && _Mikes.TryGetValue(func.MikeGuid, out TimedBuffer<byte[]> mike))
                {
                    using (WaveFileWriter writer = new WaveFileWriter(Path.Combine(folder, "sound.wav"), mike.Format))
                    {
                        mike.Between(from, to).ForEach(b => writer.Write(b, 0, b.Length));
                    }
                }
                List<Bitmap> frames = _Cameras.TryGetValue(func.Moniker, out TimedBuffer<Bitmap> camera) ? camera.Between(from, to) : new List<Bitmap>();
                for (int i = 0; i < frames.Count; i++)
                {
                    // Frames are named by position with six digits, 000000.jpg, 000001.jpg and so
                    // on, so they sort in capture order.
                    frames[i].Save(Path.Combine(folder, i.ToString("D6") + ".jpg"), ImageFormat.Jpeg);
                }
                // This also reports a camera that was never buffered, since that case yields an
                // empty list.
                if (frames.Count == 0)
                {
                    CameraNotFound(func.CameraPath);
                }
            }

            private static void CameraNotFound(string cameraPath)
            {
                MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("カメラ") + " " + cameraPath + App.GetWord("が見つかりません。"), LogoutClass.MessageType.Error);
            }

            /// <summary>
            /// ProductGuid からマイクの番号を探す(無ければ -1)
            /// </summary>
            private static int MikeDeviceNo(string guid)
            {
                for (int i = 0; i < WaveIn.DeviceCount; i++)
                {
                    // The first device whose product GUID text equals guid wins.
                    if (WaveIn.GetCapabilities(i).ProductGuid.ToString() == guid)
                    {
                        return i;
                    }
                }
                return -1;
            }
        }
    }
}
