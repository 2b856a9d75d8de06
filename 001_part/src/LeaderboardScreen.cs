/*
 * Shows a paged trophy leaderboard on the left and, on the right, a breakdown of the signed-in
 * player's own trophy score. The gamer signed in on the controller passed to the constructor must
 * carry a ProgressRecord in its Tag, and while it doesn't, the screen exits. HandleInput turns
 * Up/Down, shoulders/triggers, X and Y into calls to HandleChange. HandleChange asks the store in
 * PD for up to nine rows of one page and rebuilds the menu entries from them. Two page indices are
 * kept, one for the world list and one for the today list, and display_ShowOncesOnly picks which
 * one HandleChange reads and moves.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

sealed class LeaderboardScreen : MenuScreen
{
    /// <summary>
    /// Shared by every instance and loaded once in LoadContent; Draw and the entry rows both use
    /// it.
    /// </summary>
    private static SpriteFont sFont;

    private static readonly Vector2 menuleft = new Vector2(-5, -260);
    private static readonly Vector2 menuleftDisplay = new Vector2(-470, -222);
    private static readonly Vector2 menurightDisplay = new Vector2(80, -229);

    /// <summary>
    /// Row colors: rows whose value is above zero use the darker shade (15% of the way from black
    /// to white), and zero rows use the lighter one.
    /// </summary>
    private static readonly Color supdisp = Color.Lerp(Color.Black, Color.White, 0.15f);
    private static readonly Color infdisp = Color.Lerp(Color.Black, Color.White, 0.75f);

    private readonly PlayerIndex controller;
    private readonly SaveData PD;
    private readonly int gamesWorldTrophies;
    private readonly int gamesPlayedTrophies;
    /// <summary>
    /// Zero-based page numbers for the two lists; each page holds nine rows, matching the nine-slot
    /// array in HandleChange.
    /// </summary>
    private int display_PageWorld;
    private int display_PageOwn;
    /// <summary>
    /// True shows today's list and reads display_PageOwn; false shows the world list and reads
    /// display_PageWorld. Only Y flips it, and only when signed in to Live.
    /// </summary>
    private bool display_ShowOncesOnly;

    /// <summary>
    /// Ceiling division by nine: 20 entries give 2 + 1 = 3 pages, 18 give exactly 2, and 0 gives 0,
    /// which HandleChange clamps back to page 0.
    /// </summary>
    private int CountPagesWorld()
    {
        return gamesWorldTrophies / 9 + (gamesWorldTrophies % 9 == 0 ? 0 : 1);
    }
    private int CountPagesOwn()
    {
        return gamesPlayedTrophies / 9 + (gamesPlayedTrophies % 9 == 0 ? 0 : 1);
    }

    private SignedInGamer Gamer
    {
        // Looked up on every access, so a sign-out shows up as null at the next call rather than
        // being cached.
        get { return Microsoft.Xna.Framework.GamerServices.Gamer.SignedInGamers[controller]; }
    }

    private ProgressRecord PlayerStats
    {
        // Null when no gamer is signed in on this controller or when its Tag holds something other
        // than a ProgressRecord; every entry point checks this first.
        get { return Gamer == null ? null : Gamer.Tag as ProgressRecord; }
    }

    public LeaderboardScreen(PlayerIndex pi)
        : base(string.Empty)
    {
        controller = pi;
        if (PlayerStats != null)
        {
            PD = MainGame.Instance.GetTracker().Store;

            // The counts are read once here, so the page counts stay fixed for the life of the
            // screen.
            gamesWorldTrophies = PD.GetItemCount(0);

            // Left at zero when not on Live, which gives the today list zero pages.
            if (Gamer.IsSignedInToLive)
                gamesPlayedTrophies = PD.GetItemCountForGamer(0, Gamer);

            // Sets the title for the initial world mode; the first page itself is loaded in
            // LoadContent.
            FormSwitch();
        }
        else
        {
            // Without a ProgressRecord nothing can be shown, so the screen closes at once and PD
            // stays null.
            ExitScreen();
        }
    }

    public override Vector2 GetTitleScale()
    {
        return Vector2.One * 0.75f;
    }

    public override Vector2 GetEntriesPosition()
    {
        return Origin + menuleftDisplay;
    }

    public override Vector2 GetTitlePosition()
    {
        return Origin + menuleft;
    }

    public override void HandleInput(InputState input)
    {
        if (PlayerStats == null || ScreenState() != GameState.Active)
            return;

        // toAdd nets to -1, 0 or +1, so pressing up and down together cancels out.
        int toAdd = 0;
        if (input.IsButtonPressed(Buttons.LeftThumbstickUp, controller) || input.IsButtonPressed(Buttons.DPadUp, controller) || input.IsKeyPressed(Keys.Up))
            toAdd--;
        if (input.IsButtonPressed(Buttons.LeftThumbstickDown, controller) || input.IsButtonPressed(Buttons.DPadDown, controller) || input.IsKeyPressed(Keys.Down, controller))
            toAdd++;

        if (toAdd != 0)
            MainGame.Instance.SoundEffects[StringLookup.Get(-245418180)].Play(0.5f, 0, 0);

        // The step may push SelectedIndex outside the rows; the check below turns that into a page
        // change.
        SelectedIndex += toAdd;

        // Stepping past the last row turns to the next page with row 0 selected, and stepping
        // above row 0 turns to the previous page with its last row selected. At the first or last
        // page HandleChange undoes the step instead, so Up on row 0 of page 0 goes to -1 and back
        // to 0. Skipped while there are no rows.
        if (GetEntries().Count > 0 && (SelectedIndex < 0 || SelectedIndex >= GetEntries().Count))
        {
            HandleChange(false, Math.Sign(SelectedIndex));
            return;
        }

        if (input.IsButtonPressed(Buttons.X, controller) || input.IsKeyPressed(Keys.X, controller))
        {
            MainGame.Instance.SoundEffects[StringLookup.Get(-245418180)].Play(0.5f, 0, 0);
            // Jumps to the page that holds the player and selects the player's row when it is on
            // that page.
            HandleChange(true, 0);
            return;
        }

        if (input.IsButtonPressed(Buttons.LeftTrigger, controller) || input.IsButtonPressed(Buttons.LeftShoulder, controller) || input.IsKeyPressed(Keys.Left))
        {
            // Moving a page back would select the last row; restoring the old index keeps the
            // cursor on the same row number instead.
            int index = SelectedIndex; HandleChange(false, -1); // Left
            SelectedIndex = index;
            return;
        }

        if (input.IsButtonPressed(Buttons.RightTrigger, controller) || input.IsButtonPressed(Buttons.RightShoulder, controller) || input.IsKeyPressed(Keys.Right))
        {
            int index = SelectedIndex; HandleChange(false, 1); // Right
            // The next page may be the shorter last page, so the old row number is clamped to its
            // row count.
            SelectedIndex = Math.Min(index, GetEntries().Count - 1);
            return;
        }

        if (input.IsButtonPressed(Buttons.B, controller) || input.IsButtonPressed(Buttons.Back, controller) || input.IsKeyPressed(Keys.Escape, controller))
        {
            OnCancel();
            return;
        }

        if (input.IsButtonPressed(Buttons.Y, controller) || input.IsKeyPressed(Keys.Y, controller))
        {
            // The today list needs Live, because its count is only read when signed in.
            if (!Gamer.IsSignedInToLive) return;
            MainGame.Instance.SoundEffects[StringLookup.Get(-245418634)].Play(0.4f, 0, 0);
            display_ShowOncesOnly = !display_ShowOncesOnly;
            FormSwitch();
            // Direction 0 reloads the current page of the newly chosen list without moving the
            // page or the cursor. The next line then clamps the cursor to the new rows, giving 0
            // when the list is empty.
            HandleChange(false, 0);
            SelectedIndex = Math.Max(0, Math.Min(GetEntries().Count - 1, SelectedIndex));
        }
    }

    public override void LoadContent()
    {
        if (sFont == null)
            sFont = GetDrawableMenu().Game.Content.Load<SpriteFont>(StringLookup.Get(-245419866));

        // Builds the first page; this is done here rather than in the constructor because the font
        // the rows use is loaded just above.
        if (PlayerStats == null)
            ExitScreen();
        else
            HandleChange(false, 0);

        base.LoadContent();
    }

    public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        // Checked every frame so the screen closes as soon as the player signs out or the Tag
        // loses its record.
        if (PlayerStats == null)
            ExitScreen();
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
    }

    public override void Draw(GameTime gameTime)
    {
        base.Draw(gameTime);
        if (PlayerStats == null)
            return;

        SpriteBatch spriteBatch = MainGame.Instance.GetSpriteBatch();

        // Captions slide down and values slide up by 800 pixels times the square of the transition
        // position, so both start slowly and speed up as the screen leaves. They fade by the same
        // position.
        Vector2 displayCaptionsSpace = Origin + menurightDisplay + Vector2.UnitY * 800 * GetTransitionPosition() * GetTransitionPosition();

        Vector2 displayValueSpace = Origin + menurightDisplay + Vector2.UnitX * 300 + Vector2.UnitY * -800 * GetTransitionPosition() * GetTransitionPosition();

        float displceSpaceing = 25.2f;
        float captionsSize = 0.7f;
        float alphaMultiplier = 1 - GetTransitionPosition();
        // Sixteen rows, one per index that GetKey and GetOwnMenu accept; beyond 15 both throw.
        for (int i = 0; i < 16; i++)
        {
            int temp = GetOwnMenu(i);

            Color color = (temp > 0 ? supdisp : infdisp) * alphaMultiplier;
            spriteBatch.DrawString(sFont, GetKey(i), displayCaptionsSpace, color, 0, Vector2.Zero, captionsSize, SpriteEffects.None, 0);
            spriteBatch.DrawString(sFont, "" + temp, displayValueSpace, color, 0, Vector2.Zero, captionsSize, SpriteEffects.None, 0);

            displayCaptionsSpace.Y += displceSpaceing;
            displayValueSpace.Y += displceSpaceing;
        }

        displayCaptionsSpace.Y += displceSpaceing * 0.6f;
        displayValueSpace.Y += displceSpaceing * 0.6f;
        Color total = supdisp * alphaMultiplier;
        spriteBatch.DrawString(sFont, "TROFIES", displayCaptionsSpace, total, 0, Vector2.Zero, captionsSize * 1.5f, SpriteEffects.None, 0);
        // Uses the same terms and caps as the sixteen rows above, so this total is their sum; with
        // every cap reached it is 1345.
        spriteBatch.DrawString(sFont, "" + ProgressRecord.ComputeScore(PlayerStats), displayValueSpace, total, 0, Vector2.Zero, captionsSize * 1.5f, SpriteEffects.None, 0);

        // The headers are drawn twice: first a shadow one pixel lower and two to the right, fading
        // with the cube of the alpha, then the alert-colored text on top.
        total = supdisp * alphaMultiplier * alphaMultiplier * alphaMultiplier;

        spriteBatch.DrawString(sFont, string.Format("MY RECORD\n{0}'s trophies", Gamer.Gamertag), Origin + new Vector2(menuleftDisplay.X + 2, 251), total, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
        spriteBatch.DrawString(sFont, string.Format("CURRENT\n{0} trophies", display_ShowOncesOnly ? "today's" : "all"), Origin + new Vector2(menurightDisplay.X + 2, 251), total, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);

        total = MainGame.Instance.AlertColor * alphaMultiplier;

        spriteBatch.DrawString(sFont, string.Format("MY RECORD\n{0}'s trophies", Gamer.Gamertag), Origin + new Vector2(menuleftDisplay.X, 250), total, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
        spriteBatch.DrawString(sFont, string.Format("CURRENT\n{0} trophies", display_ShowOncesOnly ? "today's" : "all"), Origin + new Vector2(menurightDisplay.X, 250), total, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
    }

    /// <summary>
    /// Row captions; their order must match the cases of GetOwnMenu.
    /// </summary>
    private string GetKey(int i)
    {
        switch (i)
        {
            case 0:
                return "BASE";
            case 1:
                return "BASE TROPHY SCORE";
            case 2:
                return "DRINKS FINISHED";
            case 3:
                return "BASE DRINKS ** 9";
            case 4:
                return "# DRINKS CONSUMED";
            case 5:
                return "# GC DRINKS FINISHED";
            case 6:
                return "# GC DRINKS CONSUMED";
            case 7:
                return "BASE MAX DRINKS SEQUENCE ** 10";
            case 8:
                return "achievement drinking matters";
            case 9:
                return "achievement get a lot of liquids";
            case 10:
                return "achievement who needs glasses?";
            case 11:
                return "bid last drink only def";
            case 12:
                return "BASE MM ** 15";
            case 13:
                return "achievement free drinks";
            case 14:
                return "achievement big drink";
            case 15:
                return "achievement lucky drinker";
            default:
                throw new Exception();
        }
    }

    /// <summary>
    /// Each case is one term of ProgressRecord.ComputeScore with the same cap, so 14 upgrades show
    /// as 9 × 10 = 90 and 3 quests as 10 × 3 = 30.
    /// </summary>
    private int GetOwnMenu(int i)
    {
        switch (i)
        {
            case 0:
                return 10;
            case 1:
                return Math.Min(PlayerStats.Coins, 200);
            case 2:
                return Math.Min(PlayerStats.Gems, 200);
            case 3:
                return 9 * Math.Min(PlayerStats.Upgrades, 10);
            case 4:
                return Math.Min(PlayerStats.Distance, 300);
            case 5:
                return Math.Min(PlayerStats.Kills, 100);
            case 6:
                return Math.Min(PlayerStats.Stars, 100);
            case 7:
                return 10 * Math.Min(PlayerStats.Quests, 5);
            case 8:
                return PlayerStats.HasCrown == false ? 0 : 20;
            case 9:
                return PlayerStats.HasBanner == false ? 0 : 50;
            case 10:
                return PlayerStats.HasCup == false ? 0 : 75;
            case 11:
                return PlayerStats.HasStreak == false ? 0 : 25;
            case 12:
                return 15 * Math.Min(PlayerStats.Badges, 5);
            case 13:
                return PlayerStats.HasTrophy == false ? 0 : 10;
            case 14:
                return PlayerStats.HasMedal == false ? 0 : 30;
            case 15:
                return PlayerStats.HasRibbon == false ? 0 : 10;
            default:
                throw new Exception();
        }
    }

    private void FormSwitch()
    {
        SetMenuTitle("Trophies " + (display_ShowOncesOnly ? "today" : "world"));
    }

    /// <summary>
    /// Fills a nine-slot page and rebuilds the menu entries from it. With action set, it asks PD
    /// for the page holding the player, which also fills the slots, and stores that page number.
    /// Otherwise it moves the current list's page by direction, clamped to the page count. If the
    /// page could not move and rows exist, it undoes the caller's cursor step and returns without
    /// reloading.
    /// </summary>
    private void HandleChange(bool action, int direction)
    {
        SaveSlot[] top = new SaveSlot[9];
        if (action)
        {
            if (display_ShowOncesOnly)
                display_PageOwn = PD.FindIndexForGamer(0, top, Gamer);
            else
                display_PageWorld = PD.FindIndex(0, top, Gamer.Gamertag);
            // Finds the player's row by comparing gamertags; if the player is not on the page, the
            // cursor stays where it was.
            for (int i = 0; i < top.Length; i++)
                if (top[i] != null && top[i].GetGamertag() == Gamer.Gamertag) // if the player is in the top list
                {
                    SelectedIndex = i; // then select his row
                    break;
                }
        }
        else
        {
            // Kept to tell whether the clamp below left the page unchanged.
            int oldPage = display_ShowOncesOnly ? display_PageOwn : display_PageWorld;
            if (display_ShowOncesOnly)
            {
                display_PageOwn = Math.Max(0, Math.Min(display_PageOwn + direction, CountPagesOwn() - 1)); // move page index
                // Direction 0 never takes this path, so a zero move always reloads.
                if (display_PageOwn == oldPage && GetEntries().Count > 0 && direction != 0)
                {
                    SelectedIndex -= Math.Sign(direction);
                    return;
                }
                PD.SetValuesForGamer(0, display_PageOwn, top, Gamer);
            }
            else
            {
                display_PageWorld = Math.Max(0, Math.Min(display_PageWorld + direction, CountPagesWorld() - 1)); // move page index
                if (display_PageWorld == oldPage && GetEntries().Count > 0 && direction != 0)
                {
                    SelectedIndex -= Math.Sign(direction);
                    return;
                }
                PD.SetValues(0, display_PageWorld, top);
            }
            // Going forward starts at the first row; going back starts at slot 8 and walks up past
            // empty slots to the last filled row.
            if (direction > 0)
                SelectedIndex = 0;
            else if (direction < 0)
            {
                SelectedIndex = 8;
                while (SelectedIndex > 0 && top[SelectedIndex] == null)
                    SelectedIndex--;
            }
        }
        // recreate menu items
        GetEntries().Clear();
        // One builder is reused for every row and emptied after each by setting its length to
        // zero.
        StringBuilder sb = new StringBuilder();
        // add itmes
        for (int i = 0; i < 9 && top[i] != null; i++)
        {
            sb.Append(top[i].GetRank());
            sb.Append(" created ").Append(top[i].GetTrophies()).Append(" trophies ").Append(top[i].GetGamertag());
            GetEntries().Add(new MenuItem(sb.ToString(), string.Empty, sFont, 1.225f));
            sb.Length = 0;
        }
    }
}
