/*
 * Checks that AssertMultiple collects failing FluentAssertions checks from a block and throws one
 * exception naming each, for both sync and async blocks.
 */
using System;
using System.Threading.Tasks;
using Xunit;

namespace FluentAssertions.AssertMultiple.Tests
{
  public class AssertMultipleTests
  {
    [Fact]
    public void Multiple_ReportsBothFailuresInOneException()
    {
      Action act = () => AssertMultiple.Multiple(() =>
      {
        41.Should().Be(42);
        "first".Should().Be("second");
      });

      act.Should().Throw<Exception>().Which.Message.Should().Contain("42").And.Contain("\"second\"");
    }

    [Fact]
    public async Task MultipleAsync_CollectsAFailureAfterAnAwait()
    {
      Func<Task> act = () => AssertMultiple.MultipleAsync(async () =>
      {
        41.Should().Be(42);
        // Yielding makes the second check run as a continuation, after the block has first
        // returned its task.
        await Task.Yield();
        "first".Should().Be("second");
      });

      (await act.Should().ThrowAsync<Exception>()).Which.Message.Should().Contain("42").And.Contain("\"second\"");
    }
  }
}
