using System;
using Xunit;
using NextStep;

namespace NextStep.Tests
{
	public class SelectorTests
	{
		class Target : NSObject
		{
			public int add_to(int a, int b) { return a + b; }
		}

		[Fact]
		public void CallWithArgumentsReturnsResult()
		{
			NSObject target = new Target();
			Assert.True(target.respondsToSelector(new SEL("add:to:")));
			Assert.Equal(5, (int)target.call(new SEL("add:to:"), 2, 3));
		}

		[Fact]
		public void MissingSelectorIsNotAnsweredAndThrows()
		{
			NSObject target = new Target();
			Assert.False(target.respondsToSelector(new SEL("absent:")));
			Assert.ThrowsAny<Exception>(() => target.call(new SEL("absent:"), 1));
		}
	}
}
