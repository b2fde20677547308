using Xunit;

namespace Game.Tests
{
    // Tests share the engine's global state: none of them run in parallel.
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }
}
