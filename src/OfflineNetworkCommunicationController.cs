/*
 * Communication controller for offline play: never active, writes locally, never reads locally.
 */
namespace Meldator.NeoRetroBox
{
    public class OfflineNetworkCommunicationController : NetworkCommunicationController
    {
        public override bool IsCommunicationActive => false;
        public override bool IsLocalWriting => true;
        public override bool IsLocalReading => false;
    }
}
