/*
 * Runs once per pass over every entity that carries at least one UI or display component, and
 * calls a matching helper for each component present. All helpers share one game time and one
 * mouse snapshot, so clicks and hovers see the same input state. Buttons, check boxes and tooltips
 * act only while their UiType control is live in the game's entity manager. Animated bars pull
 * player values from the GameManager singleton's fighter, clamp them, and derive a fill fraction
 * and colour. Parallax updates share two fields across all parallax entities in the pass.
 */
using Artemis;
using Artemis.System;
using Decked.Lib.Components;
using Decked.Lib.Core;
using Decked.Lib.Core.UserInterface;
using Decked.Lib.Enums;
using Decked.Lib.GameObjects;
using Decked.Lib.Misc;
using Microsoft.Xna.Framework;
using MonoGame.Extended;
using MonoGame.Extended.Input;
using System;

namespace Decked.Lib.Systems
{
    public class UpdateSystem : ProcessingSystem
    {
        private readonly IDecked _game;
        private Artemis.Utils.Bag<Entity> _entities;
        private float _currentParallaxValue;
        /// <summary>
        /// Holds the pre-move X of the last parallax entity processed. It carries over between
        /// entities and between frames.
        /// </summary>
        private float _currentX;

        public UpdateSystem(IDecked game)
        {
            _game = game;
        }

        public override void ProcessSystem()
        {
            GameTime gameTime = _game.GetGameTime();
            // GetOne matches entities that have any one of these types, so any component fetched
            // below may be null.
            _entities = _game.World.EntityManager.GetEntities(Aspect.Empty().GetOne(typeof(AnimatedBar), typeof(Button), typeof(SpatialDetails),
                                                                                    typeof(CheckBox), typeof(Label), typeof(ToolTip), typeof(Parallax), typeof(Ui),
                                                                                    typeof(CardDetail)));
            // A single mouse state is taken for the whole pass, so every button, check box and
            // tooltip sees the same click.
            var mouseState = MouseExtended.GetState();

            foreach (var entity in _entities)
            {
                AnimatedBar animatedBar = entity.GetComponent<AnimatedBar>();
                Button button = entity.GetComponent<Button>();
                SpatialDetails spatialDetails = entity.GetComponent<SpatialDetails>();
                CheckBox checkBox = entity.GetComponent<CheckBox>();
                // Fighter is not in the aspect above, so a fighter is updated only when its entity
                // also has one of the listed components.
                Fighter fighter = entity.GetComponent<Fighter>();
                Label label = entity.GetComponent<Label>();
                CardDetail cardDetail = entity.GetComponent<CardDetail>();
                ToolTip toolTip = entity.GetComponent<ToolTip>();
                Parallax parallax = entity.GetComponent<Parallax>();
                Ui ui = entity.GetComponent<Ui>();

                /*************/
                /**PARALLAX**/
                /***********/
                if (parallax != null && spatialDetails != null)
                    UpdateParallax(parallax, spatialDetails, gameTime);

                /*******************/
                /**Animated Bars**/
                /*****************/
                if (animatedBar != null)
                    UpdateAnimatedBar(animatedBar, gameTime);

                /*************/
                /**BUTTONS**/
                /***********/
                if (button != null)
                    UpdateButton(button, spatialDetails, mouseState);

                /**************/
                /**CheckBox**/
                /************/
                if (checkBox != null)
                    UpdateCheckbox(checkBox, spatialDetails, mouseState);

                /************/
                /**Fighter**/
                /**********/
                if (fighter != null)
                    UpdateFighter(fighter, gameTime);

                /***********/
                /**Labels**/
                /*********/
                if (label != null)
                    UpdateLabel(label, spatialDetails, gameTime);

                /**********/
                /**Card**/
                /********/
                if (cardDetail != null)
                    UpdateCard(cardDetail, gameTime);

                /************/
                /**ToolTIp**/
                /**********/
                if (toolTip != null)
                    UpdateToolTip(toolTip, spatialDetails, mouseState, gameTime);

                /*********/
                /**UI**/
                /*******/
                if (ui != null)
                    UpdateUi(ui, gameTime);
            }
        }

        private void UpdateUi(Ui ui, GameTime gameTime)
        {
            ui.Update(gameTime);
        }

        private void UpdateParallax(Parallax parallax, SpatialDetails spatialDetails, GameTime gameTime)
        {
            // The entity is resized to its texture every frame.
            Microsoft.Xna.Framework.Graphics.Texture2D tex = _game.ArtManager.GetTexture(parallax.Name);
            spatialDetails.Width = tex.Width;
            spatialDetails.Height = tex.Height;

            // An X of exactly 0 counts as unplaced and takes the saved X. For example, if layer A
            // was at 100 before moving, a following layer at 0 starts at 100.
            if (spatialDetails.X == 0)
            {
                spatialDetails.X = _currentX;
            }

            _currentParallaxValue = gameTime.GetElapsedSeconds() * parallax.Speed;
            _currentX = spatialDetails.X;
            spatialDetails.X += _currentParallaxValue;//Parallax is currently Left Aligned;

            // Wraps back by one game width, so with width 800 an X of 810 becomes 10. Only
            // overflow past the right edge is checked.
            if (spatialDetails.X > _game.GameWidth)
            {
                spatialDetails.X -= _game.GameWidth;
            }
        }

        private void UpdateToolTip(ToolTip tooltip, SpatialDetails spatialDetails, MouseStateExtended mouseState, GameTime gameTime)
        {
            // While the control isn't live, Delay and Shown keep their last values with no reset.
            if (!_game.EntityManager.IsControlLive(tooltip.UiType))
                return;

            // Delay counts down while the mouse hovers, and the tip shows once Delay drops below
            // zero. A Delay of 0.5 at 60 fps shows after just over 30 frames. Leaving the area
            // restores OrigianlDelay.
            if (spatialDetails.Rectangle.Contains(mouseState.Position))
            {
                tooltip.Delay -= gameTime.GetElapsedSeconds();
                tooltip.Shown = tooltip.Delay < 0;
            }
            else
            {
                tooltip.Shown = false;
                tooltip.Delay = tooltip.OrigianlDelay;
            }
        }

        private void UpdateCard(CardDetail cardDetail, GameTime gameTime)
        {
            cardDetail.UpdateCostIconColor();
        }

        private void UpdateLabel(Label label, SpatialDetails spatialDetails, GameTime gameTime)
        {
            // Credits labels are centred horizontally and moved up one unit on every pass.
            if (label.Classification == Classifications.Credits)
            {
                label.TextPosition = new Vector2(spatialDetails.Width * .5f, label.TextPosition.Y - 1);
            }
        }

        private void UpdateFighter(Fighter fighter, GameTime gameTime)
        {
            UpdateAnimatedSprite(fighter.Sprite, gameTime);

            if(fighter.HealthBar != null)
            {
                UpdateAnimatedBar(fighter.HealthBar, gameTime);
            }
        }

        private void UpdateAnimatedSprite(MonoGame.Extended.Sprites.AnimatedSprite sprite, GameTime gameTime)
        {
            sprite.Update(gameTime);
        }

        private void UpdateCheckbox(CheckBox checkBox, SpatialDetails spatialDetails, MonoGame.Extended.Input.MouseStateExtended mouseState)
        {
            if (!_game.EntityManager.IsControlLive(checkBox.UiType))
                return;

            // WasButtonJustUp marks the release, so the toggle and Action fire once per click,
            // when the button is released inside the box.
            if (spatialDetails.Rectangle.Contains(mouseState.Position) && mouseState.WasButtonJustUp(MouseButton.Left))
            {
                checkBox.Checked = !checkBox.Checked;
                checkBox.Action();
            }
        }

        private void UpdateAnimatedBar(AnimatedBar animatedBar, GameTime gameTime)
        {
            //primary bar stuff
            switch (animatedBar.Classification)
            {
                // Only player bars are refreshed from the GameManager fighter. PlayerSuper leaves
                // MaximumValue unchanged, and other classifications keep whatever values they were
                // given.
                case Classifications.PlayerHealth:
                    animatedBar.CurrentValue = Singleton<GameManager>.Get().Fighter.CurrentHealth;
                    animatedBar.MaximumValue = Singleton<GameManager>.Get().Fighter.MaxHealth;
                    break;
                case Classifications.PlayerStamina:
                    animatedBar.CurrentValue = Singleton<GameManager>.Get().Fighter.CurrentStamina;
                    animatedBar.MaximumValue = Singleton<GameManager>.Get().Fighter.MaxStamina;
                    break;
                case Classifications.PlayerSuper:
                    animatedBar.CurrentValue = Singleton<GameManager>.Get().Fighter.SuperBar;
                    break;
                default:
                    break;
            }

            //check for lower and upper cap
            if (animatedBar.CurrentValue < 0)
            {
                animatedBar.CurrentValue = 0;
            }

            if (animatedBar.CurrentValue > animatedBar.MaximumValue)
            {
                animatedBar.CurrentValue = animatedBar.MaximumValue;
            }

            //fraction of the bar that is filled
            double percent = animatedBar.CurrentValue / (double)animatedBar.MaximumValue;

            if (percent < 0)
            {
                percent = 0;
            }

            if (percent > 1)
            {
                percent = 100;
            }

            //upper part of bar you are green
            //bar color
            if (percent > 0.74)
            {
                animatedBar.CurrentBarColor = Color.Lime;
            }
            //center bar colour //change over /transition zone
            else if (percent >= 0.26 && percent <= 0.74)
            {
                // The lerp amount is the raw fraction, so the colour only runs from about 26% to
                // 74% of the way toward lime.
                animatedBar.CurrentBarColor = Color.Lerp(Color.Red, Color.Lime, (float)percent);
            }
            //lower part of bar you are red
            else
            {
                // FadeValue climbs with elapsed seconds and restarts at 0.5 once it passes 1,
                // cycling about every half second. It drives the red channel through Utility.Lerp,
                // with alpha kept full.
                animatedBar.FadeValue += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (animatedBar.FadeValue > 1)
                {
                    animatedBar.FadeValue = 0.5f;
                }

                animatedBar.CurrentBarColor = new Color(Utility.Lerp(0.5f, 1f, animatedBar.FadeValue), 0, 0, 1);
            }

            animatedBar.Percent = percent;
        }

        private void UpdateButton(Button button, SpatialDetails spatialDetails, MouseStateExtended mouseState)
        {
            // Buttons whose control isn't live keep their last state, and disabled buttons stay
            // Disabled.
            if (!_game.EntityManager.IsControlLive(button.UiType))
                return;

            //disabled buttons can't be acted on
            if (button.ButtonState == ButtonStates.Disabled) return;

            //take relevant values out of the entity
            Rectangle buttonRectangle = spatialDetails.Rectangle;

            // Inside the rectangle, a release fires the action, sets Hovered and plays the button
            // sound, while a held left button shows Pressed. Outside the rectangle the state
            // resets to NotHovered, even while the button is held.
            if (buttonRectangle.Contains(mouseState.Position.ToVector2()))
            {
                if (mouseState.WasButtonJustUp(MouseButton.Left))
                {
                    button.ButtonAction();
                    button.ButtonState = ButtonStates.Hovered;
                    _game.SoundManager.GetSound("sounds/button").Play();
                }
                else if (mouseState.LeftButton == Microsoft.Xna.Framework.Input.ButtonState.Pressed)
                {
                    button.ButtonState = ButtonStates.Pressed;
                }
                else
                {
                    button.ButtonState = ButtonStates.Hovered;
                }
            }
            else
            {
                button.ButtonState = ButtonStates.NotHovered;
            }
        }
    }
}
