/*
 * Artemis component holding an entity's position, size, rotation and scale as separate floats,
 * with computed Vector2 and Rectangle views built fresh on each read. SetPosition writes X and Y
 * together from a vector. The origin values give the centre in the same absolute coordinates as X
 * and Y, not as an offset from the corner.
 */
using Artemis.Interface;
using Microsoft.Xna.Framework;

namespace Decked.Lib.Components
{
    public class SpatialDetails : IComponent
    {
        public string Moniker => "SpatialDetails";
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public float RotationX { get; set; }
        public float RotationY { get; set; }
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        /// <summary>
        /// The origin sits at the centre, half the width across and half the height down, e.g.
        /// X=0, Width=100 gives 50.
        /// </summary>
        public float OriginX => X + (Width / 2);
        /// <summary>
        /// Same centre rule applied vertically, e.g. Y=10, Height=20 gives 20.
        /// </summary>
        public float OriginY => Y + (Height / 2);
        // Computed
        public Vector2 Position => new Vector2(X, Y);
        public Vector2 Rotation => new Vector2(RotationX, RotationY);
        public Vector2 Size => new Vector2(Width, Height);
        /// <summary>
        /// The int casts truncate toward zero, e.g. X=3.7, Width=10.9 gives a rectangle at x 3 with
        /// width 10.
        /// </summary>
        public Rectangle Rectangle => new Rectangle((int)X, (int)Y, (int)Width, (int)Height);
        public Vector2 Scale => new Vector2(ScaleX, ScaleY);
        /// <summary>
        /// Absolute centre point; subtract Position to get an offset from the top-left corner.
        /// </summary>
        public Vector2 Origin => new Vector2(OriginX, OriginY);

        public void SetPosition(Vector2 position)
        {
            X = position.X;
            Y = position.Y;
        }
    }
}
