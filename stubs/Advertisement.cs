// Stand-in for the ad network (UnityEngine.Advertisements). No ad network is reached: no ad is ever
// ready and Show shows nothing, unless a test's own call has readied one with the result it chooses.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static ShowResult? ready;

		/// <summary>How many ads were shown since the last reset.</summary>
		internal static int shown;

		/// <summary>Tests only: from now on an ad is ready, and showing it ends with result.</summary>
		internal static void ReadyForTest(ShowResult result) { ready = result; }

		internal static void Clear() { ready = null; shown = 0; }

		public static bool IsReady(string placementId) => ready.HasValue;

		public static void Show(string placementId) { Show(placementId, null); }

		public static void Show(string placementId, ShowOptions options)
		{
			if (!ready.HasValue) return;
			shown++;
			options?.resultCallback?.Invoke(ready.Value);
		}
	}
}
