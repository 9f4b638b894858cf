/*
 * Holds a static conversion-reporting entry point taking id, label, value and repeatability.
 */
using Prime31;
using UnityEngine;

/// <summary>
/// Google AdWords
/// </summary>

public class GoogleAdWords
{
    public static void ReportConversion(string conversionId, string label, string value, bool isRepeatable)
    {
    }
}
