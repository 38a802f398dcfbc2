using SoltaVex.Engine;
using UnityEngine;

namespace SoltaVex.FarmingGame
{
    /// <summary>
    /// The component that the engine loads first: it makes the player's data and the app's subsystems.
    /// </summary>
    public class AppManagerGame : MonoBehaviour
    {
        public static PlayerInfo playerInfo;
        public static IAdManager adManager;

        private IAppSubSystem _adSubSystem;

        void Awake()
        {
            playerInfo = new PlayerInfo();
            AdManager manager = new AdManager();
            _adSubSystem = manager;
            _adSubSystem.Initialize();
            adManager = manager;
        }

        void OnDestroy()
        {
            _adSubSystem.Dispose();
        }
    }
}
