/*
 * Collects turn actions whose card reacts to a block and applies them on Activate, keeping the
 * list afterwards; only Reset empties it.
 */
using System.Linq;
using Decked.Lib.Enums;

namespace Decked.Lib.Core.CardplayedHandler;

internal class OnBlockedHandler : TurnActionHandlerBase, ITurnActionHandler {
    internal OnBlockedHandler(IDecked game) : base(game) { }

    public ActivationTypes ActivationType { get { return ActivationTypes.OnBlocked; } }

    public void Activate() {
        ActivateInternal(ActivationType,turnActions);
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
