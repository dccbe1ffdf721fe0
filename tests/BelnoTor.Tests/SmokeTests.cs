using Xunit;
namespace BelnoTor.Tests {
	public class SmokeTests {
		[Fact]
		public void Runs() { Assert.Equal(0, BelnoTor.Host.Program.Main(new string[0])); }
	}
}
