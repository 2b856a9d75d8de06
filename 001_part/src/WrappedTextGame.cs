/*
 * A separate Game that shows one message in black on a white 1280x720 window at three-quarter
 * scale, after its constructor breaks up long lines.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

sealed class WrappedTextGame : Game
{
    string Msg;
    SpriteFont font;
    SpriteBatch spriteBatch;

    public WrappedTextGame(string msg)
    {
        Msg = msg;

        // Prevent message from flowing off screen
        int prev = 0, index = 0;
        // prev marks the start of the current line. A newline within 100 characters moves prev
        // past that newline; otherwise a hyphen and newline are inserted 100 characters in. A tail
        // under 100 characters ends the loop, so a 250-character line without newlines splits
        // after characters 100 and 200.
        while (prev < Msg.Length)
        {
            index = Msg.IndexOf('\n', prev);
            if (Msg.Length - prev < 100)
                prev += 100;
            else if (index - prev <= 100 && index >= 0)
                prev = index + 1;
            else
            {
                prev += 100;
                Msg = Msg.Insert(prev++, "-\n");
            }
        }

        GraphicsDeviceManager graphics = new GraphicsDeviceManager(this);
        graphics.PreferredBackBufferHeight = 720;
        graphics.PreferredBackBufferWidth = 1280;
        Content.RootDirectory = "Content";
    }

    protected override void LoadContent()
    {
        spriteBatch = new SpriteBatch(this.GraphicsDevice);
        font = Content.Load<SpriteFont>("ErrorFont");
        base.LoadContent();
    }

    protected override void Draw(GameTime gameTime)
    {
        GraphicsDevice.Clear(Color.White);

        if (spriteBatch != null)
        {
            spriteBatch.Begin();
            spriteBatch.DrawString(font, Msg, new Vector2(20, 30),
                Color.Black, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
            spriteBatch.End();
        }
        base.Draw(gameTime);
    }
}
