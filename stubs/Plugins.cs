// Stand-in for the device plugins: Fabric Crashlytics (crash reports), Xiaomi MiPush (push) and Unity Ads; each records its calls.
using System;
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
    // Stand-in for the Fabric Crashlytics Unity plugin: keeps each report and prints it.
    public static class Crashlytics
    {
        public class Entry
        {
            public string name, reason;
        }

        // Reports may come from any thread: lock the list to read it.
        public static readonly List<Entry> Recorded = new List<Entry>();

        public static void RecordCustomException(string name, string reason, string stackTraceString)
        {
            lock (Recorded)
            {
                Recorded.Add(new Entry { name = name, reason = reason });
            }
            // Not Debug.Log: that would report itself again.
            Console.WriteLine("[Crashlytics] " + name + ": " + reason);
        }
    }
}

// Stand-in for the Xiaomi MiPush Unity plugin: keeps the accounts unset.
public static class XLMiPush
{
    public static readonly List<string> UnsetAccounts = new List<string>();

    public static void unsetAccount(string account)
    {
        UnsetAccounts.Add(account);
    }
}

namespace UnityEngine.Advertisements
{
    // Stand-in for the Unity Ads package: ads are ready and finish at once, unless a test says otherwise.
    public enum ShowResult
    {
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool Ready = true;
        public static ShowResult NextResult = ShowResult.Finished;
        public static readonly List<string> Shown = new List<string>();

        public static bool IsReady(string placementId = null)
        {
            return Ready;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            Shown.Add(placementId);
            options?.resultCallback?.Invoke(NextResult);
        }
    }
}
