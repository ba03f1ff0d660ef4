/*
 * Eases every entity that has a MovingObjectDestination toward its target each frame. When
 * ReturnToOriginalPosition is set, the entity waits at the target and then heads back to where it
 * started. This system never removes the component.
 */
using Artemis;
using Artemis.System;

using Decked.Lib.Components;
using Decked.Lib.Core;

using Microsoft.Xna.Framework;

using MonoGame.Extended;

namespace Decked.Lib.Systems
{
    public class MovingObjectSystem : ProcessingSystem
    {
        private readonly IDecked _game;

        public MovingObjectSystem(IDecked game) => _game = game;

        public override void ProcessSystem()
        {
            var entities = _game.World.EntityManager.GetEntities(Aspect.All(typeof(MovingObjectDestination), typeof(SpatialDetails)));
            var gameTime = _game.GetGameTime();
            foreach (var entity in entities)
            {
                MovingObjectDestination destination = entity.GetComponent<MovingObjectDestination>();
                SpatialDetails spatialDetails = entity.GetComponent<SpatialDetails>();

                if (destination != null)
                {
                    if (destination.ReturnToOriginalPosition)
                    {
                        // The start position is recorded only on the first frame, while
                        // OriginalPosition is still null.
                        destination.OriginalPosition ??= spatialDetails.Position;
                        float distanceToDestination = Vector2.Distance(destination.Position, spatialDetails.Position);
                        if (distanceToDestination < 0.2f)
                        {
                            // The wait counts down only while the entity is within 0.2 units of
                            // the target, and the return begins once the wait is below zero. This
                            // means a wait of 0 still costs one extra frame.
                            if (destination.WaitBeforeReturning < 0)
                            {
                                destination.Position = destination.OriginalPosition.Value;
                                destination.ReturnToOriginalPosition = false;
                            }
                            else
                            {
                                destination.WaitBeforeReturning -= gameTime.GetElapsedSeconds();
                            }
                        }
                    }

                    // Each frame Lerp covers Speed × elapsed seconds of the remaining gap, so
                    // motion slows near the target and never lands exactly on it; that is why
                    // arrival is tested by distance. Example: Speed 10 at 1/60 s closes about a
                    // sixth of the gap per frame.
                    spatialDetails.SetPosition(Vector2.Lerp(spatialDetails.Position, destination.Position, destination.Speed * gameTime.GetElapsedSeconds()));
                }
            }
        }
    }
}
