/*
 * Contract for objects that receive TurnAction updates through UpdateSubscriber.
 */
using Decked.Lib.GameObjects;

namespace Decked.Lib.Core.CardplayedHandler
{
    public interface ITurnObserver
    {
        void UpdateSubscriber(TurnAction turnAction);
    }
}
