/*
 * Extends MLEM's untextured style with one extra nine-patch for a pressed button, built from a
 * sprite batch like its base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MLEM.Textures;
using MLEM.Ui;
using MLEM.Ui.Elements;
using MLEM.Ui.Style;

namespace Decked.Lib.Core.UserInterface
{
    class DeckedStyle : UntexturedStyle
    {
        
        public NinePatch ButtonDownTexture;

        public DeckedStyle(SpriteBatch batch) : base(batch) { }
    }
}
