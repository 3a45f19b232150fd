/*
 * Central logger that filters messages by a global level and formats them in a per-thread
 * StringBuilder. HandleLog wraps each message in Unity rich-text color tags with an author label
 * before it goes to Debug.Log, LogWarning or LogError. Each public method checks LogLv against its
 * level, fills Builder, calls HandleLog, and clears Builder so the buffer is empty for the next
 * call on that thread. Overloads that take a Color convert it with ColorToHex and forward to the
 * overload taking a hex string.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Peldatia.FirmWare
{
    public static partial class ULogger
    {
        /// <summary>
        /// The order of the levels matters: each method returns when LogLv is below its level.
        /// ERROR lets only errors through, DEBUG lets everything through, and NONE blocks every
        /// level-checked call.
        /// </summary>
        public enum LogLevel
        {
            NONE, ERROR, WARN, LOG, DEBUG
        }

        private static readonly StringBuilder _mainThreadBuilder;
        private static readonly StringBuilder _subThreadBuilder;

        /// <summary>
        /// Starts at NONE, so level-checked calls print nothing until LogLv is raised.
        /// </summary>
        static LogLevel llv = LogLevel.NONE;
        public static LogLevel LogLv { get { return llv; } set { llv = value; } }

        /// <summary>
        /// A ThreadStatic field gets an initializer value only on the first thread, so the buffer
        /// is created lazily in Builder instead.
        /// </summary>
        [System.ThreadStatic]
        private static StringBuilder _threadBuilder;

        /// <summary>
        /// Each thread gets its own buffer, created on first use.
        /// </summary>
        private static StringBuilder Builder { get { return _threadBuilder ?? (_threadBuilder = new StringBuilder(1024)); } }

        #region 配置样式

        /// <summary>
        /// The default colors by position: Item1 for generic Dbg, Item2 for Log and non-generic
        /// Dbg, Item3 for Warn, Item4 for Error.
        /// </summary>
        static readonly System.Tuple<string, string, string, string> _logDefaultColor = new System.Tuple<string, string, string, string>(
            "#888888ff", "#ffffffff", "#6f6f3fff", "#7f3f4fff"
            );

        private static System.Tuple<string, string, string, string> LogDefaultColor { get { return _logDefaultColor; } }

        /// <summary>
        /// Maps an author id to a color pair, of which HandleLog uses only Item1, to color the id.
        /// Ids not listed here are shown as 未知 instead of the number.
        /// </summary>
        static readonly Dictionary<int, System.Tuple<string, string>> _logAuthorColor = new Dictionary<int, System.Tuple<string, string>>()
        {
            { 1, new System.Tuple<string, string>("#7f72b0","#ffffff") },
        };

        public static Dictionary<int, System.Tuple<string, string>> LogAuthorColor { get { return _logAuthorColor; } }

        #endregion
        static ULogger()
        {
            _mainThreadBuilder = new StringBuilder(1024);
            _subThreadBuilder = new StringBuilder(1024);
        }

        #region 对外接口

        #region Debug级别
        /// <summary>
        /// 行内文本，显示在logCat中
        /// </summary>
        public static void Dbg(int authorId, string content)
        {
            if (LogLv < LogLevel.DEBUG) return;
            // Plain-content overloads wrap the text in a fresh StringBuilder, so they neither use
            // nor clear the shared Builder, and braces in the content print as they are.
            Debug.Log(HandleLog(new StringBuilder(content), LogDefaultColor.Item2, authorId));
        }
        /// <summary>
        /// 行内文本(格式化)，显示在logCat中
        /// </summary>
        public static void Dbg(int authorId, string format, params object[] args)
        {
            if (LogLv < LogLevel.DEBUG) return;
            // An empty args array still goes through AppendFormat, so literal braces in format
            // must be doubled.
            Builder.AppendFormat(format, args);
            Debug.Log(HandleLog(Builder, LogDefaultColor.Item2, authorId));
            Builder.Clear();
        }
        /// <summary>
        /// 行内文本，显示在logCat中, 以指定颜色打印
        /// </summary>
        public static void DbgWithColor(int authorId, Color color, string content)
        {
            if (LogLv < LogLevel.DEBUG) return;
            DbgWithColor(authorId, ColorToHex(color), content);
        }
        /// <summary>
        /// 行内文本(格式化)，显示在logCat中, 以指定颜色打印
        /// </summary>
        public static void DbgWithColor(int authorId, Color color, string format, params object[] args)
        {
            if (LogLv < LogLevel.DEBUG) return;
            DbgWithColor(authorId, ColorToHex(color), format, args);
        }

        /// <summary>
        /// 行内文本(格式化)，以指定颜色打印
        /// </summary>
        public static void DbgWithColor(int authorId, string colorTex, string format, params object[] args)
        {
            // No level check here. The Color overload above checks before forwarding, but a direct
            // call prints even at NONE.
            Builder.AppendFormat(format, args);
            Debug.Log(HandleLog(Builder, colorTex, authorId));
            Builder.Clear();
        }

        #endregion

        #region Log级别
        /// <summary>
        /// 行内文本，显示在logCat中
        /// </summary>
        public static void Log(int authorId, string content)
        {
            if (LogLv < LogLevel.LOG) return;
            Debug.Log(HandleLog(new StringBuilder(content), LogDefaultColor.Item2, authorId));
        }
        /// <summary>
        /// 行内文本(格式化)，显示在logCat中
        /// </summary>
        public static void Log(int authorId, string format, params object[] args)
        {
            if (LogLv < LogLevel.LOG) return;
            Builder.AppendFormat(format, args);
            Debug.Log(HandleLog(Builder, LogDefaultColor.Item2, authorId));
            Builder.Clear();
        }

        /// <summary>
        /// 行内文本, 以指定颜色打印
        /// </summary>
        public static void LogWithColor(int authorId, Color color, string format, params object[] args)
        {
            if (LogLv < LogLevel.LOG) return;
            // Forwards to the hex overload, which, like the other string-color overloads, writes
            // through Debug.Log.
            LogWithColor(authorId, ColorToHex(color), format, args);
        }

        /// <summary>
        /// 行内文本, 以指定颜色打印
        /// </summary>
        public static void LogWithColor(int authorId, string colorTex, string format, params object[] args)
        {
            Builder.AppendFormat(format, args);
            Debug.Log(HandleLog(Builder, colorTex, authorId));
            Builder.Clear();
        }

        #endregion

        #region Warn级别
        /// <summary>
        /// 行内文本，显示在logCat中
        /// </summary>
        public static void Warn(int authorId, string content)
        {
            if (LogLv < LogLevel.WARN) return;
            Debug.LogWarning(HandleLog(new StringBuilder(content), LogDefaultColor.Item3, authorId));
        }
        /// <summary>
        /// 行内文本(格式化)，显示在logCat中
        /// </summary>
        public static void Warn(int authorId, string format, params object[] args)
        {
            if (LogLv < LogLevel.WARN) return;
            Builder.AppendFormat(format, args);
            Debug.LogWarning(HandleLog(Builder, LogDefaultColor.Item3, authorId));
            Builder.Clear();
        }
        /// <summary>
        /// 行内文本, 以指定颜色打印
        /// </summary>
        public static void WarnWithColor(int authorId, Color color, string format, params object[] args)
        {
            if (LogLv < LogLevel.WARN) return;
            WarnWithColor(authorId, ColorToHex(color), format, args);
        }

        /// <summary>
        /// 行内文本, 以指定颜色打印
        /// </summary>
        public static void WarnWithColor(int authorId, string colorTex, string format, params object[] args)
        {
            Builder.AppendFormat(format, args);
            // Writes through Debug.Log rather than LogWarning, so this colored warning appears at
            // normal log severity.
            Debug.Log(HandleLog(Builder, colorTex, authorId));
            Builder.Clear();
        }
        #endregion

        #region Error级别
        /// <summary>
        /// 行内文本，显示在logCat中
        /// </summary>
        public static void Error(int authorId, string content)
        {
            if (LogLv < LogLevel.ERROR) return;
            Debug.LogError(HandleLog(new StringBuilder(content), LogDefaultColor.Item4, authorId));
        }
        /// <summary>
        /// 行内文本(格式化)，显示在logCat中
        /// </summary>
        public static void Error(int authorId, string format, params object[] args)
        {
            if (LogLv < LogLevel.ERROR) return;
            Builder.AppendFormat(format, args);
            Debug.LogError(HandleLog(Builder, LogDefaultColor.Item4, authorId));
            Builder.Clear();
        }
        /// <summary>
        /// 行内文本
        /// </summary>
        public static void Error(int authorId, System.Exception exception)
        {
            if (LogLv < LogLevel.ERROR) return;
            // exception must not be null. The outer exception's type, message and stack trace come
            // first.
            Builder.AppendFormat("{0} output:\n{1}\n{2}",
                exception.GetType().FullName,
                exception.Message,
                exception.StackTrace);
            while (exception.InnerException != null)
            {
                // For A wrapping B, this adds a block headed "A internal B" with B's message and
                // trace, then moves on to B.
                Builder.AppendFormat("{0} internal {1} output:\n{2}\n{3}",
                    exception.GetType().FullName,
                    exception.InnerException.GetType().FullName,
                    exception.InnerException.Message,
                    exception.InnerException.StackTrace);
                exception = exception.InnerException;
            }
            // The whole chain is the message; no caller text is added.
            Debug.LogError(HandleLog(Builder, LogDefaultColor.Item4, authorId));
            Builder.Clear();
        }
        /// <summary>
        /// 行内文本(格式化)
        /// </summary>
        public static void Error(int authorId, string format, System.Exception exception)
        {
            if (LogLv < LogLevel.ERROR) return;
            Builder.AppendFormat("{0} output:\n{1}\n{2}",
                exception.GetType().FullName,
                exception.Message,
                exception.StackTrace);
            while (exception.InnerException != null)
            {
                Builder.AppendFormat("{0} internal {1} output:\n{2}\n{3}",
                    exception.GetType().FullName,
                    exception.InnerException.GetType().FullName,
                    exception.InnerException.Message,
                    exception.InnerException.StackTrace);
                exception = exception.InnerException;
            }
            // The rendered chain is taken out and the buffer emptied, so format can be applied in
            // the same buffer.
            string ex = Builder.ToString();
            Builder.Clear();
            // format gets the chain as its only argument, at {0}. A format without {0} drops the
            // exception text.
            Builder.AppendFormat(format, ex);
            Debug.LogError(HandleLog(Builder, LogDefaultColor.Item4, authorId));
            Builder.Clear();
        }
        /// <summary>
        /// 行内文本, 以指定颜色打印
        /// </summary>
        public static void ErrorWithColor(int authorId, Color color, string format, params object[] args)
        {
            if (LogLv < LogLevel.ERROR) return;
            ErrorWithColor(authorId, ColorToHex(color), format, args);
        }

        /// <summary>
        /// 行内文本, 以指定颜色打印
        /// </summary>
        public static void ErrorWithColor(int authorId, string colorTex, string format, params object[] args)
        {
            Builder.AppendFormat(format, args);
            // Also written through Debug.Log, so a colored error appears at normal log severity.
            Debug.Log(HandleLog(Builder, colorTex, authorId));
            Builder.Clear();
        }
        #endregion

        #endregion

        #region 实现

        /// <summary>
        /// Prefixes the message with a bracketed author label and wraps the body in one color tag.
        /// Example with color #ffffffff, author 1 and text hi:
        /// [&lt;color=#ffffffff&gt;&lt;color=#7f72b0&gt;1&lt;/color&gt;&lt;/color&gt;]&lt;color=#ffffffff&gt;
        /// hi&lt;/color&gt;. With author 2 the label is 未知 in place of the colored id.
        /// </summary>
        private static string HandleLog(StringBuilder builder, string colorString, int author)
        {
            var authorInfo = "未知";

            if (LogAuthorColor.TryGetValue(author, out var cVal))
            {
                authorInfo = $"<color={cVal.Item1}>{author}</color>";
            }
            // Insert and Append change the passed builder itself, which is why callers clear
            // Builder afterwards.
            return builder.Insert(0, string.Format("[<color={0}>{1}</color>]<color={2}> ", colorString, authorInfo, colorString))
                .Append("</color>")
                .ToString();
        }

        /// <summary>
        /// Channels are each scaled to 0-255 and written as two hex digits after a '#'; for example, red 1,
        /// green 0.5, blue 0, alpha 1 gives "#ff7f00ff".
        /// </summary>
        private static string ColorToHex(this Color color)
        {
            // Values are truncated, not rounded, and only channels from 0 to 1 give two digits
            // each. A channel of 1.5 gives 382, written as 17e, and a negative channel gives eight
            // hex digits.
            return string.Format("#{0}{1}{2}{3}",
                ((int)(color.r * 255)).ToString("x2"),
                ((int)(color.g * 255)).ToString("x2"),
                ((int)(color.b * 255)).ToString("x2"),
                ((int)(color.a * 255)).ToString("x2"));
        }
        #endregion
    }
}
