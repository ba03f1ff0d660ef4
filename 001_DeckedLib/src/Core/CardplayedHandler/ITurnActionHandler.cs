/*
 * A turn observer that also states its activation type, with Activate and Reset.
 */
using Decked.Lib.Enums;

namespace Decked.Lib.Core.CardplayedHandler
{
    public interface ITurnActionHandler : ITurnObserver
    {
        ActivationTypes ActivationType { get; }
        void Activate();
        void Reset();
    }
}
