/*
 * Lists the gameplay values for a chosen level and starts a round with the one picked. The
 * constructor picks one of three CountdownScreen limit arrays by level, and LoadContent makes one
 * entry per value. OnSelectEntry closes this screen and opens a RoundScreen with the chosen value.
 * X cycles a shared mode among three states that Draw describes and that become the RoundScreen's
 * last two flags.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

sealed class LevelSelectScreen : MenuScreen
{
    public readonly int level;
    public readonly int[] levelValues;

    /// <summary>
    /// Mode shared by all instances and kept between visits: 0 is ON, 1 is SILENT, 2 is FORCE.
    /// </summary>
    private static int selected = 0;
    private static SpriteFont sFont = null;
    /// <summary>
    /// One row per entry: a caption and a format string that receives the value. The first row has
    /// no placeholder, so its value is not shown. The table has four rows, so a limit array longer
    /// than four fails in LoadContent.
    /// </summary>
    private static string[,] nameTypeOfModifier = new string[,] { { "drinking matters", "sounds" }, { "drinks count", "# of drinks: {0}" }, { "burn off rate", "rate: {0}" }, { "liquide absorption", "speed: {0}" } };

    public LevelSelectScreen(int type)
        : base("GAMEPLAY SETTINGS")
    {
        this.level = type;
        // Levels up to 6 use the small limits, 7 to 15 the medium ones, and anything higher the
        // large ones.
        if (this.level <= 6)
            this.levelValues = CountdownScreen.SmallTierLimits;
        else if (this.level <= 15)
            this.levelValues = CountdownScreen.MediumTierLimits;
        else
            this.levelValues = CountdownScreen.LargeTierLimits;
    }

    public override void LoadContent()
    {
        if (sFont == null)
            sFont = GetDrawableMenu().Game.Content.Load<SpriteFont>(StringLookup.Get(-245419530));

        for (int i = 0; i < this.levelValues.Length; ++i)
            this.GetEntries().Add(new MenuItem(nameTypeOfModifier[i, 0], string.Format(nameTypeOfModifier[i, 1], this.levelValues[i]), sFont, 0.8f));

        base.LoadContent();
    }

    protected override void OnSelectEntry(int index)
    {
        base.OnSelectEntry(index);

        ExitScreen();
        // Mode 0 passes true and true, mode 1 passes true and false, and mode 2 passes false and
        // true.
        GetDrawableMenu().AddComponent(new RoundScreen(this.level, this.levelValues[index], index, selected != 2, selected != 1));
    }

    public override void HandleInput(InputState input)
    {
        int controller = -1;
        // The first of the four players to press select becomes the active player, and X is then
        // ignored for this frame.
        for (int i = 0; i < 4; ++i)
            if (input.IsSelectPressed((PlayerIndex)i))
            {
                controller = i;
                break;
            }

        if (controller >= 0)
        {
            MainGame.Instance.ActivePlayer = (PlayerIndex)controller;
            MainGame.SyncActiveGamer(true);
        }

        if (controller < 0)
        {
            if (input.IsButtonPressed(Buttons.X) || input.IsKeyPressed(Keys.X))
            {
                // Cycles 0, 1, 2, 0.
                selected = (selected + 1) % 3;
                MainGame.Instance.SoundEffects[StringLookup.Get(-245418180)].Play(0.5f, 0, 0);
            }
        }

        base.HandleInput(input);
    }

    public override void Draw(GameTime gameTime)
    {
        base.Draw(gameTime);

        Color color = new Color(50, 50, 50, (int)this.GetTransitionAlpha());

        string description = "set to ON mode";
        if (selected > 0)
            description = "set to " + (selected == 1 ? "SILENT" : "FORCE") + " mode";

        Vector2 space = new Vector2(420, 540);
        MainGame.Instance.GetSpriteBatch().DrawString(MenuScreen.EntryFont, description, space, color);
        MainGame.Instance.GetSpriteBatch().DrawString(MenuScreen.EntryFont, "Shake phone for {0:R}.", space + Vector2.UnitY * 50, color, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
    }
}
