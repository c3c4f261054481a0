namespace C1.LiveLinq {
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Globalization;
    using System.IO;

    /// <summary>
    /// A class to write messages to the debugger output.
    /// </summary>
    internal static class Trace {
        const int methodNameLength = 70;
        private static TextWriter _bufferWriter;
        private static StringBuilder _buffer;
        private static int _indent;

        private static MethodBase FindCallingMethod() {
            StackFrame[] frames = new StackTrace().GetFrames();
            if (frames == null) {
                return null;
            }

            // Find the first method in the call stack that is not on the Trace
            // class or part of the .NET system classes.
            foreach (StackFrame frame in frames) {
                MethodBase methodBase = frame.GetMethod();

                if (methodBase.DeclaringType.Name != "Trace" && methodBase.DeclaringType.Assembly != typeof(int).Assembly && methodBase.DeclaringType.Assembly != typeof(StringBuilder).Assembly && methodBase.Name != "DynamicCall") {
                    return methodBase;
                }
            }

            return null;
        }

        [Conditional("TRACE")]
        public static void WriteLine(string message, TraceMessageParameters parameters) {
            var buffer = new StringBuilder(message.Length + 30);

            // If requested, insert a timestamp.
            if ((parameters & TraceMessageParameters.ShowTime) == TraceMessageParameters.ShowTime) {
                buffer.Append(DateTime.Now.ToLongTimeString()).Append('\t');
            }

            if (((parameters & TraceMessageParameters.Default) == TraceMessageParameters.Default)) {
                int startPos = buffer.Length;
                MethodBase caller = FindCallingMethod();

                // Print the classname and method name where this method was called:
                buffer.Append(caller.DeclaringType.Name).Append('.').Append(caller.Name);

                // Pad the output to a certain number of characters
                int charCount = buffer.Length - startPos;
                if (charCount < methodNameLength) {
                    buffer.Append(' ', methodNameLength - charCount);
                }
            }

            AppendIndent(buffer, Indent);

            int indentedPrefixLen = buffer.Length;
            int lineOffset = 0;
            for (int lineEnd; (lineEnd = message.IndexOf(Environment.NewLine, lineOffset)) != -1; lineOffset = lineEnd + Environment.NewLine.Length) {
                buffer.Append(message, lineOffset, lineEnd - lineOffset);
                buffer.AppendLine();
                buffer.Append(' ', indentedPrefixLen);
            }

            buffer.Append(message, lineOffset, message.Length - lineOffset);

            WriteToOutput(buffer.ToString());
        }

        private static void AppendIndent(StringBuilder msg, int indent) {
            msg.Append(' ', indent * IndentSize);
        }

        private static void WriteToOutputOmittingBuffering(string msg) {
            Debug.WriteLine(msg);
        }

        private static void WriteToOutput(string msg) {
            if (!UseBuffer) {
                WriteToOutputOmittingBuffering(msg);
            } else {
                if (_bufferWriter == null) {
                    _buffer = new StringBuilder();
                    _bufferWriter = new StringWriter(_buffer);
                }

                _bufferWriter.WriteLine(msg);
            }
        }

        public static bool UseBuffer { get; set; }

        public static void FlushBuffer() {
            if (_buffer != null) {
                WriteToOutputOmittingBuffering(_buffer.ToString());
            }
        }

        public static void ClearBuffer() {
            if (_buffer != null) {
                _buffer.Remove(0, _buffer.Length);
            }
        }

        public static void CopyBufferTo(TextWriter destination) {
            if (_buffer != null) {
                destination.Write(_buffer.ToString());
            }
        }

        public static string BufferAsString() {
            if (_buffer == null) {
                return string.Empty;
            } else {
                return _buffer.ToString();
            }
        }

        [Conditional("TRACE")]
        public static void WriteLineIf(bool condition, string message) {
#if TRACE
            if (condition) {
                WriteLine(message);
            }
#endif
        }

        [Conditional("TRACE")]
        public static void WriteLineIf(bool condition, string format, params object[] args) {
#if TRACE
            if (condition) {
                WriteLine(format, args);
            }
#endif
        }

        [Conditional("TRACE")]
        public static void WriteLine(string format, params object[] args) {
#if TRACE
            if (String.IsNullOrEmpty(format)) {
                WriteLine(String.Empty);
            } else {
                WriteLine(String.Format(CultureInfo.CurrentCulture, format, args));
            }
#endif
        }

        [Conditional("TRACE")]
        public static void WriteLine(string message) {
#if TRACE
            WriteLine(message, TraceMessageParameters.Default);
#endif
        }

        [Conditional("TRACE")]
        public static void WriteLine(object obj, TraceMessageParameters parameters) {
#if TRACE
            WriteLine(obj == null ? "null" : obj.ToString(), parameters);
#endif
        }

        [Conditional("TRACE")]
        public static void WriteAllIf(bool condition, string header, IEnumerable items) {
#if TRACE
            if (condition) {
                WriteAll(header, items);
            }
#endif
        }

        [Conditional("TRACE")]
        public static void WriteAll(string header, IEnumerable items) {
#if TRACE
            WriteAll(header, items, TraceMessageParameters.Default);
#endif
        }

        [Conditional("TRACE")]
        public static void WriteAll(string header, IEnumerable items, TraceMessageParameters parameters) {
            if (!String.IsNullOrEmpty(header)) {
                WriteLine(header, parameters);
            }

            int i = 0;
            foreach (var item in items) {
                string itemValue;
                if (item != null) {
                    itemValue = string.Concat(i.ToString(), ". ", item, ": ", item.GetType().Name);
                } else {
                    itemValue = string.Concat(i.ToString(), ". null");
                }

                WriteLine(itemValue);
                ++i;
            }

            if (!String.IsNullOrEmpty(header)) {
                WriteLine("");
            }
        }

        #region Indent

        const int IndentSize = 4;

        static int Indent {
            get {
                return _indent;
            }

            set {
                _indent = value;
            }
        }

        [Conditional("TRACE")]
        public static void IncrementIndent() {
            Indent++;
        }

        [Conditional("TRACE")]
        public static void DecrementIndent() {
            Indent--;
        }
        #endregion Indent

        #region Other
        public static void WriteCallStack() {
        }

        #region IsEnabledFor
        public static bool IsEnabledFor(Type type) {
#if TRACE
            return true;
#else
            return false;
#endif
        }
        #endregion IsEnabledFor

        #endregion Other
    }
}
