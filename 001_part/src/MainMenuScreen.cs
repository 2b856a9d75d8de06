/*
 * A popup menu with two entries: choosing the first just closes it, while any other entry also
 * closes the running round and its active child. It also closes itself on Start, when covered, or
 * when another screen takes focus.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

sealed class MainMenuScreen : MenuScreen
{
    private static SpriteFont sFont;

    public MainMenuScreen()
        : base(StringLookup.Get(-245426004))
    {
        SetIsPopup(true);
    }

    public override void LoadContent()
    {
        if (sFont == null)
            sFont = MainGame.Instance.Content.Load<SpriteFont>(StringLookup.Get(-245419530));

        // This entry is added first and so gets index 0, which OnSelectEntry treats as the one
        // that leaves the round running.
        MenuItem resumeItem = new MenuItem(StringLookup.Get(-245426096), StringLookup.Get(-245426099), sFont, 0.85f);
        MenuItem quitItem = new MenuItem(StringLookup.Get(-245426153), StringLookup.Get(-245426174), sFont, 0.85f);
        GetEntries().Add(resumeItem);
        GetEntries().Add(quitItem);

        base.LoadContent();
    }

    public override void HandleInput(InputState input)
    {
        if (input.IsButtonPressed(Buttons.Start))
        {
            OnCancel();
            return;
        }

        base.HandleInput(input);
    }

    protected override void OnSelectEntry(int index)
    {
        // Scans every component; if several match, the last one found is the one closed.
        if (index != 0)
        {
            RoundScreen round = null;
            foreach (GameScreen screen in GetDrawableMenu().GetComponents())
            {
                if (screen.GetType() == typeof(RoundScreen) || screen.GetType() == typeof(FlowController))
                    round = (RoundScreen)screen;
            }

            if (round != null)
            {
                round.ExitScreen();
                if (round.GetActiveChild() != null)
                    round.GetActiveChild().ExitScreen();
            }
        }

        base.OnSelectEntry(index);
        ExitScreen();
    }

    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        // Reads as covered, or (focus elsewhere and the system Guide hidden), so opening the Guide
        // over this menu does not close it.
        if (coveredByOtherScreen || otherScreenHasFocus && !Guide.IsVisible)
            ExitScreen();

        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
    }
}
