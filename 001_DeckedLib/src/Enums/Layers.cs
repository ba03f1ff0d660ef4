/*
 * Draw layers from backgrounds through UI, modals and vignettes to Quit. Values rise from 0 in the
 * order declared, so reordering changes each layer's number.
 */
namespace Decked.Lib.Enums
{
    public enum Layers
    {
        Background,
        Background2,
        BattleCharacter,
        BattleCard,
        UI,
        UI2,
        ModalBackground,
        ModalCard,
        ModalUI,
        ModalBackground2,
        ModalUI2,
        ModalUI3,
        Vignette,
        Vignette2,
        VignetterCharacters,
        Quit
    }
}
