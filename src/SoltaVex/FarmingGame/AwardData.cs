/*
 * What an offer grants: a quantity of one item, such as 5 coins.
 */
namespace SoltaVex.FarmingGame
{
    public class AwardData
    {
        public int quantity;
        public string item;
    }
}
