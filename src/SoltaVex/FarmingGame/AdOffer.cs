/*
 * An offer of a reward for watching a rewarded video ad.
 */
namespace SoltaVex.FarmingGame
{
    public class AdOffer
    {
        public AwardData awardData;
    }
}
