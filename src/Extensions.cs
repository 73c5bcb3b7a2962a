/*
 * Weighted random selection helper.
 */
using UnityEngine;

public static class Extensions
{
    /// <summary>
    ///     Returns random value weighted by given percents values.
    /// </summary>
    [ContextMenu("Randomize Weather")]
    public static T RandomWithPercants<T>(T[] data, float[] percents)
    {
        // Mismatched lengths only log a warning: extra weights are ignored, while fewer weights
        // than items make percents[i] throw.
        if (data.Length != percents.Length)
        {
            Debug.LogWarning("Different Length");
        }

        T result = default(T);
        float rnd = Random.value;
        var totalPercents = 0f;

        for (var i = 0; i < data.Length; i++)
        {
            totalPercents += percents[i];
        }

        // Scales the roll to the weight sum. For weights 1 and 3 the sum is 4, so a roll of 0.5
        // becomes 2, which passes the first cumulative bound 1 and is below 4, and data[1] is
        // picked.
        rnd *= totalPercents;
        totalPercents = 0;

        for (var i = 0; i < data.Length; i++)
        {
            totalPercents += percents[i];
            if (rnd < totalPercents)
            {
                result = data[i];
                break;
            }
        }

        // Still default(T) when data is empty or all weights are zero.
        return result;
    }
}
