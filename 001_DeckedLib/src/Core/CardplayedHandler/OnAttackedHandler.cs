/*
 * Collects turn actions whose card reacts to being attacked and applies them through the shared
 * base logic on Activate. Activate does not clear the list, so collected actions stay until Reset
 * is called.
 */
using System.Linq;
using Decked.Lib.Enums;

namespace Decked.Lib.Core.CardplayedHandler;

internal class OnAttackedHandler : TurnActionHandlerBase, ITurnActionHandler {
    internal OnAttackedHandler(IDecked game) : base(game) { }

    public ActivationTypes ActivationType { get { return ActivationTypes.OnAttacked; } }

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
