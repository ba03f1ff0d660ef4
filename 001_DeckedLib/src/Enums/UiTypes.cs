namespace Decked.Lib.Enums
{
    /// <summary>
    /// Every screen or overlay the UI can show; IEntityManager tracks the current and previous
    /// values. None is 0, the default for an unset field.
    /// </summary>
    public enum UiTypes
    {
        None,
        Title,
        Credits,
        CardList,
        BattleFailure,
        BattleSuccess,
        Battle,
        Settings,
        Story,
        Shop,
        RoundStart,
        Map,
        CharacterSelect,
        Exposition,
        SelectSingleCard,
        SelectMultipleCards,
        Quest,
        Chat,
        Quit,
        GameOver,
        TravelDenied,
        ToolTip
    }
}
