// Stand-in for the Time-of-Day asset's inspector attributes (they only mark fields).
using UnityEngine;

public class TOD_RangeAttribute : PropertyAttribute
{
    public float min, max;
    public TOD_RangeAttribute(float min, float max) { this.min = min; this.max = max; }
}

public class TOD_MinAttribute : PropertyAttribute
{
    public float min;
    public TOD_MinAttribute(float min) { this.min = min; }
}
