using Xunit;

namespace Security.Tests.AlvorioXSDHelper
{
    /// <summary>
    /// The bid-checking engine's tests (004, 007, 008) run one after another: under Mono, their extra
    /// application domains, SQLite connections and local server running side by side have brought the test
    /// host down now and then.
    /// </summary>
    [CollectionDefinition("Alvorio engine")]
    public class EngineCollection
    {
    }
}
