// Stand-in for the Google Analytics Plugin for Unity (GoogleAnalyticsV4 component). No network:
// each hit is recorded in Hits and written to the log; DispatchHits logs the hits not yet sent and
// counts the dispatches.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    readonly List<string> hits = new List<string>();
    int sent;

    /// <summary>Every hit logged so far, oldest first, e.g. "LogEvent(c, a, l, 3)".</summary>
    public IList<string> Hits { get { return hits.AsReadOnly(); } }

    public int Dispatches { get; private set; }

    public void DispatchHits()
    {
        Dispatches++;
        Debug.Log("GoogleAnalyticsV4: dispatching " + (hits.Count - sent) + " hit(s)");
        sent = hits.Count;
    }

    public void LogScreen(string title)
    {
        Record("LogScreen(" + title + ")");
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Record(string.Format("LogEvent({0}, {1}, {2}, {3})", eventCategory, eventAction, eventLabel, value));
    }

    public void LogItem(string transId, string name, string sku, string category, double price, long quantity, string currencyCode)
    {
        Record(string.Format(System.Globalization.CultureInfo.InvariantCulture, "LogItem({0}, {1}, {2}, {3}, {4}, {5}, {6})",
            transId, name, sku, category, price, quantity, currencyCode));
    }

    void Record(string hit)
    {
        hits.Add(hit);
        Debug.Log("GoogleAnalyticsV4: " + hit);
    }
}
