/*
 * The player's data; here it holds only the manager of the current ad offer.
 */
namespace SoltaVex.FarmingGame
{
    public class PlayerInfo
    {
        public AdOfferManager adOfferManager = new AdOfferManager();
    }
}
