/*
 * Lets the player drag hand cards onto drop targets during battle, plays a dropped card through
 * the GameManager fighter, and lays out the rest of the hand as a fan above the drag parent. Each
 * ProcessSystem call refreshes _entities and then picks or keeps the held card, handles a release,
 * moves the held card with the cursor, pins the drag parent, highlights overlapped targets, marks
 * the hovered card and lays out the other cards. The public helpers read _entities and
 * _dragEntityId, so they need ProcessSystem to have filled the list first. A card moves from
 * NotBeingDragged to Dragging, Dropped, ReturningToParent and back to NotBeingDragged.
 */
using System;

using Artemis;
using Artemis.System;

using Decked.Lib.Components;
using Decked.Lib.Core;
using Decked.Lib.Enums;
using Decked.Lib.GameObjects;
using Decked.Lib.Misc;

using Microsoft.Xna.Framework.Input;

namespace Decked.Lib.Systems
{
    public class DragCardSystem : ProcessingSystem
    {
        private readonly IDecked _game;
        /// <summary>
        /// Refilled at the start of each ProcessSystem call. Hover and pick-up both scan from the
        /// end of this list, so the last matching entity counts as the topmost.
        /// </summary>
        private Artemis.Utils.Bag<Artemis.Entity> _entities;
        /// <summary>
        /// Id of the held card, or -1 when no card is held.
        /// </summary>
        private int _dragEntityId = -1;
        private readonly int spaceBetweenCards = defaultSpaceBetweenCards;
        public DragCardSystem(IDecked game) => _game = game;

        public override void ProcessSystem()
        {
            _entities = _game.World.EntityManager.GetEntities(
                Aspect
                    .GetAll(typeof(SpatialDetails))
                    .GetOne(typeof(Draggable), typeof(DragParent), typeof(DropTarget), typeof(MovingObjectDestination)));

            // Leaving the battle UI drops the held card, which heads back to the hand.
            if (!_game.EntityManager.IsControlLive(UiTypes.Battle))
            {
                if (_dragEntityId != -1 && _game.World.EntityManager.GetEntity(_dragEntityId)?.GetComponent<Draggable>() is Draggable held)
                {
                    held.State = DragStates.ReturningToParent;
                }

                _dragEntityId = -1;
                return;
            }

            SpatialDetails dragSpatialDetails = null;
            Draggable draggable = null;

            // An id that is already held is kept, so the card stays held while the button is down
            // even after the cursor leaves it. GetDraggingEntity sees last frame's Hovered
            // components, because ProcessHovered runs later in this method.
            _dragEntityId = GetDraggingEntity();
            if (_dragEntityId != -1)
            {
                Entity dragEntity = _game.World.EntityManager.GetEntity(_dragEntityId);
                if (dragEntity != null)
                {
                    dragSpatialDetails = dragEntity.GetComponent<SpatialDetails>();
                    draggable = dragEntity.GetComponent<Draggable>();
                    if (draggable != null)
                    {
                        draggable.State = DragStates.Dragging;
                    }
                    else
                    {
                        // An entity without Draggable cannot be held, so the id is cleared and the
                        // frame ends before layout.
                        _dragEntityId = -1;
                        return;
                    }
                }
            }

            // On release, ProcessDropped plays or rejects the card and sets it to
            // ReturningToParent, so the cursor-following step below is skipped for it.
            if (Microsoft.Xna.Framework.Input.Mouse.GetState().LeftButton == ButtonState.Released && _dragEntityId != -1 && draggable != null)
            {
                draggable.State = DragStates.Dropped;
                ProcessDropped();
            }

            if (draggable?.State == DragStates.Dragging && _dragEntityId != -1)
            {
                // Centres the card on the cursor in scaled units and lifts Y by 15 more pixels.
                // Example: Width 100, Scale 2 and cursor X 500 give X = 500 − 100 = 400.
                dragSpatialDetails.X = Microsoft.Xna.Framework.Input.Mouse.GetState().Position.X - (int)((dragSpatialDetails.Width / 2f) * _game.Scale);
                dragSpatialDetails.Y = Microsoft.Xna.Framework.Input.Mouse.GetState().Position.Y - (int)((dragSpatialDetails.Height / 2f) * _game.Scale) - 15;
            }

            SpatialDetails dragParent = null;

            for (int i = 0; i < _entities.Count; i++)
            {
                Entity entity = _entities[i];
                SpatialDetails spatialDetails = entity.GetComponent<SpatialDetails>();
                DropTarget dropTarget = entity.GetComponent<DropTarget>();
                if (entity.GetComponent<DragParent>() != null)
                {
                    // The drag parent is pinned 150 pixels above the bottom of the screen every
                    // frame. If there are several, the last one in the list becomes the layout
                    // anchor.
                    spatialDetails.Y = _game.GameHeight - 150;
                    dragParent = spatialDetails;
                }

                if (dropTarget != null)
                {
                    // Highlights are cleared every frame and set again only for targets that
                    // overlap the held card's rectangle.
                    dropTarget.Highlighted = false;
                    if (dropTarget != null && dragSpatialDetails != null)
                    {
                        if (spatialDetails.Rectangle.Intersects(dragSpatialDetails.Rectangle))
                        {
                            dropTarget.Highlighted = true;
                        }
                    }
                }
            }

            ProcessHovered();

            if (dragParent != null)
            {
                UpdateNonDraggedCards(dragParent);
            }
        }

        /// <summary>
        /// Clears Hovered from every fetched entity, then gives it back to at most one: the last
        /// card in the list under the cursor, and only while the battle UI is current. The colour
        /// is green when the card is not a Super, or is a Super while SuperBar is above zero, and
        /// its StaminaCost is no more than CurrentStamina; otherwise it is red.
        /// </summary>
        public void ProcessHovered()
        {
            foreach (Entity entity in _entities)
            {
                entity.RemoveComponent<Hovered>();
            }

            for (int i = _entities.Count - 1; i > -1; i--)
            {
                SpatialDetails spatialDetails = _entities[i].GetComponent<SpatialDetails>();
                CardDetail cardDetails = _entities[i].GetComponent<CardDetail>();

                if (spatialDetails.Rectangle.Contains(Microsoft.Xna.Framework.Input.Mouse.GetState().Position) && cardDetails != null && _game.EntityManager.UiType == UiTypes.Battle)
                {
                    var color = (((cardDetails != null && cardDetails.CardType != CardTypes.Super) || (cardDetails != null && cardDetails.CardType == CardTypes.Super &&
                        Singleton<GameManager>.Get().Fighter.SuperBar > 0)) && cardDetails.StaminaCost <= Singleton<GameManager>.Get().Fighter.CurrentStamina) ? Microsoft.Xna.Framework.Color.Green : Microsoft.Xna.Framework.Color.Red;
                    _entities[i].AddComponent<Hovered>(new Hovered { Color = color });
                    return;
                }
            }
        }

        /// <summary>
        /// Plays the card against the first drop target whose rectangle overlaps it and marks a
        /// played card Expired. In every case the card ends up ReturningToParent with no card held,
        /// so a card with no valid overlapping target simply goes back to the hand.
        /// </summary>
        public void ProcessDropped()
        {
            Entity droppedEntity = _game.World.EntityManager.GetEntity(_dragEntityId);
            SpatialDetails spatialDetails = droppedEntity.GetComponent<SpatialDetails>();
            Draggable draggable = droppedEntity.GetComponent<Draggable>();
            CardDetail cardDetail = droppedEntity.GetComponent<CardDetail>();
            if (draggable.State == DragStates.Dropped)
            {
                for (int i = 0; i < _entities.Count; i++)
                {
                    Entity entity = _entities[i];
                    SpatialDetails targetSpatialDetails = entity.GetComponent<SpatialDetails>();
                    DropTarget dropTarget = entity.GetComponent<DropTarget>();
                    Fighter fighter = entity.GetComponent<Fighter>();
                    if (dropTarget != null)
                    {
                        if (targetSpatialDetails.Rectangle.Intersects(spatialDetails.Rectangle))
                        {
                            if (_dragEntityId != -1)
                            {
                                // This branch dereferences the target's Fighter, so any drop
                                // target hit here must carry one. Cards that target none of Enemy,
                                // Self or Ally are played with a null target on whatever drop
                                // target they overlap.
                                if (cardDetail.Targets(TargetTypes.Enemy) || cardDetail.Targets(TargetTypes.Self) || cardDetail.Targets(TargetTypes.Ally))
                                {
                                    if (fighter.IsPlayer)
                                    {
                                        // On the player, only Self or Stance cards that are not
                                        // attacks are played. The Expired mark added here then
                                        // blocks the second check below.
                                        if (cardDetail.Targets(TargetTypes.Self) || cardDetail.CardType == CardTypes.Stance)
                                        {
                                            if (!cardDetail.IsAttack())
                                            {
                                                Singleton<GameManager>.Get().Fighter.TakeTurn(fighter, cardDetail);
                                                droppedEntity.AddComponent(new Expired());
                                            }
                                        }
                                    }

                                    // && binds before ||. Enemy cards play only on non-player
                                    // fighters, while AllEnemies, Ally and AllAllies cards play on
                                    // any fighter, including the player, unless the card was
                                    // already played on the player above.
                                    if (!droppedEntity.HasComponent<Expired>() && (!fighter.IsPlayer && cardDetail.Targets(TargetTypes.Enemy) ||
                                        cardDetail.Targets(TargetTypes.AllEnemies) || cardDetail.Targets(TargetTypes.Ally) || cardDetail.Targets(TargetTypes.AllAllies)))
                                    {
                                        Singleton<GameManager>.Get().Fighter.TakeTurn(fighter, cardDetail);
                                        droppedEntity.AddComponent(new Expired());
                                    }
                                }
                                else
                                {
                                    Singleton<GameManager>.Get().Fighter.TakeTurn(null, cardDetail);
                                    droppedEntity.AddComponent(new Expired());
                                }
                            }
                            else
                            {
                                cardDetail.Targets(TargetTypes.None);
                            }

                            // Clearing the id sends any later overlapping target in this loop to
                            // the else branch. As a result, a card is played at most once, on the
                            // first overlapping target in list order.
                            _dragEntityId = -1;
                        }
                    }
                }
            }

            draggable.State = DragStates.ReturningToParent;
            _dragEntityId = -1;
        }

        /// <summary>
        /// Returns the held id unchanged if one is set. Otherwise scans from the end of the list
        /// for a Draggable under the cursor with the left button pressed. Its previous-frame
        /// Hovered colour must not be red (a missing Hovered passes), it must be affordable in
        /// stamina, and it must not be a Super while SuperBar is zero. Entities without CardDetail
        /// pass the card checks. Returns -1 when nothing matches.
        /// </summary>
        public int GetDraggingEntity()
        {
            if (_dragEntityId != -1)
            {
                return _dragEntityId;
            }

            for (int i = _entities.Count - 1; i > -1; i--)
            {
                SpatialDetails spatialDetails = _entities[i].GetComponent<SpatialDetails>();
                Draggable draggable = _entities[i].GetComponent<Draggable>();
                Hovered hovered = _entities[i].GetComponent<Hovered>();
                CardDetail cardDetails = _entities[i].GetComponent<CardDetail>();
                var validCard = (cardDetails == null || cardDetails.CardType != CardTypes.Super) || (cardDetails != null && cardDetails.CardType == CardTypes.Super &&
                        Singleton<GameManager>.Get().Fighter.SuperBar > 0);
                if (draggable != null && spatialDetails.Rectangle.Contains(Microsoft.Xna.Framework.Input.Mouse.GetState().Position) && Microsoft.Xna.Framework.Input.Mouse.GetState().LeftButton == ButtonState.Pressed && hovered?.Color != Microsoft.Xna.Framework.Color.Red && (cardDetails == null || cardDetails.StaminaCost <= Singleton<GameManager>.Get().Fighter.CurrentStamina)
                    && validCard)
                {
                    return _entities[i].Id;
                }
            }

            return -1;
        }

        /// <summary>
        /// Counts the hand (NotBeingDragged or ReturningToParent) as totalCards, then numbers those
        /// cards 1..totalCards in list order, so a position is only computed when totalCards ≥
        /// cardCount ≥ 1. Resting cards snap straight to their slot. Returning cards get a
        /// MovingObjectDestination to their slot at speed 10; once within 15 pixels they snap to
        /// their current slot, lose the component and become NotBeingDragged.
        /// </summary>
        private void UpdateNonDraggedCards(SpatialDetails dragParent)
        {
            int cardsInHandCount = 0;
            for (int i = 0; i < _entities.Count; i++)
            {
                SpatialDetails spatialDetails = _entities[i].GetComponent<SpatialDetails>();
                Draggable draggable = _entities[i].GetComponent<Draggable>();
                if ((draggable != null && draggable.State == DragStates.NotBeingDragged) ||
                    draggable?.State == DragStates.ReturningToParent)
                {
                    cardsInHandCount++;
                }
            }

            var cardCount = 0;
            for (int i = 0; i < _entities.Count; i++)
            {
                SpatialDetails spatialDetails = _entities[i].GetComponent<SpatialDetails>();
                Draggable draggable = _entities[i].GetComponent<Draggable>();
                if (draggable != null && draggable.State == DragStates.NotBeingDragged)
                {
                    cardCount++;
                    SetCardPosition(dragParent, cardCount, cardsInHandCount, spatialDetails);
                }

                if (draggable?.State == DragStates.ReturningToParent)
                {
                    cardCount++;
                    MovingObjectDestination movingObjectDestination = _entities[i].GetComponent<MovingObjectDestination>();
                    if (movingObjectDestination == null)
                    {
                        // The destination is fixed when the component is added, so later changes
                        // to the hand affect only the final snap position.
                        SpatialDetails positionDetails = GetCardPosition(dragParent, cardCount, cardsInHandCount, spatialDetails);
                        _entities[i].AddComponent(new MovingObjectDestination
                        {
                            Position = new Microsoft.Xna.Framework.Vector2(positionDetails.X, positionDetails.Y), Speed = 10f
                        });
                    }
                    else if (Microsoft.Xna.Framework.Vector2.Distance(spatialDetails.Position, movingObjectDestination.Position) < 15f)
                    {
                        SetCardPosition(dragParent, cardCount, cardsInHandCount, spatialDetails);
                        _entities[i].RemoveComponent<MovingObjectDestination>();
                        draggable.State = DragStates.NotBeingDragged;
                    }
                }
            }
        }

        private void SetCardPosition(SpatialDetails dragParent, int cardCount, int totalCards, SpatialDetails spatialDetails)
        {
            SpatialDetails newSpatialDetails = GetCardPosition(dragParent, cardCount, totalCards, spatialDetails);
            spatialDetails.X = newSpatialDetails.X;
            spatialDetails.Y = newSpatialDetails.Y;
            spatialDetails.RotationX = newSpatialDetails.RotationX;
        }

        /// <summary>
        /// Spaces slots 72 pixels apart around the screen centre, with slot 1 on the right, and
        /// tilts and lowers them along a sine. Example with 3 cards, GameWidth 1280 and parent Y
        /// 570: X = 640 + (108 − cardCount × 72) gives 676, 604, 532. Rotation −6 + cardCount × 12
        /// / 3 gives −2, 2, 6, which is stored negated. Angles 120, 60 and 0 give Y = (int)(570 −
        /// 17.32) = 552, then 552, then 570.
        /// </summary>
        private SpatialDetails GetCardPosition(SpatialDetails dragParent, int cardCount, int totalCards, SpatialDetails spatialDetails)
        {
            var centerX = _game.GameWidth / 2;
            var distanceFromCenter = 10;
            var offsetRotationAmountX = 12;
            var maxCardDisplayWidth = totalCards * 72;
            var newCenterX = (maxCardDisplayWidth / 2) - cardCount * (maxCardDisplayWidth / totalCards);
            var rotation = -offsetRotationAmountX / 2 + cardCount * offsetRotationAmountX / totalCards;
            var outerAngle = 180 - (cardCount * (180 / totalCards));
            double angleInRadians = outerAngle * (float)Math.PI / -180f;
            double sinAngleX = distanceFromCenter * Math.Sin(angleInRadians);
            return new SpatialDetails
            {
                X = centerX + newCenterX,
                Y = (int)(dragParent.Y + (sinAngleX * 2)),
                RotationX = -rotation
            };
        }

        private static readonly int defaultSpaceBetweenCards = 80;
    }
}
