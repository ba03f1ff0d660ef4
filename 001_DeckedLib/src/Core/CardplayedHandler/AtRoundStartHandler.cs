/*
 * Handler for round-start card actions: it keeps each notified turn action whose card has a
 * round-start action, and Activate applies them through the shared base logic and then clears the
 * list, so each batch fires once.
 */
using System.Linq;
using Decked.Lib.Enums;

namespace Decked.Lib.Core.CardplayedHandler;

internal class AtRoundStartHandler : TurnActionHandlerBase,ITurnActionHandler {
    internal AtRoundStartHandler(IDecked game) : base(game) { }

    public ActivationTypes ActivationType { get { return ActivationTypes.AtRoundStart; } }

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
