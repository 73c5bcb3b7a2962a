/*
 * Checks the byte helpers of ConversionRules and the grid helper. Numbers are written big-endian
 * and read back, and single values and length-prefixed strings are read at offsets. The grid is
 * checked for bounds, setting, lookup and inclusive box scans.
 */
using GALMEZA.Portable;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HelpersTests : GameTest
    {
        [Fact]
        public void ConversionRulesRoundTripBigEndianAndReadAtOffsets()
        {
            // The most significant byte comes first: 0x0102030405060708 gives bytes 1 through 8 in
            // order. MinValue and -1 check that the sign survives the round trip.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, ConversionRules.LongToBytes(0x0102030405060708));
            foreach (long l in new[] { long.MinValue, -1L, 0x0102030405060708 })
                Assert.Equal(l, ConversionRules.BytesToLong(ConversionRules.LongToBytes(l)));
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFE }, ConversionRules.IntToBytes(-2));
            Assert.Equal(int.MinValue, ConversionRules.BytesToInt(ConversionRules.IntToBytes(int.MinValue)));
            Assert.Equal(new byte[] { 0xFE, 0xD4 }, ConversionRules.ShortToBytes(-300));
            Assert.Equal((short)-300, ConversionRules.BytesToShort(ConversionRules.ShortToBytes(-300)));

            var rec = new byte[] { 9, 0, 1, 0x11, 0x70, 0xFF, 0xFE, 2, (byte)'h', (byte)'i', 2, 0xC3, 0xBC };
            // Four bytes are read at offset 1, big-endian, so 0x00011170 gives 70000. At offset 5,
            // two bytes are read as a signed short, giving -2.
            Assert.Equal(70000, ConversionRules.GetIntFromBytes(rec, 1));
            Assert.Equal((short)-2, ConversionRules.GetShortFromBytes(rec, 5));
            int offset = 7;
            // Each string is one length byte followed by that many bytes, and the ref offset moves
            // past both: 7 + 1 + 2 = 10 for "hi". The two bytes of "ü" take the offset to 13, so
            // the length counts bytes, not characters.
            Assert.Equal("hi", ConversionRules.GetShortStringFromBytes(rec, ref offset));
            Assert.Equal(10, offset);
            Assert.Equal("ü", ConversionRules.GetShortStringFromBytes(rec, ref offset));
            Assert.Equal(13, offset);
        }

        [Fact]
        public void GridBoundsFollowTheXzyLayout()
        {
            var grid = Jobs.HelpersGrid(3, 2, 4);
            var a = Jobs.HelpersCell("A", Vector3.zero);
            // Vector3 arguments are (x, y, z), while the indexer and the three-int GetElement go
            // x, z, y. With sizes 3, 2, 4 that means x < 3, z < 2 and y < 4, so (2, 3, 1) fits and
            // (2, 1, 2) fails on z.
            Assert.False(grid.CheckOutOfRange(new Vector3(2, 3, 1)));
            Assert.True(grid.CheckOutOfRange(new Vector3(2, 1, 2)));
            Assert.True(grid.CheckOutOfRange(new Vector3(-1, 0, 0)));
            Assert.True(grid.CheckOutOfRange(0, 4, 0));

            // Out-of-range sets answer false and store nothing, so FindIndexes stays empty until
            // the valid set.
            Assert.False(grid.SetElement(a, 3, 0, 0));
            Assert.False(grid.SetElement(a, new Vector3(0, 0, 2)));
            Assert.Empty(grid.FindIndexes(a));
            Assert.True(grid.SetElement(a, new Vector3(2, 3, 1)));
            Assert.Same(a, grid[2][1][3]);
            Assert.Same(a, grid.GetElement(2, 1, 3));
            // An out-of-range lookup (z = 2) gives null rather than throwing.
            Assert.Null(grid.GetElement(0, 2, 0));
            Assert.Equal(new Vector3(2, 3, 1), grid.FindIndex(a));
        }

        [Fact]
        public void BoxScanTakesTheInclusiveBoxAndSkipsEmptyOutsideAndDestroyedCells()
        {
            var grid = Jobs.HelpersGrid(3, 3, 3);
            var a = Jobs.HelpersCell("A", Vector3.zero);
            var b = Jobs.HelpersCell("B", Vector3.zero);
            var gone = Jobs.HelpersCell("Gone", Vector3.zero);
            var d = Jobs.HelpersCell("D", Vector3.zero);
            grid.SetElement(a, Vector3.zero);
            grid.SetElement(gone, new Vector3(1, 0, 0));
            grid.SetElement(b, new Vector3(1, 1, 0));
            grid.SetElement(d, new Vector3(2, 0, 0));
            // Unity's Destroy takes effect at the end of the frame, so the step is needed before
            // the scan can skip the destroyed cell.
            Object.Destroy(gone.gameObject);
            EngineHost.Step();

            // GetElements takes a centre and a half-size per axis, inclusive. Centre (1,0,0) with
            // (1,0,0) covers x 0 to 2 at y = z = 0, giving a and d but not the destroyed cell at x
            // = 1. Centre 0 with size 1 reaches -1, which is skipped, and takes b at (1,1,0) but
            // not d at x = 2.
            Assert.Equal(new[] { a, d }, grid.GetElements(new Vector3(1, 0, 0), new Vector3(1, 0, 0)));
            Assert.Equal(new[] { a, b }, grid.GetElements(Vector3.zero, Vector3.one));
        }
    }
}
