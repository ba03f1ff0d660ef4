/*
 * Destroys entities whose Expired.Delay has run out, counting the delay down by each frame's
 * elapsed seconds.
 */
using Artemis;
using Artemis.System;

using Decked.Lib.Components;
using Decked.Lib.Core;

namespace Decked.Lib.Systems
{
    public class ExpireSystem : ProcessingSystem
    {
        private readonly IDecked _game;
        public ExpireSystem(IDecked game)
        {
            _game = game;
        }

        public override void ProcessSystem()
        {
            var entities = _game.World.EntityManager.GetEntities(Aspect.All(typeof(Expired)));
            foreach (var entity in entities)
            {
                var expired = entity.GetComponent<Expired>();
                // The check runs before the decrement, so an entity is destroyed on the pass after
                // Delay reaches zero. Example: Delay 1 with 0.5-second frames goes 1, 0.5, 0 and
                // is destroyed on the third pass; a Delay of 0 or less is destroyed on the first.
                if (expired.Delay <= 0)
                {
                    _game.EntityManager.DestroyEntity(entity);
                }
                else
                {
                    expired.Delay -= (float)_game.GetGameTime().ElapsedGameTime.TotalSeconds;
                }
            }
        }
    }
}
