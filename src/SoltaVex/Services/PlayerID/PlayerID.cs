using UnityEngine;

namespace SoltaVex.Services.PlayerID
{
    public static class PlayerID
    {
        private static bool _advertisingIDRequested;
        private static string _advertisingID;

        /// <summary>
        /// The device's advertising id, or null while it is not yet known: the first call asks the
        /// device, which answers on a later frame.
        /// </summary>
        public static string GetAdvertisingID()
        {
            if (!_advertisingIDRequested)
            {
                _advertisingIDRequested = true;
                Application.RequestAdvertisingIdentifierAsync((advertisingId, trackingEnabled, errorMsg) => _advertisingID = advertisingId);
            }
            return _advertisingID;
        }
    }
}
