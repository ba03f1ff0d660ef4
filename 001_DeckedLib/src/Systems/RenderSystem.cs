/*
 * Draws every renderable entity once per frame inside a single SpriteBatch pass, layer by layer.
 * ProcessSystem collects the entities, opens the batch and calls DrawInternal once per layer.
 * DrawInternal checks which components each entity carries and hands each one to a matching Render
 * helper, so one entity can produce several draws in a fixed order. Some helpers (Ui, credits
 * labels, card lists) end the batch, draw with their own state or a clipped viewport, and begin it
 * again, so they expect it to be open on entry and leave it open on return. Labels and images also
 * pull live values from the GameManager singleton and write them back into their components while
 * drawing.
 */
namespace Decked.Lib.Systems;

using System;
using System.Linq;

using Artemis;
using Artemis.System;
using Artemis.Utils;

using Components;
using Core;
using Core.UserInterface;
using Enums;
using GameObjects;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Misc;

using MLEM.Extended.Font;
using MLEM.Formatting;

using MonoGame.Extended;
using MonoGame.Extended.Input;
using MonoGame.Extended.Sprites;
using MonoGame.Extended.TextureAtlases;

internal class RenderSystem : ProcessingSystem {
    private readonly IDecked _game;
    /// <summary>
    /// Refilled at the start of every ProcessSystem call, so DrawInternal only sees entities from
    /// the current frame's query.
    /// </summary>
    private Bag<Entity> _entities;

    public RenderSystem(IDecked game) => this._game = game;

    public override void ProcessSystem() {
        // An entity is drawn only if it has both Rendereable and SpatialDetails plus at least one
        // of the listed components. An entity whose only extra component is not in this list is
        // left out of the query entirely.
        this._entities = this._game.World.EntityManager.GetEntities(Aspect.Empty().GetAll(typeof(Rendereable), typeof(SpatialDetails)).GetOne(typeof(AnimatedBar), typeof(DragParent), typeof(Draggable), typeof(DropTarget), typeof(CheckBox), typeof(Label), typeof(Image), typeof(NinePatch), typeof(Fighter), typeof(CardDetail), typeof(CardList), typeof(Hovered), typeof(Tweenable), typeof(ToolTip), typeof(TileMap), typeof(Ui), typeof(Parallax), typeof(Button)));
        // Begin() with no arguments uses deferred sorting, so sprites appear in call order and the
        // layer-depth arguments passed to Draw below have no effect. Draw order alone decides what
        // ends up on top.
        this._game.SpriteBatch.Begin();

        // Walks the enum by index and casts each index back to Layers, which assumes the values
        // run 0,1,2,… with no gaps. Each pass draws only that layer's entities, so higher-numbered
        // layers are painted over lower ones.
        for (var i = 0; i < Enum.GetNames(typeof(Layers)).Length; i++) {
            this.DrawInternal((Layers) i, this._game.GetGameTime());
        }

        this._game.SpriteBatch.End();
    }

    /// <summary>
    /// Called once per layer, so the whole entity bag is scanned once per layer. Within one entity
    /// the draws follow the order of the if-blocks below, and later ones cover earlier ones. For
    /// example, a tooltip is drawn over a card, and a label is drawn over a button.
    /// </summary>
    public void DrawInternal(Layers currentLayer, GameTime gameTime) {
        // The blank texture and the font are fetched once per layer pass and shared by the bar and
        // fighter helpers.
        var blank = this._game.ArtManager.GetTexture("blank");
        var font = this._game.ArtManager.GetFont("ethno", this._game.RegularFontSize);
        var frame = this._game.ArtManager.GetTexture("card/cardFront");

        foreach (Entity? entity in this._entities) {
            var rendereable = entity.GetComponent<Rendereable>();
            if (rendereable.Layer != currentLayer) {
                continue;
            }

            // Delay is counted down in seconds only when this entity's layer is processed, which
            // happens once per frame. For example, a Delay of 0.5 at 60 fps hides the entity for
            // about 30 frames. It starts drawing on the first frame after the value reaches zero
            // or below.
            if (rendereable.Delay > 0) {
                rendereable.Delay -= gameTime.GetElapsedSeconds();
                continue;
            }

            var spatialDetails = entity.GetComponent<SpatialDetails>();
            var dragParent = entity.GetComponent<DragParent>();
            var dropTarget = entity.GetComponent<DropTarget>();

            var animatedBar = entity.GetComponent<AnimatedBar>();
            var image = entity.GetComponent<Image>();
            var button = entity.GetComponent<Button>();
            var checkbox = entity.GetComponent<CheckBox>();
            var label = entity.GetComponent<Label>();
            var ninePatch = entity.GetComponent<NinePatch>();
            var fighter = entity.GetComponent<Fighter>();
            var cardDetails = entity.GetComponent<CardDetail>();
            var cardList = entity.GetComponent<CardList>();
            var hovered = entity.GetComponent<Hovered>();
            var tweenable = entity.GetComponent<Tweenable>();
            var tooltip = entity.GetComponent<ToolTip>();
            var tilemap = entity.GetComponent<TileMap>();
            var ui = entity.GetComponent<Ui>();
            var parallax = entity.GetComponent<Parallax>();

            // A Ui draws through its own Draw call between an End and a Begin of the shared batch.
            // Anything the same entity draws after it lands in the reopened batch.
            if (ui != null) {
                this.RenderUi(ui, gameTime);
            }

            if (parallax != null) {
                this.RenderParallax(parallax, spatialDetails);
            }

            if (tilemap != null) {
                this.RenderTileMap(spatialDetails, tilemap);
            }

            if (image != null) {
                this.RenderImage(spatialDetails, image, tweenable);
            }

            if (ninePatch != null) {
                this.RenderNinePatch(spatialDetails, ninePatch);
            }

            if (animatedBar != null) {
                this.RenderAnimatedBar(spatialDetails, animatedBar, blank, font);
            }

            if (button != null) {
                this.RenderButton(spatialDetails, button, font);
            }

            if (label != null) {
                this.RenderLabel(spatialDetails, label, gameTime, tweenable);
            }

            if (checkbox != null) {
                this.RenderCheckBox(spatialDetails, checkbox);
            }

            if (fighter != null) {
                this.RenderFighter(spatialDetails, fighter, blank, font, gameTime, dropTarget);
            }

            // Moving card
            if (hovered != null && cardDetails != null) {
                this._game.SpriteBatch.Draw(
                    frame,
                    new Vector2(
                        spatialDetails.X - (30 * this._game.Scale),
                        spatialDetails.Y - (30 * this._game.Scale)),
                    new Rectangle(0, 0, 288, 424),
                    new Color(hovered.Color, 100),
                    MathHelper.ToRadians(spatialDetails.RotationX),
                    Vector2.Zero,
                    new Vector2(this._game.Scale),
                    SpriteEffects.None,
                    1f);

                // While the left mouse button is not held, an unscaled copy of the card is also
                // shown near the screen centre. For example, with GameWidth 1280 and GameHeight
                // 720 it lands at (552, 160). Holding the button, for instance while dragging,
                // hides the preview. The card itself is still drawn at its own position by the
                // next block.
                if (Mouse.GetState().LeftButton != ButtonState.Pressed) {
                    this.RenderCard(
                        new SpatialDetails {
                            X = (this._game.GameWidth / 2) - 88,
                            Y = (this._game.GameHeight / 2) - 200
                        },
                        cardDetails,
                        1f);
                }
            }

            if (cardDetails != null) {
                this.RenderCard(spatialDetails, cardDetails, this._game.Scale);
            }

            if (cardList != null) {
                this.RenderCardList(spatialDetails, cardList, this._game.Scale);
            }

            if (tooltip != null) {
                this.RenderTooltip(spatialDetails, tooltip, gameTime);
            }
        }
    }

    /// <summary>
    /// Draws the same texture three times side by side: one Width to the right, at the entity's own
    /// rectangle, and one Width to the left. This keeps the rectangle's span covered while X
    /// scrolls anywhere within ±Width. For example, X = -300 and Width = 1280 gives copies at
    /// -1580, -300 and 980.
    /// </summary>
    private void RenderParallax(Parallax parallax, SpatialDetails spatialDetails) {
        var offset = new SpatialDetails {
            X = spatialDetails.X + spatialDetails.Width, Y = spatialDetails.Y, Width = spatialDetails.Width,
            Height = spatialDetails.Height
        };

        this._game.SpriteBatch.Draw(
            this._game.ArtManager.GetTexture(parallax.Name),
            offset.Rectangle,
            Color.White);

        this._game.SpriteBatch.Draw(
            this._game.ArtManager.GetTexture(parallax.Name),
            spatialDetails.Rectangle,
            Color.White);

        offset = new SpatialDetails {
            X = spatialDetails.X - spatialDetails.Width, Y = spatialDetails.Y, Width = spatialDetails.Width,
            Height = spatialDetails.Height
        };

        this._game.SpriteBatch.Draw(
            this._game.ArtManager.GetTexture(parallax.Name),
            offset.Rectangle,
            Color.White);
    }

    /// <summary>
    /// The batch must already be begun when this is called. It is ended so the Ui can run its own
    /// drawing, then begun again with default settings for the rest of the layer.
    /// </summary>
    private void RenderUi(Ui ui, GameTime gameTime) {
        this._game.SpriteBatch.End();
        ui.Draw(gameTime);
        this._game.SpriteBatch.Begin();
    }

    private void RenderTileMap(SpatialDetails spatialDetails, TileMap tileLayer) {
        var spriteBatch = this._game.SpriteBatch;
        Texture2D? blank = this._game.ArtManager.GetTexture("blank");

        // A black backdrop the size of the whole grid, Size × Width by Size × Height pixels, sits
        // behind the tiles. For example, Size 32 on a 40×20 map gives 1280×640.
        var rectangle = new Rectangle {
            X = (int) spatialDetails.X,
            Y = (int) spatialDetails.Y,
            Width = tileLayer.Size * tileLayer.Width,
            Height = tileLayer.Size * tileLayer.Height
        };

        spriteBatch.Draw(blank, rectangle, Color.Black);

        // Tiles are indexed [column, row]. Tile (i, j) is placed at i × Size and j × Size from the
        // entity's origin, so Size 32 puts tile (2, 3) at offset (64, 96).
        for (var i = 0; i < tileLayer.Width; i++) {
            for (var j = 0; j < tileLayer.Height; j++) {
                rectangle = new Rectangle {
                    X = (i * tileLayer.Size) + (int) spatialDetails.X,
                    Y = (j * tileLayer.Size) + (int) spatialDetails.Y,
                    Width = tileLayer.Size,
                    Height = tileLayer.Size
                };

                // The same rectangle is passed as both destination and source region, and the
                // tile's own Color tints the texture.
                this._game.SpriteBatch.Draw(
                    this._game.ArtManager.GetTexture(tileLayer.Tiles[i, j].Name),
                    rectangle,
                    rectangle,
                    tileLayer.Tiles[i, j].Color,
                    0,
                    Vector2.Zero,
                    SpriteEffects.None,
                    1);
            }
        }

        // Subways flagged Invisible are skipped, along with all their stations.
        foreach (var subway in tileLayer.Subways.Where(p => !p.Invisible)) {
            foreach (var station in subway.Stations) {
                // Feature icons for one station stack downward: the first drawn one sits 20 px
                // below the station marker, and each later one drops another 20 px.
                var offsetY = 20;
                // Starts empty, so features seen before any matched case are skipped by the blank
                // check below.
                var featureImage = "";

                if (station.Discovered) {
                    foreach (FeatureTypes feature in station.Features) {
                        switch (feature) {
                            case FeatureTypes.Shop:
                                featureImage = "backpack";

                                break;
                            case FeatureTypes.Sensei:
                                featureImage = "smartphone";

                                break;
                            case FeatureTypes.Midboss:
                                featureImage = "muscle-up";

                                break;
                            case FeatureTypes.Boss:
                                featureImage = "punch-blast";

                                break;
                            case FeatureTypes.Grunt:
                                featureImage = "slap";

                                break;
                            case FeatureTypes.Event:
                                featureImage = "tooth";

                                break;
                        }

                        if (string.IsNullOrWhiteSpace(featureImage)) {
                            continue;
                        }

                        // Stations are placed on the tile grid and shifted up-left by the subway's
                        // Size. For example, Position (5, 3) with tile Size 32, subway Size 4 and
                        // the map at the origin gives (156, 92). A feature panel at subway Size 4
                        // is 16×16, first at y 112 and then at y 132. The panel uses the line
                        // colour at alpha 80.
                        this._game.SpriteBatch.Draw(
                            this._game.ArtManager.GetTexture("gui/panel_small"),
                            new Rectangle(
                                ((int) station.Position.X * tileLayer.Size) - subway.Size + (int) spatialDetails.X,
                                ((int) station.Position.Y * tileLayer.Size) - subway.Size + (int) spatialDetails.Y +
                                offsetY,
                                subway.Size * 4,
                                subway.Size * 4),
                            new Color(subway.Color, 80));

                        this._game.SpriteBatch.Draw(
                            this._game.ArtManager.GetTexture("images/" + featureImage),
                            new Rectangle(
                                ((int) station.Position.X * tileLayer.Size) - subway.Size + (int) spatialDetails.X,
                                ((int) station.Position.Y * tileLayer.Size) - subway.Size + (int) spatialDetails.Y +
                                offsetY,
                                subway.Size * 4,
                                subway.Size * 4),
                            Color.White);

                        offsetY += 20;
                    }
                }

                // Stations are matched to the current run's station by RealName. When there is no
                // current station, the null-conditional result falls to false, so every station
                // gets the plain dot.
                if (Singleton<GameManager>.Get().PlayerData.CurrentRun.CurrentStation?.RealName.Equals(station.RealName) ??
                    false) {
                    // The current station gets a 10 × Size image picked by the run's PlayerType in
                    // lower case; other stations get a 2 × Size square in the line colour.
                    this._game.SpriteBatch.Draw(
                        this._game.ArtManager.GetTexture(
                            "images/" +
                            Singleton<GameManager>.Get().PlayerData.CurrentRun.PlayerType.ToString().ToLower()),
                        new Rectangle(
                            ((int) station.Position.X * tileLayer.Size) - subway.Size + (int) spatialDetails.X,
                            ((int) station.Position.Y * tileLayer.Size) - subway.Size + (int) spatialDetails.Y,
                            subway.Size * 10,
                            subway.Size * 10),
                        Color.White);
                } else {
                    this._game.SpriteBatch.Draw(
                        this._game.ArtManager.GetTexture("blank"),
                        new Rectangle(
                            ((int) station.Position.X * tileLayer.Size) - subway.Size + (int) spatialDetails.X,
                            ((int) station.Position.Y * tileLayer.Size) - subway.Size + (int) spatialDetails.Y,
                            subway.Size * 2,
                            subway.Size * 2),
                        subway.Color);
                }
            }
        }
    }

    /// <summary>
    /// The text is drawn twice, a black shadow first then white on top; RenderLabel uses the
    /// same pair of calls.
    /// </summary>
    private void RenderTooltip(SpatialDetails spatialDetails, ToolTip tooltip, GameTime gameTime) {
        // Hidden tooltips draw nothing and skip the wrapping step below as well.
        if (!tooltip.Shown) {
            return;
        }

        // The tooltip sits 30 px above its entity's position before the component's own Offset is
        // added.
        var pos = new Vector2(spatialDetails.X, spatialDetails.Y - 30);

        pos.X += tooltip.Offset.X;
        pos.Y += tooltip.Offset.Y;

        GenericStashFont font = this._game.ArtManager.GetFont("ethno", this._game.RegularFontSize);

        if (tooltip.MaxWidth != 0) {
            // The wrapped result is stored back into tooltip.Text, so the wrapping runs again on
            // the stored text every frame while the tooltip is shown.
            tooltip.Text = Utility.WrapText(tooltip.Text, font, tooltip.MaxWidth);
        }

        // Measurement and drawing both use GetText() rather than Text, so the panel is sized to
        // what is actually drawn.
        var measurements = font.MeasureString(tooltip.GetText());

        // Flips the tooltip to the left of its anchor when it would run past the right edge with
        // 50 px to spare. For example, with GameWidth 1280, X 1100 and text 200 px wide, 1350 >
        // 1280, so X becomes 900.
        if (measurements.X + pos.X + 50 > this._game.GameWidth) {
            pos.X -= measurements.X;
        }

        // The panel starts 8 px left of and 5 px above the text and is 40 px wider and 10 px
        // taller than it. RenderLabel's panel uses the same geometry.
        var newRect = new Rectangle((int) pos.X - 8, (int) pos.Y - 5, (int) measurements.X + 40,
            (int) measurements.Y + 10);

        this._game.SpriteBatch.Draw(
            this._game.ArtManager.GetTextureRegion("gui/glassPanel2"),
            newRect,
            tooltip.BackgroundColor);

        this.RenderText(tooltip.GetText(), font,
            new SpatialDetails {
                X = (int) pos.X,
                Y = (int) pos.Y
            },
            gameTime, true);

        this.RenderText(tooltip.GetText(), font,
            new SpatialDetails {
                X = (int) pos.X,
                Y = (int) pos.Y
            },
            gameTime);
    }

    private void RenderFighter(
        SpatialDetails spatialDetails,
        Fighter fighter,
        Texture2D texture,
        GenericStashFont font,
        GameTime gameTime,
        DropTarget? dropTarget = null) {
        // The sprite is drawn first so the health bar and action marker appear over it.
        this.RenderAnimatedSprite(spatialDetails, fighter.Sprite, dropTarget);

        // The health bar is 30 px tall and as wide as the fighter. It starts 10 px below the
        // fighter's Height.
        if (fighter.HealthBar != null) {
            this.RenderAnimatedBar(
                new SpatialDetails {
                    Height = 30,
                    Width = spatialDetails.Width,
                    X = spatialDetails.X,
                    Y = spatialDetails.Y + spatialDetails.Height + 10
                },
                fighter.HealthBar,
                texture,
                font);
        }

        // Only non-player fighters with a current card show their intended action. The icon is
        // 30×30, 25 px right of the fighter's top-left corner, and the label is drawn at the
        // fighter's own position.
        if (!fighter.IsPlayer && fighter.GetCurrentCard() != null) {
            this.RenderImage(
                new SpatialDetails {
                    X = spatialDetails.X + 25,
                    Y = spatialDetails.Y,
                    Width = 30,
                    Height = 30
                },
                fighter.ActionImage,
                null);

            this.RenderLabel(spatialDetails, fighter.ActionLabel, gameTime);
        }
    }

    private void RenderAnimatedSprite(
        SpatialDetails spatialDetails,
        AnimatedSprite animatedSprite,
        DropTarget? dropTarget = null) {
        // The sprite turns red while it is a highlighted drop target, for example while something
        // is held over it. Otherwise it is untinted.
        Color color = dropTarget != null && dropTarget.Highlighted ? Color.Red : Color.White;

        // The sprite is drawn at a fixed 3.5× scale from the top-left position only; the entity's
        // Width and Height are not used.
        this._game.SpriteBatch.Draw(
            animatedSprite.TextureRegion,
            spatialDetails.Position,
            color,
            0,
            Vector2.Zero,
            new Vector2(3.5f),
            animatedSprite.Effect,
            0);
    }

    private void RenderImage(SpatialDetails spatialDetails, Image image, Tweenable? tween = null) {
        // Images without a tween are fully opaque. A tween's Alpha is rounded to the nearest byte.
        var alpha = 255f;

        if (tween != null) {
            alpha = (byte) Math.Round(tween?.Alpha ?? 255);
        }

        // Classifications not listed in this switch draw nothing.
        switch (image.Classification) {
            case Classifications.None:
            case Classifications.Texture:
                this._game.SpriteBatch.Draw(
                    this._game.ArtManager.GetTexture(image.Name),
                    spatialDetails.Rectangle,
                    null,
                    new Color(image.Color, (int) alpha),
                    0,
                    Vector2.Zero,
                    image.FlippedHorizontally ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                    1);

                break;
            case Classifications.Background:
                // Pressing E switches the background to a randomly numbered texture under
                // "backgrounds/" and stores the new name on the image, so the choice sticks on
                // later frames.
                if (KeyboardExtended.GetState().WasKeyJustDown(Keys.E)) {
                    var randomBackground = Utility.GetRandom(1, 41);
                    image.Name = randomBackground.ToString();
                }

                this._game.SpriteBatch.Draw(
                    this._game.ArtManager.GetTexture("backgrounds/" + image.Name),
                    spatialDetails.Rectangle,
                    image.Color);

                break;
            case Classifications.PlayerDodge:
                // The player's dodge and block images appear only while the singleton fighter's
                // matching value is non-zero.
                if (Singleton<GameManager>.Get().Fighter.Dodge != 0) {
                    this._game.SpriteBatch.Draw(
                        this._game.ArtManager.GetTexture(image.Name),
                        spatialDetails.Rectangle,
                        image.Color);
                }

                break;
            case Classifications.PlayerBlock:
                if (Singleton<GameManager>.Get().Fighter.Block != 0) {
                    this._game.SpriteBatch.Draw(
                        this._game.ArtManager.GetTexture(image.Name),
                        spatialDetails.Rectangle,
                        image.Color);
                }

                break;
        }
    }

    /// <summary>
    /// Every nine-patch is tinted black at alpha 120, whatever its texture, so it shows as a
    /// darkened translucent panel.
    /// </summary>
    private void RenderNinePatch(SpatialDetails spatialDetails, NinePatch ninePatch) => this._game.SpriteBatch.Draw(
        this._game.ArtManager.GetTextureRegion(ninePatch.Name, ninePatch.RegionSize),
        spatialDetails.Rectangle,
        new Color(Color.Black, 120));

    private void RenderCheckBox(SpatialDetails spatialDetails, CheckBox checkbox) {
        var resource = checkbox.Checked
            ? this._game.ArtManager.GetTextureRegion("gui/checkBoxChecked")
            : this._game.ArtManager.GetTextureRegion("gui/checkBoxUnchecked");

        this._game.SpriteBatch.Draw(resource, spatialDetails.Rectangle, checkbox.Color);
    }

    private void RenderLabel(SpatialDetails spatialDetails, Label label, GameTime gameTime, Tweenable? tween = null) {
        GenericStashFont font = this._game.ArtManager.GetFont(label.FontName, label.FontSize);

        // Several classifications overwrite label.Text from game state every frame, so text set
        // elsewhere on such a label is replaced on the next draw.
        switch (label.Classification) {
            case Classifications.CreditAmount:
                label.Text = $"Credits $: {Singleton<GameManager>.Get().PlayerData.CurrentRun?.Credits}";

                break;
            case Classifications.SoundVolume:
                label.Text = $"Sound: {Singleton<GameManager>.Get().PlayerData.PreferenceData.SoundVolume}";

                break;
            case Classifications.MusicVolume:
                label.Text = $"BGM: {Singleton<GameManager>.Get().PlayerData.PreferenceData.BackgroundMusicVolume}";

                break;
            case Classifications.Version:
                label.Text = "Version 1.0.5";

                break;
            // Credits text is clipped to the label's rectangle by ending the batch, swapping the
            // device viewport, and drawing in a fresh batch at label.TextPosition. The original
            // viewport and an open batch are restored before the early return. The return also
            // skips the panel and drop shadow below.
            case Classifications.Credits:
                this._game.SpriteBatch.End();
                Viewport originalViewport = this._game.GraphicsDevice.Viewport;
                this._game.GraphicsDevice.Viewport = new Viewport(spatialDetails.Rectangle);

                this._game.SpriteBatch.Begin();

                font.DrawString(this._game.SpriteBatch, label.Text, label.TextPosition, label.Color);

                this._game.SpriteBatch.End();
                this._game.GraphicsDevice.Viewport = originalViewport;
                this._game.SpriteBatch.Begin();

                return;
            // With zero block or dodge the method returns before any drawing, so the label
            // disappears instead of showing 0.
            case Classifications.PlayerBlock:
                if (Singleton<GameManager>.Get().Fighter.Block != 0) {
                    label.Text = Singleton<GameManager>.Get().Fighter.Block.ToString();
                } else {
                    return;
                }

                break;
            case Classifications.PlayerDodge:
                if (Singleton<GameManager>.Get().Fighter.Dodge != 0) {
                    label.Text = Singleton<GameManager>.Get().Fighter.Dodge.ToString();
                } else {
                    return;
                }

                break;
            case Classifications.CurrentStation:
                Station? currentStation = Singleton<GameManager>.Get().PlayerData.CurrentRun.CurrentStation;

                if (currentStation != null) {
                    label.Text = $"Current Station: {currentStation.GetName()}";
                    // The panel takes the colour of the current station's subway line. When there
                    // is no current station, the previous PanelColor is kept.
                    label.PanelColor = ColorHelper.GetColorBySubwayLineColor(currentStation.SubwayLineColor);
                } else {
                    label.Text = "Current Station: Nowhere";
                }

                break;
        }

        // The panel is measured from label.Text after the switch above, so it fits the freshly set
        // text.
        if (label.DrawPanel) {
            var pos = new Vector2(spatialDetails.X, spatialDetails.Y);
            var measurements = font.MeasureString(label.Text);

            var newRect = new Rectangle((int) pos.X - 8, (int) pos.Y - 5, (int) measurements.X + 40,
                (int) measurements.Y + 10);

            this._game.SpriteBatch.Draw(
                this._game.ArtManager.GetTextureRegion("gui/glassPanel2"),
                newRect,
                label.PanelColor);
        }

        // The shadow is drawn first so the main text lands on top of it.
        if (label.ShowDropShadow) {
            this.RenderText(label.Text, font, spatialDetails, gameTime, true, tween);
        }

        this.RenderText(label.Text, font, spatialDetails, gameTime, false, tween);
    }

    private void RenderAnimatedBar(
        SpatialDetails spatialDetails,
        AnimatedBar animatedBar,
        Texture2D texture,
        GenericStashFont font) {
        // The full rectangle is drawn as the bar's frame. The fill below is inset within it.
        this._game.SpriteBatch.Draw(
            this._game.ArtManager.GetTextureRegion("gui/bar"),
            spatialDetails.Rectangle,
            Color.MediumPurple);

        // The fill track is 45 px narrower than the frame, leaving room on the right for the value
        // text.
        var width = spatialDetails.Width - 45;

        var bar = spatialDetails.Rectangle;
        bar.Width -= 45;
        bar.Height -= 8;
        bar.X += 5;
        bar.Y += 5;
        // The fill is scaled by Percent after the insets. For example, a 200 px frame at Percent
        // 0.5 gives a track of 155 and a fill of 77 px, since the cast truncates.
        bar.Width = (int) (bar.Width * animatedBar.Percent);

        // A black fill at alpha 175 acts as a shadow. The coloured fill is then drawn 2 px up and
        // left of it.
        this._game.SpriteBatch.Draw(texture, bar, new Color(Color.Black, 175));
        bar.X -= 2;
        bar.Y -= 2;
        this._game.SpriteBatch.Draw(texture, bar, animatedBar.CurrentBarColor);

        const float scale = 0.6f;

        // The name is drawn at 0.6 scale, with a light-grey copy 2 px down and right under a
        // dark-grey copy. The shadow here is lighter than the text.
        font.DrawString(this._game.SpriteBatch, animatedBar.Name, new Vector2(bar.X + 7, bar.Y + 2), Color.LightGray, 0,
            Vector2.Zero, scale, SpriteEffects.None, 1);

        font.DrawString(this._game.SpriteBatch, animatedBar.Name, new Vector2(bar.X + 5, bar.Y),
            new Color(50, 50, 50), 0, Vector2.Zero, scale, SpriteEffects.None, 1);

        // The value is placed from the full track width, not the filled width, so it stays at a
        // fixed spot as the bar drains. For a 200 px frame at X it lands at X + 3 + 155 + 9 = X +
        // 167.
        font.DrawString(this._game.SpriteBatch, animatedBar.CurrentValue.ToString(),
            new Vector2(bar.X + width + 11, bar.Y + 2), Color.Black, 0, Vector2.Zero, scale, SpriteEffects.None, 1);

        font.DrawString(this._game.SpriteBatch, animatedBar.CurrentValue.ToString(), new Vector2(bar.X + width + 9, bar.Y),
            Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 1);
    }

    private void RenderButton(SpatialDetails spatialDetails, Button button, GenericStashFont font) {
        var val = 2;

        // JustReleased reuses the hover texture, and any state not listed falls back to the
        // disabled texture.
        TextureRegion2D? buttonResource = button.ButtonState switch {
            ButtonStates.NotHovered => this._game.ArtManager.GetTextureRegion("gui/buttonUp"),
            ButtonStates.Hovered => this._game.ArtManager.GetTextureRegion("gui/buttonOver"),
            ButtonStates.Pressed => this._game.ArtManager.GetTextureRegion("gui/buttonDown"),
            ButtonStates.JustReleased => this._game.ArtManager.GetTextureRegion("gui/buttonOver"),
            ButtonStates.Disabled => this._game.ArtManager.GetTextureRegion("gui/buttonDisabled"),
            _ => this._game.ArtManager.GetTextureRegion("gui/buttonDisabled")
        };

        // Pressed and disabled buttons push their content 5 px further down (7 instead of 2) so it
        // looks pressed in.
        if (button.ButtonState == ButtonStates.Pressed || button.ButtonState == ButtonStates.Disabled) {
            val = 7;
        }

        // Text buttons size themselves to their text plus 16 px each way, so the Width and Height
        // values set elsewhere are replaced here before drawing.
        if (button.ButtonType == ButtonTypes.Text) {
            var textMeasurements = font.MeasureString(button.ButtonText);

            spatialDetails.Width = (int) textMeasurements.X + 16;
            spatialDetails.Height = (int) textMeasurements.Y + 16;
        }

        this._game.SpriteBatch.Draw(buttonResource, spatialDetails.Rectangle, button.Color);

        switch (button.ButtonType) {
            case ButtonTypes.Text: {
                // The text is wrapped to the button's width, which was just derived from that same
                // text.
                var wrappedText = Utility.WrapText(button.ButtonText, font, spatialDetails.Width);

                // The light-grey copy, offset 2 px down and right, acts as the shadow under the
                // dark-grey text.
                font.DrawString(this._game.SpriteBatch, wrappedText,
                    new Vector2(spatialDetails.X + 9, spatialDetails.Y + 2 + val),
                    Color.LightGray, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                font.DrawString(this._game.SpriteBatch, wrappedText,
                    new Vector2(spatialDetails.X + 7, spatialDetails.Y + val),
                    new Color(50, 50, 50), 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                break;
            }
            case ButtonTypes.Image:
                // The image is drawn 5 px smaller than the button on each axis and shifted down by
                // the same press offset as text.
                this._game.SpriteBatch.Draw(
                    this._game.ArtManager.GetTexture(button.ButtonImage),
                    new Rectangle(
                        (int) spatialDetails.X,
                        (int) spatialDetails.Y + val,
                        (int) spatialDetails.Width - 5,
                        (int) spatialDetails.Height - 5),
                    Color.White);

                break;
        }
    }

    private void RenderCardList(SpatialDetails spatialDetails, CardList cardList, float scale) {
        var x = spatialDetails.X;
        var y = spatialDetails.Y;

        var col = 0;
        var row = 0;

        // The batch is ended and the viewport set to the list's rectangle so cards scrolled out of
        // the area are clipped. The viewport and an open batch are restored after the loop.
        this._game.SpriteBatch.End();
        Viewport originalViewport = this._game.GraphicsDevice.Viewport;
        this._game.GraphicsDevice.Viewport = new Viewport(spatialDetails.Rectangle);
        this._game.SpriteBatch.Begin();

        foreach (CardDetail? card in cardList.CardsToDraw) {
            // Cards fill rows of five. Each cell is 120 px wide plus Padding, and each new row
            // moves down by 177 + 2 × Padding. For example, with Padding 10 the sixth card starts
            // the second row 197 px lower at the first column.
            if (col == 5) {
                col = 0;
                row++;
                y += cardList.Padding + 177 + cardList.Padding;
                x = spatialDetails.X;
            }

            this.RenderCard(
                new SpatialDetails {
                    X = x,
                    Y = y - cardList.ScrollAmount,
                    Height = 177,
                    Width = 120
                },
                card,
                0.8f);

            x = cardList.Padding + x + 120;
            col++;
        }

        this._game.SpriteBatch.End();
        this._game.GraphicsDevice.Viewport = originalViewport;
        this._game.SpriteBatch.Begin();

        // With five or more cards the bar's height is split by the count of full rows, which is
        // always at least one here. For example, 12 cards give 2 rows, a bar of 309 and a travel
        // of 309. Any count from 5 to 9 gives a 618 bar with no travel. With four or fewer cards
        // the stored rectangle is left unchanged and still drawn.
        if (cardList.CardsToDraw.Count > 4) {
            var rows = cardList.CardsToDraw.Count / 5;
            var barHeight = 618 / rows;
            var maxHeight = 618 - barHeight;
            // The scrolled fraction comes from ScrollAmount divided by CardContentMaxHeight. It is
            // taken as 0 unless ScrollAmount is positive.
            var percent = cardList.ScrollAmount > 0 ? cardList.ScrollAmount / cardList.CardContentMaxHeight : 0;

            var offsetY = 100 + (int) (maxHeight * percent);
            cardList.ScrollBarRectangle = new Rectangle(1266, offsetY, 50, barHeight);
        }

        // The scrollbar is drawn after the viewport is restored, so it is not clipped to the list
        // area.
        this._game.SpriteBatch.Draw(
            this._game.ArtManager.GetTextureRegion("gui/panel"),
            cardList.ScrollBarRectangle,
            Color.Aquamarine);

        // In debug mode the list's Delta is printed near the top of the screen, with the text
        // scaled by the list's scale.
        if (this._game.Debug) {
            this._game.ArtManager.GetFont("ethno", this._game.RegularFontSize).DrawString(
                this._game.SpriteBatch,
                $"ScrollAmount = {cardList.Delta}",
                new Vector2(500, 20),
                Color.White,
                0,
                new Vector2(0, 0),
                1.2f * scale,
                SpriteEffects.None,
                1);
        }
    }

    /// <summary>
    /// The whole card comes from one texture chosen by title and by whether the cost icon is spring
    /// green. A 240×354 region is drawn at the given scale. RotationX is treated as degrees and
    /// converted to radians.
    /// </summary>
    private void RenderCard(SpatialDetails spatialDetails, CardDetail cardDetails, float scale, Rectangle? clippingRectangle = null) {
        Texture2D? frame = this._game.ArtManager.GetCard(
            cardDetails.Title,
            cardDetails.CostIconColor == Color.SpringGreen);

        this._game.SpriteBatch.Draw(
            frame,
            new Vector2(spatialDetails.X, spatialDetails.Y),
            new Rectangle(0, 0, 240, 354),
            Color.White,
            MathHelper.ToRadians(spatialDetails.RotationX),
            Vector2.Zero,
            new Vector2(scale),
            SpriteEffects.None,
            1f);
    }

    /// <summary>
    /// Builds a card from separate parts: a tinted frame, then the cost icon, two dark art boxes,
    /// the strength icon, a title strip and the card's icon. The text goes on last. Each offset is
    /// in unscaled card pixels multiplied by scale; for example, at scale 0.8 the art box sits at
    /// (32, 56) from the card's corner. RotationX is passed straight through as the rotation angle.
    /// </summary>
    private void RenderCard2(
        SpatialDetails spatialDetails,
        CardDetail cardDetails,
        float scale,
        Rectangle? clippingRectangle = null) {
        Texture2D? frame = this._game.ArtManager.GetTexture("card/cardFront");
        Texture2D? costIcon = this._game.ArtManager.GetTexture("card/costIcon");
        Texture2D? strengthIcon = this._game.ArtManager.GetTexture("card/strengthIcon");
        Texture2D? blank = this._game.ArtManager.GetTexture("card/blank");
        Texture2D? icon = this._game.ArtManager.GetTexture("images/" + cardDetails.Icon);
        GenericStashFont? font = this._game.ArtManager.GetFont("ethno", this._game.RegularFontSize);

        this._game.SpriteBatch.Draw(
            frame,
            new Vector2(spatialDetails.X, spatialDetails.Y),
            new Rectangle(0, 0, frame.Width, frame.Height),
            cardDetails.CardColor,
            spatialDetails.RotationX,
            Vector2.Zero,
            new Vector2(scale),
            SpriteEffects.None,
            1f);

        this._game.SpriteBatch.Draw(
            costIcon,
            new Vector2(spatialDetails.X - (5 * scale), spatialDetails.Y - (5 * scale)),
            null,
            cardDetails.CostIconColor,
            spatialDetails.RotationX,
            Vector2.Zero,
            new Vector2(0.85f * scale),
            SpriteEffects.None,
            1);

        this._game.SpriteBatch.Draw(
            blank,
            new Vector2((40 * scale) + spatialDetails.X, (70 * scale) + spatialDetails.Y),
            new Rectangle(0, 0, 175, 175),
            new Color(20, 20, 20, 90),
            spatialDetails.RotationX,
            new Vector2(0, 0),
            new Vector2(scale),
            SpriteEffects.None,
            1);

        // The inner box has alpha 1, so it adds almost no visible shade over the outer one.
        this._game.SpriteBatch.Draw(
            blank,
            new Vector2((55 * scale) + spatialDetails.X, (85 * scale) + spatialDetails.Y),
            new Rectangle(0, 0, 145, 145),
            new Color(20, 20, 20, 1),
            spatialDetails.RotationX,
            new Vector2(0, 0),
            new Vector2(scale),
            SpriteEffects.None,
            1);

        this._game.SpriteBatch.Draw(
            strengthIcon,
            new Vector2((5 * scale) + spatialDetails.X, (75 * scale) + spatialDetails.Y),
            null,
            cardDetails.ActionColor,
            spatialDetails.RotationX,
            new Vector2(0, 0),
            new Vector2(scale),
            SpriteEffects.None,
            1);

        this._game.SpriteBatch.Draw(
            blank,
            new Vector2((65 * scale) + spatialDetails.X, (10 * scale) + spatialDetails.Y),
            new Rectangle(0, 0, 150, 40),
            new Color(20, 20, 20, 125),
            spatialDetails.RotationX,
            new Vector2(0, 0),
            new Vector2(scale),
            SpriteEffects.None,
            1);

        this._game.SpriteBatch.Draw(
            icon,
            new Vector2((58 * scale) + spatialDetails.X, (85 * scale) + spatialDetails.Y),
            null,
            Color.White,
            spatialDetails.RotationX,
            new Vector2(0, 0),
            new Vector2(0.9f * scale),
            SpriteEffects.None,
            1);

        // The title is wrapped to 170 px and the action text to 300 px before scaling, so wrapping
        // is the same at every card size.
        var cardTitle = Utility.WrapText(cardDetails.Title.Trim(), font, 170);
        var cardText = Utility.WrapText(cardDetails.ActionDetails, font, 300);
        // Negative action values are shown without their sign.
        var statValue = Math.Abs(cardDetails.CardActionsValue).ToString();

        font.DrawString(
            this._game.SpriteBatch,
            cardTitle,
            new Vector2(spatialDetails.X + (70 * scale), spatialDetails.Y + (10 * scale)),
            Color.White,
            spatialDetails.RotationX,
            new Vector2(0, 0),
            1.5f * scale,
            SpriteEffects.None,
            1);

        // The stamina cost is drawn twice: black 2 px down and right as a shadow, then in the cost
        // icon colour on top.
        font.DrawString(
            this._game.SpriteBatch,
            cardDetails.StaminaCost.ToString(),
            new Vector2(spatialDetails.X + (22 * scale), spatialDetails.Y + (17 * scale)),
            Color.Black,
            spatialDetails.RotationX,
            new Vector2(0, 0),
            1.5f * scale,
            SpriteEffects.None,
            1);

        font.DrawString(
            this._game.SpriteBatch,
            cardDetails.StaminaCost.ToString(),
            new Vector2(spatialDetails.X + (20 * scale), spatialDetails.Y + (15 * scale)),
            cardDetails.CostIconColor,
            spatialDetails.RotationX,
            new Vector2(0, 0),
            1.5f * scale,
            SpriteEffects.None,
            1);

        font.DrawString(
            this._game.SpriteBatch,
            statValue,
            new Vector2(spatialDetails.X + (25 * scale), spatialDetails.Y + (90 * scale)),
            Color.White,
            spatialDetails.RotationX,
            new Vector2(0, 0),
            1.2f * scale,
            SpriteEffects.None,
            1);

        font.DrawString(
            this._game.SpriteBatch,
            cardText,
            new Vector2(spatialDetails.X + (35 * scale), spatialDetails.Y + (250 * scale)),
            Color.White,
            spatialDetails.RotationX,
            new Vector2(0, 0),
            0.6f * scale,
            SpriteEffects.None,
            1);

        font.DrawString(
            this._game.SpriteBatch,
            cardDetails.CardTypeDisplay,
            new Vector2(spatialDetails.X + (120 * scale), spatialDetails.Y + (52 * scale)),
            Color.Black,
            spatialDetails.RotationX,
            new Vector2(0, 0),
            .6f * scale,
            SpriteEffects.None,
            1);
    }

    private void RenderText(
        string text,
        GenericStashFont font,
        SpatialDetails spatialDetails,
        GameTime gameTime,
        bool renderAsDropShadow = false,
        Tweenable? tween = null) {
        // Without a tween the text is fully opaque; the drop shadow uses the same alpha as the
        // text and sits 2 px down and right of it.
        var alpha = (byte) Math.Round(tween?.Alpha ?? 255);
        // The shadow sits 2 px right and 2 px down from the main text.
        var position = renderAsDropShadow ? spatialDetails.Position + new Vector2(2, 2) : spatialDetails.Position;

        // Text containing both '<' and '>' is treated as MLEM formatting markup, tokenized fresh
        // on each call and drawn with the token renderer. All other text is drawn plainly. Black
        // is used for the shadow and white for the text in both paths.
        if (text.Contains('<') && text.Contains('>')) {
            var textFormatter = new TextFormatter();
            TokenizedString tokens = textFormatter.Tokenize(font, text);
            tokens.Draw(gameTime, this._game.SpriteBatch, position, font, new Color(renderAsDropShadow ? Color.Black : Color.White, alpha), 1f, 1f);
        } else {
            font.DrawString(this._game.SpriteBatch, text, position, new Color(renderAsDropShadow ? Color.Black : Color.White, alpha));
        }
    }
}
