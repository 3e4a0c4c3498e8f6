/*
 * Network settings: sync method, send rate limit and three logging switches.
 */
namespace Meldator.NeoRetroBox
{
    public interface INetworkData
    {
        NetworkSyncMethod SyncMethod { get; }
        float SendRateLimit { get; }
        bool LogMessages { get; }
        bool LogSerialize { get; }
        bool LogDeserialize { get; }
    }
}
