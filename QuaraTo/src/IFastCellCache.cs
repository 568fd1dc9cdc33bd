#pragma warning disable FCIDE07 // Non-public member accessed via reflection
namespace QuaraTo
{
    /// <summary>
    /// Clears every cache at once; there is no per-item removal.
    /// </summary>
    public interface IFastCellCache
    {
        void FlushAllCaches();
    }
}
#pragma warning restore FCIDE07 // Non-public member accessed via reflection
