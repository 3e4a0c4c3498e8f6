/*
 * Tracking that only logs the event name with Debug.Log and ignores the parameters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Meldator.NeoRetroBox
{
    public class PlaceholderRetroBoxTracking : IRetroBoxTracking
    {
        void IRetroBoxTracking.TrackRetroBox(string eventName, Dictionary<string, object> parameters)
        {
            Debug.Log($"Track[{eventName}]");
        }
    }
}
