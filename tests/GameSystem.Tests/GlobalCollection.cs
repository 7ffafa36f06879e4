using Xunit;

namespace GameSystem.Tests
{
    /// <summary>
    /// Tests that touch static state (engine paths, setting and save centres) run one at a time.
    /// </summary>
    [CollectionDefinition("Global", DisableParallelization = true)]
    public class GlobalCollection
    {
    }
}
