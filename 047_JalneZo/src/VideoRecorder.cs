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
                            frames.Add((Bitmap)e.Frame.Clone());
                        }
                    }
                };
                device.Start();
                DateTime end = DateTime.Now.AddSeconds(seconds);
                while (DateTime.Now < end && frames.Count < maxFrames)
                {
                    Thread.Sleep(20);
                }
                device.SignalToStop();
                device.WaitForStop();
                lock (frames)
                {
                    return frames.ToList();
                }
            }

            public static void Photo(FuncClass_Photo func, DateTime time)
            {
                List<Bitmap> frames = Capture(func.Moniker, MotoData.m_CommonData.TimeoutData.Timeout / 1000.0, 1);
                if (frames.Count == 0)
                {
                    MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("カメラ") + " " + func.CameraPath + App.GetWord("が見つかりません。"), LogoutClass.MessageType.Error);
                    return;
                }
                string path = Path.Combine(Folder(func.FolderPath, func.PhotoNo, func.Index), time.ToString("yyyyMMddHHmmss") + ".jpg");
                frames[0].Save(path, ImageFormat.Jpeg);
            }

            /// <summary>
            /// 条件成立からAfter秒の映像(連番JPEG)と、WaveEna の時はマイクの音(WAV)を、時刻名のフォルダに保存する
            /// </summary>
            public static void Record(FuncClass_Video func, DateTime time)
            {
                string folder = Path.Combine(Folder(func.FolderPath, 0, 0), time.ToString("yyyyMMddHHmmss"));
                Directory.CreateDirectory(folder);
                double seconds = double.TryParse(func.After, out double after) ? after : 0;
                WaveInEvent waveIn = null;
                WaveFileWriter writer = null;
                int device = MikeDeviceNo(func.MikeGuid);
                if (func.WaveEna > 0 && device >= 0)
                {
                    waveIn = new WaveInEvent() { DeviceNumber = device };
                    writer = new WaveFileWriter(Path.Combine(folder, "sound.wav"), waveIn.WaveFormat);
                    WaveFileWriter target = writer;
                    waveIn.DataAvailable += (s, e) => target.Write(e.Buffer, 0, e.BytesRecorded);
                    waveIn.StartRecording();
                }
                try
                {
                    List<Bitmap> frames = Capture(func.Moniker, seconds, int.MaxValue);
                    for (int i = 0; i < frames.Count; i++)
                    {
                        frames[i].Save(Path.Combine(folder, i.ToString("D6") + ".jpg"), ImageFormat.Jpeg);
                    }
                    if (frames.Count == 0)
                    {
                        MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("カメラ") + " " + func.CameraPath + App.GetWord("が見つかりません。"), LogoutClass.MessageType.Error);
                    }
                }
                finally
                {
                    waveIn?.StopRecording();
                    waveIn?.Dispose();
                    writer?.Dispose();
                }
            }

            /// <summary>
            /// ProductGuid からマイクの番号を探す(無ければ -1)
            /// </summary>
            private static int MikeDeviceNo(string guid)
            {
                for (int i = 0; i < WaveIn.DeviceCount; i++)
                {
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
