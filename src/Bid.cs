/*
 * Records who bid and how much; both fields are saved and exposed through getters only.
 */
namespace BelnoTor
{

    [SavegameSpecialSerialized]
    public class Bid
    {

        public IActor bidder
        {
            get
            {
                return _bidder;
            }
        }

        public float amount
        {
            get
            {
                return _amount;
            }
        }

        [SavegameSerialized]
        protected IActor _bidder;
        [SavegameSerialized]
        protected float _amount;

        public Bid() { }

        public Bid(IActor bidder, float amount)
        {
            _amount = amount;
            _bidder = bidder;
        }

    }

}
