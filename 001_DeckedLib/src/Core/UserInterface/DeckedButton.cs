/*
 * Adds a pressed look to MLEM's button: Draw picks a texture and color by state, paints them over
 * the display area, then lets the base button draw.
 */
using MLEM.Textures;
using MLEM.Ui;
using MLEM.Ui.Elements;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MLEM.Ui.Style;
using MLEM.Graphics;
namespace Decked.Lib.Core.UserInterface
{
    class DeckedButton : Button
    {
        public StyleProp<NinePatch> DownTexture;
        public StyleProp<Color> DownColor;

        /// <summary>
        /// A null downTexture leaves DownTexture unset, so pressed drawing uses the normal texture.
        /// </summary>
        public DeckedButton(Anchor anchor, Vector2 size, string text = null, string tooltipText = null, NinePatch downTexture = null) : base(anchor, size, text, tooltipText)
        {
            if(downTexture != null)
                this.DownTexture = downTexture;
        }

        /// <summary>
        /// Disabled wins first, then hover, where a held left mouse button switches to the down
        /// style; otherwise the normal texture and color stay. Down and hover textures fall back to
        /// the normal one when unset.
        /// </summary>
        public override void Draw(GameTime time, SpriteBatch batch, float alpha, SpriteBatchContext context)
        {
            StyleProp<NinePatch> texture = this.Texture;
            Color color = this.NormalColor * alpha;

            if (this.IsDisabled)
            {
                texture = this.DisabledTexture.OrDefault(texture);
                color = this.DisabledColor * alpha;
            }
            else if (this.IsMouseOver)
            {
                if (!this.Input.IsMouseButtonDown(MLEM.Input.MouseButton.Left))
                {
                    texture = this.HoveredTexture.OrDefault(texture);
                    color = this.HoveredColor * alpha;

                }
                else
                {
                    texture = this.DownTexture.OrDefault(texture);
                    color = this.DownColor * alpha;
                }
            }

            batch.Draw(texture, this.DisplayArea, color, this.Scale);
            base.Draw(time, batch, alpha, context);
        }
    }
}
