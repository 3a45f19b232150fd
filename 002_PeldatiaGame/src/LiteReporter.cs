/*
 * Once InitReporter subscribes to Application.logMessageReceived, errors, asserts and exceptions
 * from Unity's log are sent to GameAnalytics as business events. Messages are grouped by their
 * exact text, and the stack trace is not part of the key. A message is reported the first time it
 * appears as "errorLog", and once more as "errorLogHigh" when it repeats often enough.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Peldatia.Game
{
    public class LiteReporter
    {
        /// <summary>
        /// Repeat count for each distinct message text; entries are never removed.
        /// </summary>
        private static Dictionary<string,int> _keyValuePairs = new Dictionary<string, int>(2);

        public static void InitReporter()
        {
            Application.logMessageReceived += _LogHandler;
        }

        static void _LogHandler(string logString,string stackTrace,LogType type)
        {
            switch (type)
            {
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception:
                {
                    if (!_keyValuePairs.ContainsKey(logString))
                    {
                        _keyValuePairs.Add(logString,0);
                        // The payload is a JSON object with one exception_type field joining type,
                        // message and stack trace with <br> separators.
                        var str = JsonConvert.SerializeObject(new
                        {
                            exception_type = "exception_type: "+ type.ToString()+ " <br> exception_message: "+logString+" <br> stack_trace: "+stackTrace+" <br> ",
                        });
                        GameAnalytics.NewBusinessEvent("errorLog", str);
                    }
                    else
                    {
                        _keyValuePairs[logString]++;
                        // The first occurrence stores 0, and occurrences 2 to 21 raise the count
                        // to 1 through 20. The 21st occurrence therefore sends errorLogHigh, and
                        // later repeats send nothing.
                        if (_keyValuePairs[logString] == 20)
                        {
                            var str = JsonConvert.SerializeObject(new
                            {
                                exception_type = "exception_type: "+ type.ToString()+ " <br> exception_message: "+logString+" <br> stack_trace: "+stackTrace+" <br> ",
                            });
                            GameAnalytics.NewBusinessEvent("errorLogHigh", str);
                        }
                    }
                }
                    break;
            }
        }
    }
}
