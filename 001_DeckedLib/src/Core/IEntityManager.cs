/*
 * Contract for creating and removing the entities of each game screen, and for battle logic:
 * enemies, damage numbers, stat changes, win and lose checks, and card handling. Screens mostly
 * come in Add and Remove pairs. UiType, PreviousUiType and the _previousUiTypes stack track the
 * active screen and the screens before it. ChangeStat and AddCardToFighter return enumerators of
 * Coroutine Wait values, so they run as coroutines that can pause between steps.
 */
using System.Collections.Generic;
using Artemis;
using Decked.Lib.Components;
using Decked.Lib.Enums;
using Coroutine;

namespace Decked.Lib.Core
{
    public interface IEntityManager
    {
        float BattleSpeed { get; }
        UiTypes UiType { get; set; }
        UiTypes PreviousUiType { get; }
        /// <summary>
        /// A public settable stack, so callers can change the screen history directly as well as
        /// through SetPreviousUiType.
        /// </summary>
        Stack<UiTypes> _previousUiTypes { get; set; }
        void AddEnemy();
        void AddBattleElements();
        void RemoveBattleUi();
        void AddTitleUi();
        void RemoveTitleUi();
        void AddCardListUi(CardListTypes cardListType);
        void RemoveCardListUi();
        void AddSettingsUi();
        /// <summary>
        /// The feature is optional and defaults to null.
        /// </summary>
        void StartBattle(FeatureTypes? feature = null);
        void RemoveSettingsUi();
        void AddVignetteUi(VignetteTypes vignette);
        void RemoveVignetteUi();
        bool IsControlLive(UiTypes uiType);
        void AddCreditsUi();
        void RemoveCreditsUi();
        void AddDamageNumber(int amount, int x, int y);
        bool CheckForWin();
        void DestroyEntity(Entity entity);
        bool CheckForLose();
        /// <summary>
        /// GetEnemies and GetAllies are relative to the fighter passed in.
        /// </summary>
        List<Fighter> GetEnemies(Fighter fighter);
        List<Fighter> GetAllies(Fighter fighter);
        IEnumerator<Wait> ChangeStat(int amount, EffectTypes effect, Fighter fighter);
        void Quit();
        void StartTitle();
        void AddMapUi(bool newMap);
        void RemoveMapUi();
        void AddMovingObjectDestinationToEntity(int entityId, MovingObjectDestination movingObjectDestination);

        void ExpireEntity(int entityId);
        void AddExpositionUi();
        void AddCharacterSelectUi();
        void RemoveCharacterSelectUi();
        void PrintEntities();
        void AddShopUi();
        void RemoveShopUi();
        void AddStoryUi();
        void RemoveStoryUi();
        void AddQuestUi();
        void RemoveQuestUi();
        void SetPreviousUiType();
        IEnumerator<Wait> AddCardToFighter(Fighter self, int amount);
        void SwitchCurrentUiType(UiTypes uiType);

        void SoundVolumeUp();

        void SoundVolumeDown();
        void AddQuitConfirmationUi();
        void AddGameOverUi();
        void RemoveGameOverUi();
        void StartGameOver();
        void RestartBattle();
        void AddTravelDeniedModalUi();
        void RemoveTravelDeniedModalUi();
        void AddRemoveStanceButton();
        void ExpireAllCards();
        void AddCardsToUi(int amount);
    }
}
