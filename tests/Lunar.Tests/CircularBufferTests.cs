/*
 * Checks the ring of floats: a write stores only what free space allows and returns that count,
 * reads return the oldest samples first even across the array's end, a short read leaves the rest
 * of the target untouched, and Reset empties it.
 */
using System.Linq;
using Lunar.Audio.Core;
using Xunit;

public class CircularBufferTests
{
	static float[] Range(int start, int count) { return Enumerable.Range(start, count).Select(i => (float)i).ToArray(); }

	[Fact]
	public void WritesPastCapacityKeepWhatFitsAndReadsComeBackInOrderAcrossTheWrap()
	{
		var ring = new CircularBuffer(8);
		Assert.Equal(6, ring.Write(Range(0, 6)));
		var first = new float[4];
		Assert.Equal(4, ring.Read(first));
		Assert.Equal(Range(0, 4), first);

		// 2 samples are left, so only 6 of these 10 fit; the write wraps past the array's end.
		Assert.Equal(6, ring.Write(Range(100, 10)));
		Assert.Equal(8, ring.Count);
		Assert.Equal(0, ring.Write(Range(200, 1)));

		var all = new float[8];
		Assert.Equal(8, ring.Read(all));
		// 4 and 5 remain from the first write, followed by the six values from 100 to 105 that
		// fit.
		Assert.Equal(new float[] { 4, 5, 100, 101, 102, 103, 104, 105 }, all);
		Assert.Equal(0, ring.Count);
	}

	[Fact]
	public void ShortReadLeavesTheRestOfTheTargetAndResetEmptiesTheRing()
	{
		var ring = new CircularBuffer(4);
		ring.Write(Range(1, 3));
		var target = new float[] { -1, -1, -1, -1, -1 };
		Assert.Equal(3, ring.Read(target));
		Assert.Equal(new float[] { 1, 2, 3, -1, -1 }, target);

		ring.Write(Range(10, 2));
		ring.Reset();
		Assert.Equal(0, ring.Read(new float[2]));
		Assert.Equal(4, ring.Write(Range(20, 4)));
	}
}
