/*
 * An event carrying the card details that were chosen, held in a set that starts empty.
 */
using System.Collections.Generic;
using Coroutine;
using Decked.Lib.GameObjects;

namespace Decked.Lib.Misc;

public class CardsChosenEvent : Event
{
    public HashSet<CardDetail> CardsChosen { get; set; }

    public CardsChosenEvent()
    {
        CardsChosen = new HashSet<CardDetail>();
    }
}
