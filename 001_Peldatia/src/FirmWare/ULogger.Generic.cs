/*
 * Adds fixed-arity generic overloads of the ULogger level methods, so calls with one to three
 * arguments reach StringBuilder.AppendFormat without a params array. Each call formats into the
 * thread's shared Builder and has HandleLog wrap it in color tags. It then writes the text through
 * Unity's Debug call for its level and clears the buffer. The exception overloads first render the
 * exception chain to text and pass it as the last format argument.
 */
using System;
using UnityEngine;

namespace Peldatia.FirmWare
{
    public static partial class ULogger
    {
        #region 实现
         
        #region Debug级别

        /// <summary>
        /// 行内文本(格式化)，显示在logCat中
        /// </summary>
        public static void Dbg<T>(int authorId, string format, T p1)
        {
            // LogLv must be DEBUG for this to print, since DEBUG is the highest level; with the
            // default NONE, no level-checked call passes.
            if (LogLv < LogLevel.DEBUG) return;
            Builder.AppendFormat(format, p1);
            // The generic Dbg overloads use LogDefaultColor.Item1, the grey entry, while the
            // non-generic Dbg overloads use Item2.
            Debug.Log(HandleLog(Builder, LogDefaultColor.Item1, authorId));
            // Clearing after HandleLog is required because HandleLog inserts into and appends to
            // the same buffer. If AppendFormat throws, this line is not reached and the leftover
            // text stays in the thread's buffer.
            Builder.Clear();
        }
        public static void Dbg<T1, T2>(int authorId, string format, T1 p1, T2 p2)
        {
            if (LogLv < LogLevel.DEBUG) return;
            Builder.AppendFormat(format, p1, p2);
            Debug.Log(HandleLog(Builder, LogDefaultColor.Item1, authorId));
            Builder.Clear();
        }
        public static void Dbg<T1, T2, T3>(int authorId, string format, T1 p1, T2 p2, T3 p3)
        {
            if (LogLv < LogLevel.DEBUG) return;
            Builder.AppendFormat(format, p1, p2, p3);
            Debug.Log(HandleLog(Builder, LogDefaultColor.Item1, authorId));
            Builder.Clear();
        }
        public static void DbgWithColor<T>(int authorId, Color color, string format, T p1)
        {
            if (LogLv < LogLevel.DEBUG) return;
            // Converts the Color to a hex string and forwards to the string-color overload of the
            // same arity.
            DbgWithColor<T>(authorId, ColorToHex(color), format, p1);
        }
        public static void DbgWithColor<T1, T2>(int authorId, Color color, string format, T1 p1, T2 p2)
        {
            if (LogLv < LogLevel.DEBUG) return;
            DbgWithColor<T1, T2>(authorId, ColorToHex(color), format, p1, p2);
        }
        /// <summary>
        /// The string-color overloads have no level check, so a direct call prints at any LogLv,
        /// including NONE.
        /// </summary>
        public static void DbgWithColor<T>(int authorId, string colorTex, string format, T p1)
        {
            Builder.AppendFormat(format, p1);
            Debug.Log(HandleLog(Builder, colorTex, authorId));
            Builder.Clear();
        }
        public static void DbgWithColor<T1, T2>(int authorId, string colorTex, string format, T1 p1, T2 p2)
        {
            Builder.AppendFormat(format, p1, p2);
            Debug.Log(HandleLog(Builder, colorTex, authorId));
            Builder.Clear();
        }

        #endregion

        #region Log级别

        /// <summary>
        /// Prints when LogLv is LOG or DEBUG.
        /// </summary>
        public static void Log<T>(int authorId, string format, T p1)
        {
            if (LogLv < LogLevel.LOG) return;
            Builder.AppendFormat(format, p1);
            Debug.Log(HandleLog(Builder, LogDefaultColor.Item2, authorId));
            Builder.Clear();
        }
        public static void Log<T1, T2>(int authorId, string format, T1 p1, T2 p2)
        {
            if (LogLv < LogLevel.LOG) return;
            Builder.AppendFormat(format, p1, p2);
            Debug.Log(HandleLog(Builder, LogDefaultColor.Item2, authorId));
            Builder.Clear();
        }

        #endregion

        #region Warn级别
      
        public static void Warn<T>(int authorId, string format, T p1)
        {
            if (LogLv < LogLevel.WARN) return;
            Builder.AppendFormat(format, p1);
            // Warnings go through Debug.LogWarning with Item3 of the default colors.
            Debug.LogWarning(HandleLog(Builder, LogDefaultColor.Item3, authorId));
            Builder.Clear();
        }
        public static void Warn<T1, T2>(int authorId, string format, T1 p1, T2 p2)
        {
            if (LogLv < LogLevel.WARN) return;
            Builder.AppendFormat(format, p1, p2);
            Debug.LogWarning(HandleLog(Builder, LogDefaultColor.Item3, authorId));
            Builder.Clear();
        }

        #endregion

        #region Error级别
       
        public static void Error<T>(int authorId, string format, T p1)
        {
            if (LogLv < LogLevel.ERROR) return;
            Builder.AppendFormat(format, p1);
            // Errors print at every level except NONE.
            Debug.LogError(HandleLog(Builder, LogDefaultColor.Item4, authorId));
            Builder.Clear();
        }
        public static void Error<T1, T2>(int authorId, string format, T1 p1, T2 p2)
        {
            if (LogLv < LogLevel.ERROR) return;
            Builder.AppendFormat(format, p1, p2);
            Debug.LogError(HandleLog(Builder, LogDefaultColor.Item4, authorId));
            Builder.Clear();
        }


        /// <summary>
        /// 行内文本(格式化)
        /// </summary>
        public static void Error<P1>(int authorId, string format, P1 p1, System.Exception exception)
        {
            if (LogLv < LogLevel.ERROR) return;
            // exception must not be null, since GetType is called on it straight away. The
            // rendered chain is built in Builder first.
            Builder.AppendFormat("{0} output:\n{1}\n{2}",
                exception.GetType().FullName,
                exception.Message,
                exception.StackTrace);
            while (exception.InnerException != null)
            {
                // Each step labels the pair with the current outer type, then moves one level
                // down. So A wrapping B wrapping C gives blocks headed "A internal B" and "B
                // internal C".
                Builder.AppendFormat("{0} internal {1} output:\n{2}\n{3}",
                    exception.GetType().FullName,
                    exception.InnerException.GetType().FullName,
                    exception.InnerException.Message,
                    exception.InnerException.StackTrace);
                exception = exception.InnerException;
            }
            // The chain text is taken out and the buffer cleared, so the caller's format can be
            // built in the same buffer.
            string ex = Builder.ToString();
            Builder.Clear();
            // The exception text fills the last placeholder: with format "load {0} failed: {1}"
            // and p1 "x.ab", the message reads "load x.ab failed: " followed by the chain.
            Builder.AppendFormat(format, p1, ex);
            Debug.LogError(HandleLog(Builder, LogDefaultColor.Item4, authorId));
            Builder.Clear();
        }
        public static void Error<P1, P2>(int authorId, string format, P1 p1, P2 p2, System.Exception exception)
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
            string ex = Builder.ToString();
            Builder.Clear();
            // Here the chain fills placeholder {2}.
            Builder.AppendFormat(format, p1, p2, ex);
            Debug.LogError(HandleLog(Builder, LogDefaultColor.Item4, authorId));
            Builder.Clear();
        }
        public static void Error<P1, P2, P3>(int authorId, string format, P1 p1, P2 p2, P3 p3, System.Exception exception)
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
            string ex = Builder.ToString();
            Builder.Clear();
            // Here the chain fills placeholder {3}.
            Builder.AppendFormat(format, p1, p2, p3, ex);
            Debug.LogError(HandleLog(Builder, LogDefaultColor.Item4, authorId));
            Builder.Clear();
        }
        
        #endregion
        

        #endregion
    }
}
