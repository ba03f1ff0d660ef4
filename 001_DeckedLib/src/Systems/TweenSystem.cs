/*
 * On each processing pass, every entity with both a Tweenable and a SpatialDetails component has
 * its tween advanced by the game's current time. Only damage-number tweens have their position
 * copied back onto the entity.
 */
using Artemis;
using Artemis.System;
using Artemis.Utils;
using Decked.Lib;
using Decked.Lib.Components;
using Decked.Lib.Core;
using Decked.Lib.Enums;

namespace Decked.Lib.Systems
{
    public class TweenSystem : ProcessingSystem
    {
        private readonly IDecked _game;

        public TweenSystem(IDecked game)
        {
            _game = game;
        }

        public override void ProcessSystem()
        {
            // The entity set is fetched again on every pass through GetAll, so an entity lacking
            // either component is skipped entirely.
            Bag<Entity> entities = _game.World.EntityManager.GetEntities(Aspect.Empty().GetAll(typeof(Tweenable), typeof(SpatialDetails)));
            var gameTime = _game.GetGameTime();

            foreach (var tweenedEntity in entities)
            {
                var tweened = tweenedEntity.GetComponent<Tweenable>();
                var spatialDetail = tweenedEntity.GetComponent<SpatialDetails>();

                tweened.Update(gameTime);

                // Only DamageNumbers tweens are written back; a tween of any other type still
                // advances but leaves the entity where it is.
                if (tweened.TweenableType == TweenableTypes.DamageNumbers)
                { 
                    spatialDetail.SetPosition(tweened.Position);
                }
            }
        }
    }
}
