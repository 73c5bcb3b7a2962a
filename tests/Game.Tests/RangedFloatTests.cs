/*
 * Checks that RangedFloatValue clamps writes into its range, raises its max, min and change
 * events, and gives the AddUnclamped and Percents results the assertions expect.
 */
using GALMEZA.Reusable;
using Xunit;

namespace Game.Tests
{
    public class RangedFloatTests
    {
        [Fact]
        public void CurrentValueIsClampedAndRaisesTheBoundEvents()
        {
            var value = new RangedFloatValue(0, 10, 5);
            int max = 0, min = 0;
            float changed = -1;
            value.OnBecomeMax += () => max++;
            value.OnBecomeMin += () => min++;
            value.OnValueChange += v => changed = v;

            value.CurrentValue = 25;
            Assert.Equal(10, value.CurrentValue);
            Assert.Equal(10, changed);
            // Writing 12 while the value already sits at 10 raises OnBecomeMax a second time, so
            // the event fires on each write that lands on the maximum.
            value.CurrentValue = 12;
            Assert.Equal(2, max);

            value.CurrentValue = -3;
            Assert.Equal(0, value.CurrentValue);
            Assert.Equal(1, min);

            value.CurrentValue = 8;
            // From 8, adding 5 leaves 3 rather than 10, and Percents is 3 over the 0 to 10 range,
            // which is 0.3.
            value.AddUnclamped(5);
            Assert.Equal(3, value.CurrentValue);
            Assert.Equal(0.3f, value.Percents, 3);
        }
    }
}
