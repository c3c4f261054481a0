/*
 * Reads from a network stream under a time limit by racing the read against a delay, returning -1
 * if the delay finishes first.
 */
using System;
using System.ComponentModel;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UtfUnknown;

namespace JalneZo {
    public partial class Common : INotifyPropertyChanged {
        public partial class ConnectionStatusClass : INotifyPropertyChanged {
            private static async Task<int> ReadWithTimeoutAsync(System.Net.Sockets.NetworkStream stream, byte[] buffer, int timeoutMs, CancellationToken token) {
                var readTask = stream.ReadAsync(buffer, 0, buffer.Length, token);
                var timeoutTask = Task.Delay(timeoutMs, token);
                // WhenAny does not throw, so a failed read still counts as completed.
                var completed = await Task.WhenAny(readTask, timeoutTask);
                if (completed == timeoutTask)
                    return -1; // Timeout
                // Awaiting the finished read gives the byte count, where 0 means the peer closed,
                // or rethrows its exception.
                return await readTask;
            }
        }
    }
}
