/*
 * Main menu. It builds its entries once, keeping the purchase entry only while MainGame.mf() is
 * true and the credits entry only while it is false. If mf() becomes false later, Update swaps
 * purchase for credits. The player who presses select becomes ActivePlayer. A chosen entry is
 * routed by comparing its text with the same decoded strings used to build it, and it opens
 * another screen, a marketplace or a message dialog.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

sealed class MatchScreen : MenuScreen {
    /// <summary>
    /// Static, so the automatic LevelMenu is added at most once across all instances.
    /// </summary>
    static bool levelMenuShown;
    MenuItem purchaseEntry;
    MenuItem creditsEntry;

    public MatchScreen() : base(StringLookup.DecodeString(-245423650)) {
        MainGame.Instance.mf(GameState2.Preliminary);
    }

    static MatchScreen() {
        levelMenuShown = false;
    }

    public override void LoadContent() {
        base.LoadContent();

        foreach (MenuItem entry in BuildEntries()) {
            // Purchase is listed only while mf() is true. Otherwise the field is cleared so later
            // checks skip it.
            if (entry != purchaseEntry || MainGame.mf()) {
                GetEntries().Add(entry);
            } else {
                purchaseEntry = null;
            }
        }
    }

    public override Vector2 GetEntriesPosition() {
        return base.GetEntriesPosition() - Vector2.UnitY * 15;
    }

    MenuItem[] BuildEntries() {
        List<MenuItem> entries = new List<MenuItem>(4);

        entries.Add(new MenuItem(StringLookup.DecodeString(-245423666), StringLookup.DecodeString(-245423675),
            MenuScreen.EntryFont, 1.4f));
        entries.Add(new MenuItem(StringLookup.DecodeString(-245423790), StringLookup.DecodeString(-245423802),
            MenuScreen.EntryFont, 0.925f));
        entries.Add(new MenuItem(StringLookup.DecodeString(-245423469), StringLookup.DecodeString(-245423487),
            MenuScreen.EntryFont, 1.05f));
        entries.Add(purchaseEntry = new MenuItem(StringLookup.DecodeString(-245423607), StringLookup.DecodeString(-245423559),
            MenuScreen.EntryFont, 1));

        // Credits is always built and kept in a field, even when it isn't listed, so Update can
        // insert it later.
        creditsEntry = new MenuItem(StringLookup.DecodeString(-245418802), StringLookup.DecodeString(-245423250), MenuScreen.EntryFont, 0.925f);

        if (!MainGame.mf()) {
            entries.Add(creditsEntry);
        }

        entries.Add(new MenuItem(StringLookup.DecodeString(-245423356), StringLookup.DecodeString(-245423306),
            MenuScreen.EntryFont, 1.05f));

        return entries.ToArray();
    }

    public override void HandleInput(InputState input) {
        int playerIndex = -1;

        // The lowest player index that pressed select this frame becomes ActivePlayer, before base
        // input acts on the press.
        for (int index = 0; index < 4; index++) {
            if (input.IsSelectPressed((PlayerIndex)index)) {
                playerIndex = index;
                break;
            }
        }

        if (playerIndex >= 0) {
            MainGame.Instance.ActivePlayer = (PlayerIndex)playerIndex;

            MainGame.mf(false);
        }

        base.HandleInput(input);
    }

    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
        // The state is set only while no other screen has focus.
        if (!otherScreenHasFocus) {
            MainGame.Instance.mf(GameState2.Preliminary);
        }

        if (!levelMenuShown && MainGame.mf()) {
            wu().AddComponent(new LevelMenu());

            levelMenuShown = true;
        }

        // One-time swap: both fields are nulled afterwards, so this runs once. It runs when mf()
        // is false and either entry is still in a field.
        if (purchaseEntry != null || creditsEntry != null) {
            if (!MainGame.mf()) {
                if (purchaseEntry != null && GetEntries().Contains(purchaseEntry)) {
                    GetEntries().Remove(purchaseEntry);
                }

                purchaseEntry = null;

                if (creditsEntry != null && !GetEntries().Contains(creditsEntry)) {
                    // With mf() true the list was play, e1, e2, purchase, last. Removing purchase
                    // and inserting at index 3 gives play, e1, e2, credits, last, the same order
                    // built when mf() is false.
                    GetEntries().Insert(3, creditsEntry);
                }

                creditsEntry = null;
            }
        }

        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
    }

    protected override void OnSelectEntry(int index) {
        // The base call runs first (sound, haptics, the entry's selected handlers), and then the
        // text decides which screen opens.
        base.OnSelectEntry(index);

        MenuItem entry = (MenuItem)GetEntries()[index];

        if (entry.GetText() == StringLookup.DecodeString(-245423666)) {
            wu().AddComponent(new MainMenu());
        } else if (entry.GetText() == StringLookup.DecodeString(-245418802)) {
            wu().AddComponent(new CreditsScreen());
        } else if (entry.GetText() == StringLookup.DecodeString(-245423469)) {
            wu().AddComponent(new LevelMenu());
        } else if (purchaseEntry != null && entry == purchaseEntry) {
            // The marketplace opens only for a signed-in gamer in the ActivePlayer slot who may
            // buy content. Return skips the fallback dialog. An exception is swallowed and falls
            // through to it.
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers) {
                if (gamer.PlayerIndex == MainGame.Instance.ActivePlayer) {
                    if (gamer.Privileges.AllowPurchaseContent) {
                        try {
                            Guide.ShowMarketplace(gamer.PlayerIndex);

                            return;
                        } catch {
                        }
                    }
                }
            }

            // The fallback dialog is added only when the Guide isn't showing.
            if (!Guide.IsVisible) {
                wu().AddComponent(new ErrorState(StringLookup.DecodeString(-245420904), StringLookup.DecodeString(-245420915),
                    StringLookup.DecodeString(-245420602)));
            }
        } else if (entry.GetText() == StringLookup.DecodeString(-245423790)) {
            // While mf() is true this shows a dialog with the question count instead of opening
            // LevelMenu2.
            if (MainGame.mf()) {
                wu().AddComponent(new ErrorState(StringLookup.DecodeString(-245420566), string.Concat(StringLookup.DecodeString(-245420643),
                    QuestionScreen.Questions.Count, StringLookup.DecodeString(-245420697)), StringLookup.DecodeString(-245420602)));
            } else {
                wu().AddComponent(new LevelMenu2());
            }
        } else if (entry.GetText() == StringLookup.DecodeString(-245423356)) {
            wu().AddComponent(new MainMenu2());
        }
    }
}
