namespace SoltaVex.FarmingGame
{
    public class AdOfferManager
    {
        /// <summary>
        /// The offer on screen; the game's offer screen sets it.
        /// </summary>
        public AdOffer currentAdOffer;
    }
}
