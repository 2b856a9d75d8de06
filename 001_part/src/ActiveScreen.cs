/*
 * Screen built around a UnAdComp component passed in once, with a render target field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

sealed class ActiveScreen : GameScreen {
    readonly UnalliedAdComponent.UnAdComp adComponent;
    RenderTarget2D renderTarget;
    public ActiveScreen(UnalliedAdComponent.UnAdComp component) {
        adComponent = component;
    }

    public override void LoadContent() {
        renderTarget = new RenderTarget2D(GetDrawableMenu().GraphicsDevice, adComponent.ScreenSize.X, adComponent.ScreenSize.Y);
    }

    public override void UnloadContent() {
        renderTarget.Dispose();
    }

    /// <summary>
    /// The component reads its own input. Once it is closed the screen exits, before the
    /// component's next update sets it back to its main view.
    /// </summary>
    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        if (IsActive()) {
            adComponent.Update(gameTime);

            if (adComponent.DisplayState == UnalliedAdComponent.DisplayState.Closed) {
                ExitScreen();
            }
        }
    }

    /// <summary>
    /// The component draws with its own sprite batch into the render target, which is then drawn
    /// over the screen.
    /// </summary>
    public override void Draw(GameTime gameTime) {
        GraphicsDevice device = GetDrawableMenu().GraphicsDevice;

        device.SetRenderTarget(renderTarget);
        adComponent.Draw(gameTime);
        device.SetRenderTarget(null);

        MainGame.Instance.GetSpriteBatch().Draw(renderTarget, new Rectangle(0, 0, MainGame.Instance.GetWidth(), MainGame.Instance.GetHeight()), Color.White * (1 - GetTransitionPosition()));
    }
}
