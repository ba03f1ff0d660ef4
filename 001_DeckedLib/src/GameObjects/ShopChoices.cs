/*
 * Groups the cards and trinkets offered for sale; both lists start null.
 */
using System.Collections.Generic;

namespace Decked.Lib.GameObjects
{
    internal class ShopChoices
    {
        public List<CardDetail> CardsForSale { get; set; }
        public List<Trinket> TrinketsForSale { get; set; }
    }
}
