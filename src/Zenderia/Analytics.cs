/*
 * Static analytics entry points for login, navigation, content, custom events and exceptions.
 * Every method carries [Conditional("ANALYTICS")], so the compiler drops each call, including the
 * evaluation of its arguments, unless ANALYTICS is defined where the call is compiled.
 */
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;

namespace Zenderia
{
    public class Analytics
    {
        [Conditional("ANALYTICS")]
        public static void Init() {
        }

        [Conditional("ANALYTICS")]
        public static void SetUserIdentifier(string userId)
        {
        }

        [Conditional("ANALYTICS")]
        public static void Login(bool? success, Dictionary<string, object> customAttributes = null)
        {
        }

        [Conditional("ANALYTICS")]
        public static void Logout(Dictionary<string, object> customAttributes = null)
        {
        }

        [Conditional("ANALYTICS")]
        public static void SetLevel(ViewType appType, string subLevel = null)
        {
        }

        [Conditional("ANALYTICS")]
        public static void DeepLink(string type, string id)
        {
        }

        [Conditional("ANALYTICS")]
        public static void UserOpenContent(string type, string id, string name="")
        {
        }

        [Conditional("ANALYTICS")]
        public static void LogCustom(AnalyticsEvent analyticsEvent)
        {
        }

        /// <summary>
        /// Converts the StackTrace to text and forwards to the string overload, which carries the
        /// same condition.
        /// </summary>
        [Conditional("ANALYTICS")]
        public static void RecordCustomException(string name, string reason, StackTrace stacktrace)
        {
            RecordCustomException(name, reason, stacktrace.ToString());
        }

        [Conditional("ANALYTICS")]
        public static void RecordCustomException(string name, string reason, string stacktrace)
        {
        }

        /// <summary>
        /// Being private, this can be called only from inside this class, and those calls follow
        /// the same condition.
        /// </summary>
        [Conditional("ANALYTICS")]
        private static void SetLevel(string level)
        {
        }

    }
}
