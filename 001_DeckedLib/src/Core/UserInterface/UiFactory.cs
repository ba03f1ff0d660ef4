/*
 * Static factory that builds a Ui for the given game, UI type and entity id.
 */
using Decked.Lib.Core.UserInterface;
using Decked.Lib.Enums;

namespace Decked.Lib.Core.UserInterface;

internal class UiFactory {
    public static Ui CreateUi(IDecked decked, UiTypes uiType, int entityId) {
        return new Ui(decked, uiType, entityId);
    }
}
