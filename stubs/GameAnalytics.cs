// Stand-in for the GameAnalytics SDK: a small stand-in, not the real thing. It keeps the submission
// flag, whether it was initialized and the progression events it submitted; each submitted event
// prints one line such as "[analytics] Start Level-0". Nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }

    public static class GameAnalytics
    {
        static readonly List<string> events = new List<string>();

        static GameAnalytics()
        {
            Host.Resetting += () =>
            {
                events.Clear();
                EventSubmissionEnabled = true;
                IsInitialized = false;
            };
        }

        public static bool EventSubmissionEnabled { get; private set; } = true;
        public static bool IsInitialized { get; private set; }

        /// <summary>The submitted events, as "Start Level-0"; none are kept while submission is off.</summary>
        public static IReadOnlyList<string> Events => events;

        public static void SetEnabledEventSubmission(bool enabled)
        {
            EventSubmissionEnabled = enabled;
        }

        public static void Initialize()
        {
            IsInitialized = true;
            Debug.Log("GameAnalytics initialized");
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression)
        {
            if (!EventSubmissionEnabled)
            {
                return;
            }
            string text = status + " " + progression;
            events.Add(text);
            Host.Output.WriteLine("[analytics] " + text);
        }
    }
}
