/*
 * Subject side of the turn observer pattern: it registers handlers, sends TurnAction values to
 * them and looks a handler up by its ActivationType.
 */
using Decked.Lib.Enums;
using Decked.Lib.GameObjects;

namespace Decked.Lib.Core.CardplayedHandler
{
    public interface ITurnSubjectManager
    {
        void AddObserver(ITurnActionHandler obvserver);
        void RemoveObserver(ITurnActionHandler observer);
        void NotifyObservers(TurnAction turnAction);
        void CreateBattleTurn(int currentRound);
        ITurnActionHandler GetObserver(ActivationTypes activationType);
        void WriteBattleTurns();
        void ResetHandlers();
    }
}
