/*
 * Writes analytics hits as Unity console lines: each page view or event becomes one formatted
 * Debug.Log message.
 */
using UnityEngine;

namespace GALMEZA.Services.Analytics
{
    public enum GA_ContentGroup
    {
        None
    }

    /// <summary>
    /// The analytics service's client: each hit is logged.
    /// </summary>
    public static class AnalyticsService
    {
        public static void SendPage(string page, string title, bool interactive)
        {
            Debug.Log($"[Analytics] page {page}: {title}");
        }

        public static void SendEvent(string category, string action, string label, GA_ContentGroup contentGroup)
        {
            // The content group prints as its enum name, so the only value gives "(None)".
            Debug.Log($"[Analytics] event {category}/{action}/{label} ({contentGroup})");
        }
    }
}
