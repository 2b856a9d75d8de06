using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace UnalliedAdComponent {
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Game {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        UnAdComp testComp = null;

        public Game1() {
            graphics = new GraphicsDeviceManager(this);
            // Make window the 1280x720 test resolution.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize() {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent() {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// game-specific content.
        /// </summary>
        protected override void UnloadContent() {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime) {

            // Allows the game to exit
            GamePadState currentState = GamePad.GetState(PlayerIndex.One);

            if (currentState.Buttons.Back ==
                ButtonState.Pressed)
                this.Exit();

            if (testComp == null) {
                UnAd[] ads = new UnAd[UnAd.Ads.Length];
                for (int i = 0; i < ads.Length; i++)
                    ads[i] = new UnAd(Content, UnAd.Ads[i][0], UnAd.Ads[i][1], UnAd.Ads[i][2], UnAd.Ads[i][3]);
                ads[ads.Length - 1].BoxAspect = 1;
                Components.Add(testComp = new UnAdComp(this, null, ads, Content.Load<SpriteFont>("testfont"), Content.Load<Texture2D>("unallied_banner1")));
                testComp.ButtonSelectHeight = 230;
                testComp.ButtonHeight = 180;
            }
            else {
                if (testComp.DisplayState == DisplayState.Closed) {
                    this.Exit();
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime) {
            
            GraphicsDevice.Clear(Color.CornflowerBlue);

            base.Draw(gameTime);
        }
    }
}
