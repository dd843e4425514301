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
			public string join(string a, string b) { return a + b; }
			public int join(int a, int b) { return a * b; }
		}

		class Derived : Target { }

		static class Other
		{
			public class Target : NSObject { public int add_to(int a, int b) { return a - b; } }
		}

		[Fact]
		public void CallWithArgumentsReturnsResult()
		{
			NSObject target = new Target();
			Assert.True(target.respondsToSelector(new SEL("add:to:")));
			Assert.Equal(5, (int)target.call(new SEL("add:to:"), 2, 3));
			// each class and each overload finds its own method, not the one found for another
			Assert.Equal(-1, (int)new Other.Target().call(new SEL("add:to:"), 2, 3));
			Assert.Equal("ab", (string)target.call(new SEL("join:with:"), "a", "b"));
			Assert.Equal(6, (int)target.call(new SEL("join:with:"), 2, 3));
			// a selector made from a base class's method, performed on a subclass
			Assert.Equal(7, (int)new SEL(new Func<int, int, int>(new Target().add_to)).performSelector(new Derived(), 3, 4));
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
