/*
 * Main menu. It builds its entries once, keeping the purchase entry only while MainGame.IsTrial() is
 * true and the credits entry only while it is false. If IsTrial() becomes false later, Update swaps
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

    public MatchScreen() : base(StringLookup.Get(-245423650)) {
        MainGame.Instance.SetState(GameState2.MainMenu);
    }

    static MatchScreen() {
        levelMenuShown = false;
    }

    public override void LoadContent() {
        base.LoadContent();

        foreach (MenuItem entry in BuildEntries()) {
            // Purchase is listed only while IsTrial() is true. Otherwise the field is cleared so later
            // checks skip it.
            if (entry != purchaseEntry || MainGame.IsTrial()) {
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

        entries.Add(new MenuItem(StringLookup.Get(-245423666), StringLookup.Get(-245423675),
            MenuScreen.EntryFont, 1.4f));
        entries.Add(new MenuItem(StringLookup.Get(-245423790), StringLookup.Get(-245423802),
            MenuScreen.EntryFont, 0.925f));
        entries.Add(new MenuItem(StringLookup.Get(-245423469), StringLookup.Get(-245423487),
            MenuScreen.EntryFont, 1.05f));
        entries.Add(purchaseEntry = new MenuItem(StringLookup.Get(-245423607), StringLookup.Get(-245423559),
            MenuScreen.EntryFont, 1));

        // Credits is always built and kept in a field, even when it isn't listed, so Update can
        // insert it later.
        creditsEntry = new MenuItem(StringLookup.Get(-245418802), StringLookup.Get(-245423250), MenuScreen.EntryFont, 0.925f);

        if (!MainGame.IsTrial()) {
            entries.Add(creditsEntry);
        }

        entries.Add(new MenuItem(StringLookup.Get(-245423356), StringLookup.Get(-245423306),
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

            MainGame.SyncActiveGamer(false);
        }

        base.HandleInput(input);
    }

    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
        // The state is set only while no other screen has focus.
        if (!otherScreenHasFocus) {
            MainGame.Instance.SetState(GameState2.MainMenu);
        }

        if (!levelMenuShown && MainGame.IsTrial()) {
            GetDrawableMenu().AddComponent(new LevelMenu());

            levelMenuShown = true;
        }

        // One-time swap: both fields are nulled afterwards, so this runs once. It runs when IsTrial()
        // is false and either entry is still in a field.
        if (purchaseEntry != null || creditsEntry != null) {
            if (!MainGame.IsTrial()) {
                if (purchaseEntry != null && GetEntries().Contains(purchaseEntry)) {
                    GetEntries().Remove(purchaseEntry);
                }

                purchaseEntry = null;

                if (creditsEntry != null && !GetEntries().Contains(creditsEntry)) {
                    // With IsTrial() true the list was play, e1, e2, purchase, last. Removing purchase
                    // and inserting at index 3 gives play, e1, e2, credits, last, the same order
                    // built when IsTrial() is false.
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

        if (entry.GetText() == StringLookup.Get(-245423666)) {
            GetDrawableMenu().AddComponent(new MainMenu());
        } else if (entry.GetText() == StringLookup.Get(-245418802)) {
            GetDrawableMenu().AddComponent(new CreditsScreen());
        } else if (entry.GetText() == StringLookup.Get(-245423469)) {
            GetDrawableMenu().AddComponent(new LevelMenu());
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
                GetDrawableMenu().AddComponent(new ErrorState(StringLookup.Get(-245420904), StringLookup.Get(-245420915),
                    StringLookup.Get(-245420602)));
            }
        } else if (entry.GetText() == StringLookup.Get(-245423790)) {
            // While IsTrial() is true this shows a dialog with the question count instead of opening
            // LevelMenu2.
            if (MainGame.IsTrial()) {
                GetDrawableMenu().AddComponent(new ErrorState(StringLookup.Get(-245420566), string.Concat(StringLookup.Get(-245420643),
                    QuestionScreen.Questions.Count, StringLookup.Get(-245420697)), StringLookup.Get(-245420602)));
            } else {
                GetDrawableMenu().AddComponent(new LevelMenu2());
            }
        } else if (entry.GetText() == StringLookup.Get(-245423356)) {
            GetDrawableMenu().AddComponent(new MainMenu2());
        }
    }
}
