/*
 * Collects turn actions with a battle-end card action; Activate applies them through the shared
 * base logic and then clears the list, so each collected action is handled once.
 */
using System.Linq;
using Decked.Lib.Enums;

namespace Decked.Lib.Core.CardplayedHandler;

internal class OnBattleEndHandler : TurnActionHandlerBase,ITurnActionHandler {
    internal OnBattleEndHandler(IDecked game) : base(game) { }

    public ActivationTypes ActivationType { get { return ActivationTypes.AtBattleEnd; } }

    public void Activate() {
        ActivateInternal(ActivationType,turnActions);
        Reset();
    }

    public void Reset() {
        turnActions.Clear();
    }

    public void UpdateSubscriber(Lib.GameObjects.TurnAction turnAction) {
        if(turnAction.CardDetail.CardActions.Any(p => p.ActivationType == ActivationType)) {
            turnActions.Add(turnAction);
        }
    }
}
