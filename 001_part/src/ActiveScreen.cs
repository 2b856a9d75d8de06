/*
 * Screen built around a UnAdComp component passed in once, with a render target field.
 */
using Microsoft.Xna.Framework.Graphics;

sealed class ActiveScreen : GameScreen {
    readonly UnalliedAdComponent.UnAdComp adComponent;
    RenderTarget2D renderTarget;
    public ActiveScreen(UnalliedAdComponent.UnAdComp component) {
        adComponent = component;
    }
}
