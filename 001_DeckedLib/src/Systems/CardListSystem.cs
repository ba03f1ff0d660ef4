/*
 * Scrolls a card list entity's content with the mouse wheel and with a drag inside its rectangle,
 * keeping CardList.ScrollAmount between 0 and the computed content height. Artemis calls Process
 * once for each matching entity. Entities that have CardDetail but no CardList, and lists whose UI
 * control is not live, are skipped. The wheel baseline, the drag flag and the last mouse position
 * are fields of the system, so every processed list shares them.
 */
using Artemis;
using Artemis.System;

using Decked.Lib.Components;
using Decked.Lib.Core;
using Decked.Lib.GameObjects;

using Microsoft.Xna.Framework;

using MonoGame.Extended.Input;

namespace Decked.Lib.Systems
{
    public class CardListSystem : DelayedEntityProcessingSystem
    {
        private readonly IDecked _game;
        private int previousScroll;
        private bool isDraggingWindow;
        private Vector2 previousMousePosition = Vector2.Zero;

        private int cardMaxHeight = 1;

        public CardListSystem(IDecked game)
            : base(Aspect.Empty().GetAll(typeof(Rendereable), typeof(SpatialDetails)).GetOne(typeof(CardList), typeof(CardDetail)))
            =>
                _game = game;

        public override void Process(Entity entity, long accumulatedDelta)
        {
            var state = MouseExtended.GetState();
            var spatialDetails = entity.GetComponent<SpatialDetails>();
            var cardList = entity.GetComponent<CardList>();
            var gameTime = new GameTime { ElapsedGameTime = new System.TimeSpan(accumulatedDelta) };

            if (cardList == null)
            {
                return;
            }
            else
            {
                if (!_game.EntityManager.IsControlLive(cardList.UiType))
                {
                    return;
                }
                else
                {
                    // Counts full rows of five cards, each row being 1.5 × Padding plus 177 tall;
                    // integer division drops a partial last row. Example: 12 cards with Padding 20
                    // give 2 × (20 + 10 + 177) = 414.
                    cardMaxHeight = (cardList.CardsToDraw.Count / 5) * ((cardList.Padding + (cardList.Padding / 2)) + 177);
                    cardList.CardContentMaxHeight = cardMaxHeight;
                    if (previousScroll != state.ScrollWheelValue)
                    {
                        var scrollValue = state.ScrollWheelValue - previousScroll;
                        // A wheel-up change raises ScrollWheelValue and lowers ScrollAmount by a
                        // third of the change. Example: +120 gives (int)39.6 = 39, so ScrollAmount
                        // drops by 39 before clamping.
                        cardList.ScrollAmount += -(int)(scrollValue * 0.33f);
                        if (cardList.ScrollAmount < 0)
                        {
                            cardList.ScrollAmount = 0;
                        }
                        else if (cardList.ScrollAmount > cardMaxHeight)
                        {
                            cardList.ScrollAmount = cardMaxHeight;
                        }

                        previousScroll = state.ScrollWheelValue;
                    }

                    // A drag starts only on a left press inside the list's rectangle, and the
                    // press point becomes the baseline.
                    if (spatialDetails.Rectangle.Contains(state.Position.ToVector2()) && state.IsButtonDown(MouseButton.Left) && !isDraggingWindow)
                    {
                        isDraggingWindow = true;
                        previousMousePosition = state.Position.ToVector2();
                    }

                    // A drag lasts while the button stays down after a press inside the list.
                    isDraggingWindow = isDraggingWindow && state.IsButtonDown(MouseButton.Left);

                    if (!isDraggingWindow)
                    {
                        previousMousePosition = Vector2.Zero;
                        return;
                    }

                    // Moving the mouse up makes delta positive, which scrolls further into the
                    // content. The baseline Y then moves to the current Y, so each frame applies
                    // only its own movement.
                    var delta = previousMousePosition.Y - state.Position.ToVector2().Y;
                    cardList.Delta = delta;
                    cardList.ScrollAmount += (int)delta;
                    if (cardList.ScrollAmount < 0)
                    {
                        cardList.ScrollAmount = 0;
                    }
                    else if (cardList.ScrollAmount > cardMaxHeight)
                    {
                        cardList.ScrollAmount = cardMaxHeight;
                    }

                    previousMousePosition.Y = state.Position.ToVector2().Y;
                }
            }
        }
    }
}
