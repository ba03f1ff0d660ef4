/*
 * Collects turn actions that carry a round-end card action; on Activate it applies them through
 * the shared base logic and empties the list. It sits in a different namespace from the other
 * handlers but shares their base class.
 */
using System.Linq;
using Decked.Lib.Core.CardplayedHandler;
using Decked.Lib.Enums;

namespace Decked.Lib.Core.CardplayedManager;
internal class AtRoundEndHandler :TurnActionHandlerBase,ITurnActionHandler {
    internal AtRoundEndHandler(IDecked game) : base(game) { }

    public ActivationTypes ActivationType { get { return ActivationTypes.AtRoundEnd; } }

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
