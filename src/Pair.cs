/*
 * Serializable string key/value pair and an array wrapper for saving pairs; the wrapper starts
 * with an empty array rather than null, and the parameterless Pair sets both fields to empty
 * strings.
 */
using System;

[Serializable]
public class PairArray
{
    public Pair[] pairs = new Pair[0];

    public PairArray()
    {
    }

    public PairArray(Pair[] pairs)
    {
        this.pairs = pairs;
    }
}

[Serializable]
public class Pair
{
    public string key;
    public string value;

    public Pair()
    {
        key = string.Empty;
        value = string.Empty;
    }

    public Pair(string key, string value)
    {
        this.key = key;
        this.value = value;
    }
}
