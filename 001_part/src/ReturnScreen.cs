/*
 * Screen that switches whole question categories on or off. Each of its five entries stands for
 * the ActivityKind with the same index, and the entry label shows how many questions that kind
 * has. Choosing an entry flips every question of that kind through the ToggleMenu and redraws the
 * checkboxes. A category counts as enabled only if none of its questions is disabled. The entries
 * and checkbox states are static, so every instance of the screen shares them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

sealed class ReturnScreen : MenuScreen {
    readonly ToggleMenu toggleMenu;
    static Texture2D uncheckedTexture = null;
    static Texture2D checkedTexture = null;

    /// <summary>
    /// Index i describes ActivityKind i, so this order must match the enum order.
    /// </summary>
    static readonly string[] categoryDescriptions = new string[] { StringLookup.Get(-245418729), StringLookup.Get(-245418273),
        StringLookup.Get(-245418351), StringLookup.Get(-245418374), StringLookup.Get(-245418440) };

    /// <summary>
    /// Built once on first refresh, so a label keeps the question count it had then.
    /// </summary>
    static readonly MenuItem[] categoryItems = new MenuItem[categoryDescriptions.Length];
    static readonly bool[] categoryEnabled = new bool[categoryDescriptions.Length];

    public ReturnScreen(ToggleMenu menu) : base(StringLookup.Get(-245418654)) {
        toggleMenu = menu;

        RefreshEntries();
    }

    public override Vector2 GetEntriesPosition() {
        return base.GetEntriesPosition() + Vector2.UnitX * 20;
    }

    public override void LoadContent() {
        if (uncheckedTexture == null) {
            uncheckedTexture = MainGame.Instance.Content.Load<Texture2D>(StringLookup.Get(-245417987));
        }

        if (checkedTexture == null) {
            checkedTexture = MainGame.Instance.Content.Load<Texture2D>(StringLookup.Get(-245418012));
        }

        base.LoadContent();
    }

    /// <summary>
    /// The index is cast to ActivityKind, so the entry order must equal the enum order. Refreshing
    /// before the base call updates the checkboxes in the same frame.
    /// </summary>
    protected override void OnSelectEntry(int index) {
        ToggleCategory((ActivityKind)index);

        RefreshEntries();

        base.OnSelectEntry(index);
    }

    public override void HandleInput(InputState input) {
        // X on any gamepad or on the keyboard closes the screen, the same as back.
        if (input.IsButtonPressed(Buttons.X) || input.IsKeyPressed(Keys.X)) {
            OnCancel();
        } else {
            base.HandleInput(input);
        }
    }

    public override void Draw(GameTime gameTime) {
        base.Draw(gameTime);

        // Same squared easing as the entries: GetTransitionPosition() = 0.5 shifts the checkboxes 128 px left when
        // ScreenState() is 0.
        float transitionOffset = GetTransitionPosition() * GetTransitionPosition();
        // The -44, 11 offset puts each checkbox to the left of its label.
        Vector2 position = GetEntriesPosition() + new Vector2(-44, 11);

        if (ScreenState() == 0) {
            position.X -= transitionOffset * 512;
        } else {
            position.X += transitionOffset * 256;
        }

        for (int index = 0; index < categoryItems.Length; index++) {
            MainGame.Instance.GetSpriteBatch().Draw(categoryEnabled[index] ? checkedTexture : uncheckedTexture, position, Color.White * (1 - GetTransitionPosition()));

            // Each row advances 4 px plus the scaled line spacing; with spacing 30 and scale 1,
            // that is 34 px per checkbox.
            position.Y += 4 + categoryItems[index].Font().LineSpacing * categoryItems[index].Scale();
        }
    }

    void RefreshEntries() {
        for (int index = 0; index < categoryItems.Length; index++) {
            if (categoryItems[index] == null) {
                categoryItems[index] = new MenuItem(((ActivityKind)index).ToString() + string.Format(StringLookup.Get(-245418103), CountQuestions((ActivityKind)index)),
                    categoryDescriptions[index], MenuScreen.EntryFont, 1);
            }

            // Enabled states are computed again on every refresh, because toggling one kind can
            // change others that share questions, such as the zero kind.
            categoryEnabled[index] = IsCategoryEnabled((ActivityKind)index);
        }

        // Entries are added only while the list is empty, so repeated refreshes don't duplicate
        // them.
        if (GetEntries().Count < 1) {
            for (int index = 0; index < categoryItems.Length; index++) {
                GetEntries().Add(categoryItems[index]);
            }
        }
    }

    bool IsCategoryEnabled(ActivityKind kind) {
        // Returns false at the first disabled question of the kind, and true for a kind with no
        // questions.
        foreach (KeyValuePair<int, string[]> question in QuestionScreen.Questions) {
            if (!toggleMenu.GetEnabled(question.Key) && IsInCategory(kind,
                    question.Value[2])) {
                return false;
            }
        }

        return true;
    }

    void ToggleCategory(ActivityKind kind) {
        // A partly disabled category reads as disabled, so choosing it enables all of its
        // questions. A fully enabled one is switched off.
        bool enable = !IsCategoryEnabled(kind);

        foreach (KeyValuePair<int, string[]> question in QuestionScreen.Questions) {
            // Value[2] holds the question's category string, and Key is the id passed to the
            // ToggleMenu.
            if (IsInCategory(kind, question.Value[2])) {
                toggleMenu.SetEnabled(question.Key, enable);
            }
        }
    }

    bool IsInCategory(ActivityKind kind, string category) {
        // The enum's zero value matches every question, so that entry toggles and counts all
        // questions.
        if (kind == 0) {
            return true;
        }

        if (category == StringLookup.Get(-245418054)) {
            return kind == ActivityKind.Activity;
        } else if (category == StringLookup.Get(-245418062)) {
            return kind == ActivityKind.Attribute;
        } else if (category == StringLookup.Get(-245418070)) {
            return kind == ActivityKind.Brainy;
        } else if (category == StringLookup.Get(-245418078)) {
            return kind == ActivityKind.Special;
        } else {
            // A category string outside the four known ones throws, which stops counting,
            // refreshing and toggling.
            throw new System.ArgumentException(StringLookup.Get(-245418150));
        }
    }

    int CountQuestions(ActivityKind kind) {
        int count = 0;

        foreach (KeyValuePair<int, string[]> question in QuestionScreen.Questions) {
            if (IsInCategory(kind, question.Value[2])) {
                count++;
            }
        }

        return count;
    }
}
