/*
 * Simulated default provider that also keeps an optional zone ID, null when none is given.
 */
using UnityEngine;
using SoltaVex.Core;

namespace SoltaVex.Services.VideoAds
{
    public class UnityAdsProvider : DefaultAdsProvider
    {
        private string _zoneId;
        public string zoneId { get { return _zoneId; } }

        public UnityAdsProvider(string zoneId = null)
        {
            _zoneId = zoneId;
        }
    }
}
