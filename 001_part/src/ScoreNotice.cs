/*
 * Popup shown after a round: it adds the given points to the current round's stored score, capped
 * at 9999, and shows the previous, gained and new totals as three text lines beside the base
 * dialog. All three strings are built in the constructor, so the addition happens once for each
 * notice constructed. Draw paints the lines after the base dialog, 200 pixels to the right, while
 * the base content is shifted left and narrowed by the same 200 pixels.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

internal sealed class ScoreNotice : ErrorState
{
    public static readonly String TitleFormat = StringLookup.Get(-245425374);
    public static readonly String SubtitleFormat = StringLookup.Get(-245431093);
    private readonly String previousScoreText;
    private readonly String gainedScoreText;
    private readonly String totalScoreText;

    /// <summary>
    /// Offset from center to draw all text strings.
    /// </summary>
    private static readonly Vector2 TextOffset = new Vector2(80, -135);
    private static readonly Vector2 FirstLineSpacing = new Vector2(0, 40);
    private static readonly Vector2 SecondLineSpacing = new Vector2(0, 52);

    private static SpriteFont font = null;

    /// <summary>
    /// The second subtitle number is the next slot, wrapping around: with 4 scores, index 3 gives
    /// (4 % 4) + 1 = 1 and index 0 gives 2.
    /// </summary>
    public ScoreNotice(RoundScreen round, int points) : base(String.Format(ScoreNotice.TitleFormat, round.CurrentRoundNumber().ToString()),
        String.Format(ScoreNotice.SubtitleFormat, round.CurrentRoundNumber().ToString(), (((round.CurrentIndex() + 1) % round.RoundScores().Length) + 1).ToString())
        , StringLookup.Get(-245425345))
    {
        // Captured before the points are added, so it shows the old total.
        this.previousScoreText = StringLookup.Get(-245425301) + String.Format(StringLookup.Get(-245425312), round.RoundScores()[round.CurrentIndex()]);
        this.gainedScoreText = StringLookup.Get(-245425301) + String.Format(StringLookup.Get(-245425312), points);

        round.RoundScores()[round.CurrentIndex()] += points;
        // Caps the stored round score at 9999.
        if (round.RoundScores()[round.CurrentIndex()] > 9999) { round.RoundScores()[round.CurrentIndex()] = 9999; }

        this.totalScoreText = StringLookup.Get(-245425301) + String.Format(StringLookup.Get(-245425312), round.RoundScores()[round.CurrentIndex()]);

        try
        { // No music
            // Stops any playing music, swallowing media player exceptions.
            if (MediaPlayer.GameHasControl) MediaPlayer.Stop();
        }
        catch { }
    }

    public override void LoadContent()
    {
        if (font == null)
        {
            font = MainGame.Instance.Content.Load<SpriteFont>(StringLookup.Get(-245417722));
        }

        base.LoadContent();
    }

    public override void Draw(GameTime gameTime)
    {
        // Base first, so the score lines are drawn over the dialog.
        base.Draw(gameTime);

        Color textColor = Color.Black * (1f - GetTransitionPosition());
        Color highlightColor = MainGame.Instance.AlertColor * (1f - GetTransitionPosition());
        // Lines stack downward from here, 40 then 52 pixels apart; only the total uses the alert
        // color.
        Vector2 position = MainGame.Instance.GetCenter() + ScoreNotice.TextOffset + GetAnchorOffset();

        MainGame.Instance.GetSpriteBatch().DrawString(font, previousScoreText, position, textColor);
        position += ScoreNotice.FirstLineSpacing;
        MainGame.Instance.GetSpriteBatch().DrawString(font, gainedScoreText, position, textColor);
        position += ScoreNotice.SecondLineSpacing;
        MainGame.Instance.GetSpriteBatch().DrawString(font, totalScoreText, position, highlightColor);
    }

    /// <summary>
    /// Moves the score column 200 pixels right while the next two overrides shift the base content
    /// left and narrow it by the same amount.
    /// </summary>
    protected override Vector2 GetAnchorOffset() { return Vector2.UnitX * 200f; }
    protected override Vector2 GetContentOffset() { return base.GetContentOffset() - new Vector2(200, 0); }

    protected override Rectangle GetContentArea()
    {
        Rectangle area = base.GetContentArea();
        area.Width -= 200;
        return area;
    }
}
