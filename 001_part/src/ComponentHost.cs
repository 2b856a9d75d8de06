/*
 * Keeps an ordered stack of GameScreen objects and runs their lifecycle: it loads and unloads
 * their content alongside its own, updates them, passes input to one of them each frame, and draws
 * them. Update copies the list into TempList and walks it from the top (last added) down. The
 * topmost screen that is active or transitioning on takes the input, and the screens below it are
 * told another screen has focus. A non-popup screen marks every screen below it as covered. Draw
 * walks in insertion order, so later screens paint over earlier ones, and screens reach the shared
 * SpriteBatch and font through the getters.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

// The class that owns the screens
public sealed class ComponentHost : DrawableGameComponent
{
    /// <summary>
    /// Index 0 is the bottom screen; the last entry is the top one, updated first and drawn last.
    /// </summary>
    List<GameScreen> MenuOptions = new List<GameScreen>();
    /// <summary>
    /// Rebuilt from MenuOptions each Update; RemoveComponent also takes a screen out of it, so a
    /// screen removed mid-frame is not updated later in that frame.
    /// </summary>
    List<GameScreen> TempList = new List<GameScreen>();
    SpriteBatch spriteBatch;
    SpriteFont defaultFont;
    Texture2D blackBG;
    bool isLoaded;
    bool ConsoleDebug;
    InputState input = new InputState(); // Used to not have to generate a new InputState every frame

    public ComponentHost(Game game) : base(game)
    {
    }

    public int ComponentCount()
    {
        return MenuOptions.Count;
    }

    public SpriteBatch GetSpriteBatch()
    {
        return spriteBatch;
    }

    public SpriteFont GetFont()
    {
        return defaultFont;
    }

    public bool IsDebugEnabled()
    {
        return ConsoleDebug;
    }

    public void SetDebugEnabled(bool consoleBool)
    {
        ConsoleDebug = consoleBool;
    }

    public override void Initialize()
    {
        base.Initialize();
        // Set after base.Initialize; until then AddComponent leaves loading to the loop in this
        // class's LoadContent.
        isLoaded = true;
    }

    protected override void LoadContent()
    {
        ContentManager content = Game.Content;
        spriteBatch = new SpriteBatch(GraphicsDevice);
        defaultFont = content.Load<SpriteFont>("GFMildFont");
        blackBG = content.Load<Texture2D>("BlankSim");

        // Forcing all screens to now load their graphical content, as they now know about the ComponentHost
        foreach (GameScreen menu in MenuOptions)
        {
            menu.LoadContent();
        }
    }

    protected override void UnloadContent()
    {
        // The reverse of LoadContent();
        foreach (GameScreen menu in MenuOptions)
        {
            menu.UnloadContent();
        }
    }

    public override void Update(GameTime gameTime)
    {
        input.UpdateStates();
        TempList.Clear();

        foreach (GameScreen x in MenuOptions)
            TempList.Add(x);

        // An inactive game window starts every screen off as if another screen had focus, so no
        // screen gets input.
        bool otherScreenHasFocus = !Game.IsActive;
        bool coveredByOtherScreen = false;

        // This parses the list from the end (so that it can remove from a list without breaking)
        GameScreen CurrentItem;
        while (TempList.Count > 0)
        {
            CurrentItem = TempList[TempList.Count - 1];
            TempList.RemoveAt(TempList.Count - 1);

            CurrentItem.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Screens that are transitioning off or hidden neither take input nor cover the
            // screens below them.
            if (CurrentItem.ScreenState() == GameState.TransitionOn || CurrentItem.ScreenState() == GameState.Active)
            {
                if (!otherScreenHasFocus)
                {
                    CurrentItem.HandleInput(input);
                    otherScreenHasFocus = true;
                }
                if (!CurrentItem.IsPopup())
                    coveredByOtherScreen = true;
            }
        }
        if (ConsoleDebug)
            PrintOutDebug();
    }

    void PrintOutDebug() // For debugging purposes on a windows machine. For example, if one wants to make sure too many screens aren't being cached at once
    {
        List<string> discription = new List<string>();
        foreach (GameScreen x in MenuOptions)
            discription.Add(x.GetType().Name);
    }

    public override void Draw(GameTime gameTime)
    {
        foreach (GameScreen x in MenuOptions)
        {
            if (x.ScreenState() != GameState.Hidden)
            {
                x.Draw(gameTime);
            }
        }
    }

    public void AddComponent(GameScreen menu)
    {
        menu.SetDrawableMenu(this);
        menu.SetIsExiting(false);
        if (isLoaded)
            menu.LoadContent();
        MenuOptions.Add(menu);
    }

    public void RemoveComponent(GameScreen menu)
    {
        if (isLoaded)
            menu.UnloadContent();
        MenuOptions.Remove(menu);
        TempList.Remove(menu);
    }

    public GameScreen[] GetComponents()
    {
        return MenuOptions.ToArray();
    }

    public void DrawFadeOverlay(int opacity)
    {
        Viewport view = GraphicsDevice.Viewport;
        spriteBatch.Begin();
        spriteBatch.Draw(this.blackBG, new Rectangle(0, 0, view.Width, view.Height), new Color(0, 0, 0, opacity));
        spriteBatch.End();
    }
}
