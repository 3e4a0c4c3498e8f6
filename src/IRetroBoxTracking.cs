/*
 * Records a named tracking event with a dictionary of parameters.
 */
using System.Collections.Generic;

namespace Meldator.NeoRetroBox
{
    public interface IRetroBoxTracking
    {
        void TrackRetroBox(string eventName, Dictionary<string, object> parameters);
    }
}
