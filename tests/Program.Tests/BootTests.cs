using Xunit;

namespace Program.Tests
{
	public class BootTests
	{
		[Fact]
		public void BuildRuns()
		{
			Assert.True(true);
		}
	}
}
