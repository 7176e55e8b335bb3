/*
 * Drives EaseValue through HostLoop frames, checking that the change callback counts only new
 * values and that delayed single and to-and-back dual transitions land on the expected values.
 */
using Lunar.Utils;
using UnityEngine;
using Xunit;

namespace Lunar.Tests
{
	public class UtilsTests
	{
		[Fact]
		public void EaseCallsChangeOnNewValuesAndWaitsForDelay()
		{
			int changes = 0;
			var ease = new EaseValue(new Clock(), 0f, () => changes++);
			ease.SetValue(1f);
			Assert.Equal(1, changes);

			// A 0.5 s delay, then one second toward 3: at 1.0 s in total half the easing has run,
			// so 1 + (3 - 1) × 0.5 = 2.
			ease.Transition(3f, 1f, 0.5f, EaseMode.Single, EasingType.Linear);
			HostLoop.Frame(0.25f);
			Assert.Equal(1f, ease.Value);
			Assert.Equal(1, changes);

			HostLoop.Frame(0.75f);
			Assert.Equal(2f, ease.Value, 3);
			Assert.Equal(2, changes);
			Assert.Equal(2f, ease.Value, 3);
			Assert.Equal(2, changes);
		}

		[Fact]
		public void DualEaseGoesToTargetAndBack()
		{
			var ease = new EaseValue(new Clock(), 1f);
			ease.Transition(5f, 2f, 0f, EaseMode.Dual, EasingType.Linear);

			HostLoop.Frame(1f);
			Assert.Equal(5f, ease.Value, 3);
			HostLoop.Frame(0.5f);
			Assert.Equal(3f, ease.Value, 3);
			HostLoop.Frame(0.6f);
			Assert.Equal(1f, ease.Value);
			Assert.False(ease.Active);
		}
	}
}
