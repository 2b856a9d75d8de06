/*
 * Shows a full-screen, gamepad-driven list of UnAd entries as a drawable game component with Main,
 * Detail and Screenshots views plus a Closed state. Update reads Input, then moves SelectedIndex
 * or changes DisplayState. It then eases the list's scroll position and each entry's height toward
 * targets, and a timer steps SsIx through the selected ad's screenshots. Draw only renders the
 * current state. The constructor calls LoadContent itself, so Game.GraphicsDevice must already
 * exist. After backing out of Main, the next Update removes the component from Game.Components and
 * resets it to Main with input blocked, so it can be added again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace UnalliedAdComponent {
    public class UnAdComp : DrawableGameComponent {
        /// <summary>
        /// Height-to-width ratio (9:16) of the screenshot preview in the detail view.
        /// </summary>
        private const float ScreenshotAspect = 0.5625f;
        /// <summary>
        /// Time each screenshot stays up before SsIx moves to the next one.
        /// </summary>
        private static readonly TimeSpan ScreenshotTime = TimeSpan.FromMilliseconds(2500);

        public event EventHandler OnClose;
        /// <summary>
        /// When null, select and back use the InputState calls that take no player; up and down
        /// always use those calls.
        /// </summary>
        public readonly Microsoft.Xna.Framework.PlayerIndex? ControllingPlayer;
        public readonly UnAd[] Ads;
        public readonly SpriteFont Font;
        public readonly Texture2D Banner;
        /// <summary>
        /// Proxies for the colours in ShortOptions and LongOptions, used for the selected entry's
        /// short text and the detail view's long text.
        /// </summary>
        public Color ShortText {
            get {
                return ShortOptions.Color;
            }
            set {
                ShortOptions.Color = value;
            }
        }
        public Color LongText {
            get {
                return LongOptions.Color;
            }
            set {
                LongOptions.Color = value;
            }   
        }
        public Color TitleText = Color.Black;
        public Color Background = Color.Black;
        public Color ScreenshotBackground = Color.Black;
        public Color ButtonTop = Color.Gray;
        public Color ButtonBottom = Color.DarkGray;
        public Color ButtonBorder = Color.LightGray;
        public Color Selector = Color.Yellow;
        public Color SelectorBorder = Color.Orange;
        /// <summary>
        /// Layout size in pixels used by all positioning and background drawing; the device's
        /// actual size is not read.
        /// </summary>
        public Point ScreenSize = new Point(1280, 720);
        public int BannerHeight = 160;
        public int ButtonHeight = 120;
        public int ButtonSelectHeight = 180;
        public int ButtonSpacing = 2;
        public int ButtonBorderWidth = 3;
        public int SelectorSize = 25;
        public float FontScaleTitle = 1.9f;
        public TextBox.TextBoxOptions ShortOptions = new TextBox.TextBoxOptions();
        public TextBox.TextBoxOptions LongOptions = new TextBox.TextBoxOptions();
        /// <summary>
        /// The current state of rendering
        /// </summary>
        public DisplayState DisplayState { get; private set; }
        /// <summary>
        /// The currently selected index into the Ads array.
        /// </summary>
        public int SelectedIndex { get; private set; }

        /// <summary>
        /// Current drawn height of each entry, eased each Update toward its target. It starts at
        /// ButtonHeight as it was during construction, so later changes to ButtonHeight are reached
        /// by easing.
        /// </summary>
        private readonly float[] AdHeights;
        /// <summary>
        /// Makes the first Update after construction or after closing only refresh Input and
        /// return, so no input is acted on in that frame.
        /// </summary>
        private bool blockFirstInput = true;
        private SpriteBatch Spb = null;
        /// <summary>
        /// 1x1 white texture tinted by the draw colour to fill solid rectangles.
        /// </summary>
        private Texture2D Pixel = null;
        /// <summary>
        /// 1x2 texture holding ButtonTop over ButtonBottom, drawn stretched over each button.
        /// </summary>
        private Texture2D ButtonGradient = null;
        /// <summary>
        /// Top-left of the list as drawn; moves toward TargPosition by a fixed step each Update.
        /// </summary>
        private Vector2 Position = Vector2.Zero;
        private Vector2 TargPosition = Vector2.Zero;
        private InputState Input = new InputState();
        /// <summary>
        /// Index of the screenshot shown for the selected ad, or -1 when it has none.
        /// </summary>
        private int SsIx = -1;
        private TimeSpan ssNext = ScreenshotTime;
        private TimeSpan StartDelay = TimeSpan.FromMilliseconds(150);

        public UnAdComp(Game game, PlayerIndex? controllingPlayer, UnAd[] ads, SpriteFont font, Texture2D banner) : base(game) {
            ControllingPlayer = controllingPlayer;
            Ads = ads;
            Font = font;
            Banner = banner;
            // The Spb check in LoadContent keeps the later framework call from rebuilding what
            // this call creates.
            LoadContent();
            AdHeights = new float[Ads.Length];
            for (int i = 0; i < AdHeights.Length; i++)
                AdHeights[i] = ButtonHeight;
            // Both text areas drop lines that would fall below their rectangles.
            ShortOptions.CutOffOverflow = true;
            LongOptions.CutOffOverflow = true;
            LongOptions.Scale = 0.9f;
            Input.UpdateStates();
        }

        /// <summary>
        /// Rewrites the gradient only when it is missing or its two texels differ from ButtonTop
        /// and ButtonBottom. LoadContent applies it once, so call this again after changing those
        /// colours.
        /// </summary>
        public void ApplyColors() {
            bool changed = ButtonGradient == null;
            if (!changed) {
                Color[] check = new Color[2];
                ButtonGradient.GetData(check);
                changed = check[0] != ButtonTop || check[1] != ButtonBottom;
            }
            if (changed)
            {
                if (ButtonGradient == null) {
                    ButtonGradient = new Texture2D(Game.GraphicsDevice, 1, 2);
                }
                ButtonGradient.SetData(new Color[] { ButtonTop, ButtonBottom });
            }
        }

        public override void Update(GameTime gameTime) {
            base.Update(gameTime);
            if (DisplayState == DisplayState.Closed) {
                Game.Components.Remove(this);
                DisplayState = DisplayState.Main;
                blockFirstInput = true;
            }
            else {
                Input.UpdateStates();
                if (blockFirstInput) {
                    blockFirstInput = false;
                    return;
                }
                bool inputEnter = ControllingPlayer.HasValue ? Input.IsSelectPressed(ControllingPlayer.Value) : Input.IsSelectPressed();
                bool inputEscape = ControllingPlayer.HasValue ? Input.IsBackPressed(ControllingPlayer.Value) : Input.IsBackPressed();
                bool inputUp = Input.IsUpPressed();
                bool inputDown = Input.IsDownPressed();

                // Cycle state
                if (inputEscape) {
                    if (DisplayState == DisplayState.Screenshots) {
                        DisplayState = DisplayState.Detail;
                    }
                    else if (DisplayState == DisplayState.Detail) {
                        DisplayState = DisplayState.Main;
                        // Returning to Main moves the list up one row of ButtonHeight +
                        // ButtonSpacing per selected index (3 * 122 = 366 pixels at index 3 with
                        // defaults). The list then eases back toward its target.
                        Position = new Vector2(TargPosition.X, TargPosition.Y - (this.ButtonHeight + ButtonSpacing) * SelectedIndex);
                    }
                    else {
                        DisplayState = DisplayState.Closed;
                        if (OnClose != null) OnClose(this, EventArgs.Empty);
                    }
                }
                else if (inputEnter) {
                    if (DisplayState == DisplayState.Main) {
                        DisplayState = DisplayState.Detail;
                        // Restarts the screenshot cycle at the first one, or sets -1 if the ad has
                        // none, which also blocks entering Screenshots.
                        SsIx = (Ads[SelectedIndex].GetScreenCount() > 0) ? 0 : -1;
                        ssNext = ScreenshotTime;
                    }
                    else if (DisplayState == DisplayState.Detail && SsIx >= 0) {
                        DisplayState = DisplayState.Screenshots;
                    }
                }
                else if (inputUp && DisplayState == DisplayState.Main) {
                    // Up and down wrap around the ends of the list and act only in Main.
                    SelectedIndex = (SelectedIndex == 0) ? Ads.Length-1 : SelectedIndex-1;
                }
                else if (inputDown && DisplayState == DisplayState.Main) {
                    SelectedIndex = (SelectedIndex == Ads.Length-1) ? 0 : SelectedIndex+1;
                }// Wouldn't make sense to just have arrow navigation be allowed in the detail views,
                // the player should go back first... so that they can see everything.
                

                TargPosition = new Vector2(BorderWidth, ButtonSpacing + ((Banner != null)? BannerHeight : 0));
                // Rows after the first that fit below the list top, with room left for the taller
                // selected row, less one. With defaults and a banner: (720 - 162 - 60) / 122 =
                // 4.08, truncated to 4, minus 1 gives 3.
                int displayed = (int)((ScreenSize.Y - TargPosition.Y - (ButtonSelectHeight - ButtonHeight)) / (ButtonHeight + ButtonSpacing)) - 1;

                // When the list doesn't fit, the selected entry's slot slides from the top row
                // down to row displayed as SelectedIndex goes from 0 to the last index. Example
                // with 6 ads at index 5: lerp gives 162 + 3 * 122 = 528, and subtracting 5 * 122
                // gives -82.
                if (displayed < Ads.Length) {
                    TargPosition.Y = MathHelper.Lerp(TargPosition.Y, TargPosition.Y + displayed * (ButtonHeight + ButtonSpacing), SelectedIndex / ((float)Ads.Length - 1));
                    TargPosition.Y -= (this.ButtonHeight + ButtonSpacing) * SelectedIndex;
                }
                Position.X = BorderWidth;
                // Step per Update is ScreenSize.Y / 90 pixels, 8 at 720 high, regardless of
                // elapsed time.
                if (Position.Y < TargPosition.Y) Position.Y = (float)Math.Min(TargPosition.Y, Position.Y + .01666666666666666666666666666667f * ScreenSize.Y * .6666666666666666666666666666667f);
                else if (Position.Y > TargPosition.Y) Position.Y = (float)Math.Max(TargPosition.Y, Position.Y - .01666666666666666666666666666667f * ScreenSize.Y * .6666666666666666666666666666667f);

                for (int i = 0; i < Ads.Length; i++) {
                    // The selected entry grows to ButtonSelectHeight in Main, and in Detail and
                    // Screenshots to all space below the banner less two spacings (720 - 160 - 4 =
                    // 556 with defaults).
                    float targetHeight = ButtonHeight;
                    if (i == SelectedIndex) {
                        targetHeight = ButtonSelectHeight;
                        if (DisplayState == DisplayState.Detail || DisplayState == DisplayState.Screenshots) {
                            targetHeight = ScreenSize.Y - ((Banner != null)? BannerHeight : 0) - ButtonSpacing * 2;
                        }
                    }
                    // Heights move by ScreenSize.Y * 0.714 per second of game time, about 514
                    // pixels per second at 720 high, and stop exactly at the target.
                    if (AdHeights[i] < targetHeight) AdHeights[i] = (float)Math.Min(targetHeight, AdHeights[i] + gameTime.ElapsedGameTime.TotalSeconds * ScreenSize.Y * .7142857264499277);
                    else if (AdHeights[i] > targetHeight) AdHeights[i] = (float)Math.Max(targetHeight, AdHeights[i] - gameTime.ElapsedGameTime.TotalSeconds * ScreenSize.Y * .7142857264499277);
                }

                // The timer runs in every open view. On expiry SsIx advances modulo the selected
                // ad's screenshot count, or becomes -1 when it has none.
                ssNext -= gameTime.ElapsedGameTime;
                if (ssNext < TimeSpan.Zero) {
                    ssNext = ScreenshotTime;
                    if (Ads[SelectedIndex].GetScreenCount() > 0)
                        SsIx = (SsIx + 1) % Ads[SelectedIndex].GetScreenCount();
                    else
                        SsIx = -1;
                }
            }
        }

        public override void Draw(GameTime gameTime) {
            base.Draw(gameTime);
            // Returns before Spb.Begin, so no batch is left open.
            if (DisplayState == DisplayState.Closed) return;
            Spb.Begin();
            switch (DisplayState) {
                case DisplayState.Main:
                    DrawBackground();
                    // The banner is drawn after the list so it covers entries scrolled up behind
                    // it.
                    DrawAdList();
                    DrawBanner();
                    break;
                case DisplayState.Detail:
                    DrawBackground();
                    DrawBanner();
                    DrawAdFull();
                    break;
                case DisplayState.Screenshots:
                    DrawBackground();
                    DrawScreenshot();
                    break;
                default:
                    throw new Exception("Unknown DisplayState: " + DisplayState);
            }
            Spb.End();
        }

        /// <summary>
        /// Side margin: 7% of the width from 1280 pixels up (89.6 at 1280), 4% from 480, else 5
        /// pixels.
        /// </summary>
        float BorderWidth { get {
                return (ScreenSize.X >= 1280)? ScreenSize.X * .07f : ((ScreenSize.X >= 480)? ScreenSize.X * .04f : 5);
            } }

        protected override void LoadContent() {
            base.LoadContent();
            // Runs from both the constructor and the framework's Initialize; this check makes the
            // second call do nothing.
            if (Spb != null) return;
            Spb = new SpriteBatch(Game.GraphicsDevice);
            Pixel = new Texture2D(Game.GraphicsDevice, 1, 1);
            Pixel.SetData(new Color[] { Color.White });
            ApplyColors();
        }

        void DrawBackground() {
            Spb.Draw(Pixel, new Rectangle(0, 0, ScreenSize.X, ScreenSize.Y), Background);
        }

        void DrawBanner() {
            if (Banner != null && BannerHeight > 0)
                Spb.Draw(Banner, new Rectangle(0, 0, ScreenSize.X, BannerHeight), Color.White);
        }

        void DrawAdList() {
            Vector2 Pos = Position;
            // Walks down from Position and stops at the bottom of ScreenSize. Each rectangle
            // starts ButtonSpacing below the previous bottom plus the ButtonSpacing added here, so
            // entries are two spacings apart.
            for (int i = 0; i < Ads.Length && Pos.Y < ScreenSize.Y; i++, Pos.Y += ButtonSpacing)
                if (i == SelectedIndex) DrawAdSel(i, ref Pos);
                else DrawAdDesel(i, ref Pos);
        }

        void DrawAdDesel(int ix, ref Vector2 pos) {
            Rectangle rec = new Rectangle((int)pos.X, (int)pos.Y + ButtonSpacing, (int)(ScreenSize.X - BorderWidth * 2), (int)AdHeights[ix]);
            pos.Y = rec.Bottom;
            DrawButtonBase(rec, Ads[ix]);
        }
        void DrawAdSel(int ix, ref Vector2 pos) {
            Rectangle rec = new Rectangle((int)pos.X, (int)pos.Y + ButtonSpacing, (int)(ScreenSize.X - BorderWidth * 2), (int)AdHeights[ix]);
            pos.Y = rec.Bottom;
            DrawButtonBase(rec, Ads[ix]);
            // The selector square sits half its size in from the left edge, rounded up (13 for
            // 25), centred vertically.
            int selX = rec.X + SelectorSize / 2 + (SelectorSize % 2);
            int selY = rec.Y + rec.Height / 2 - SelectorSize / 2;
            DrawBorderedRect(new Rectangle(selX, selY, SelectorSize, SelectorSize),
                Pixel, Selector, SelectorBorder, ButtonBorderWidth);
            // Short text starts right of the selector and box image and below the scaled title,
            // e.g. 25 * 4 + (180 - 12) * BoxAspect + 3 pixels in.
            int xShift = (int)(SelectorSize * 4 + (ButtonSelectHeight - ButtonBorderWidth * 4) * Ads[ix].BoxAspect + ButtonBorderWidth);
            int yShift = (int)(Font.MeasureString(Ads[ix].Title).Y * FontScaleTitle + ButtonBorderWidth * 2);
            Rectangle textrec = new Rectangle(rec.X + xShift, rec.Y + yShift, rec.Width - xShift - ButtonBorderWidth, rec.Height - yShift - ButtonBorderWidth);
            Spb.DrawTextBox(Font, Ads[ix].ShortDescription, textrec, ShortOptions);
        }
        void DrawAdFull() {
            UnAd ad = Ads[SelectedIndex];
            int banner = (Banner == null)? 0 : BannerHeight;
            // Height is the eased AdHeights value capped at the space below the banner.
            Rectangle rec = new Rectangle((int)BorderWidth, banner + ButtonSpacing, ScreenSize.X - (int)(BorderWidth * 2), (int)Math.Min(ScreenSize.Y - banner - ButtonSpacing * 2, AdHeights[SelectedIndex]));
            DrawButtonBase(rec, ad);
            // The text area starts ButtonHeight + 8 below the top, and its height shrinks by
            // ButtonHeight + 10, floored at zero.
            Rectangle xywh = new Rectangle(rec.X, rec.Y + ButtonHeight + 8, rec.Width, rec.Height);
            xywh.Height = Math.Max(0, xywh.Height - ButtonHeight - 10);
            // The left half holds the inset long description and the right half the current
            // screenshot.
            Rectangle textrec = new Rectangle(xywh.X, xywh.Y, xywh.Width / 2, xywh.Height);
            Rectangle text = textrec;
            text.X += (int)(ButtonBorderWidth * 2);
            text.Width -= (int)(ButtonBorderWidth * 2.5);
            Spb.DrawTextBox(Font, ad.LongDescription, text, LongOptions);
            if (SsIx >= 0) {
                textrec.X += textrec.Width;
                textrec.Width -= (int)(ButtonBorderWidth * 1.5);
                // Caps the screenshot height at width * ScreenshotAspect.
                textrec.Height = Math.Min(textrec.Height, (int)(textrec.Width * ScreenshotAspect));
                Spb.Draw(ad.GetScreen(SsIx), textrec, Color.White);
            }
        }

        void DrawButtonBase(Rectangle bounds, UnAd ad) {
            DrawBorderedRect(bounds, ButtonGradient, Color.White, ButtonBorder, ButtonBorderWidth);
            // Box image height is ButtonHeight in Detail and ButtonSelectHeight less four borders
            // elsewhere, clamped to the button's height less four borders. A 120-high entry with
            // defaults gets min(108, 168) = 108, and the width is that times BoxAspect.
            int h = ((DisplayState == DisplayState.Detail)? ButtonHeight : ButtonSelectHeight - ButtonBorderWidth * 4);
            h = Math.Min(bounds.Height - ButtonBorderWidth * 4, h);
            int w = (int)(h * ad.BoxAspect);
            bounds = new Rectangle(bounds.X + SelectorSize * 2 + ButtonBorderWidth, bounds.Y + ButtonBorderWidth * 2, w, h);
            Spb.Draw(ad.GetBox(), bounds, Color.White);
            Vector2 pos = new Vector2(bounds.X + w + SelectorSize * 2, bounds.Y);
            Spb.DrawString(Font, ad.Title, pos, TitleText, 0, Vector2.Zero, FontScaleTitle, SpriteEffects.None, 0);
        }
        /// <summary>
        /// Fills bounds with the tinted background, then paints four border strips of the given
        /// width inside its edges.
        /// </summary>
        void DrawBorderedRect(Rectangle bounds, Texture2D background, Color bgColor, Color borderColor, int width) {
            Spb.Draw(background, bounds, bgColor);
            Spb.Draw(Pixel, new Rectangle(bounds.X, bounds.Y, bounds.Width, width), borderColor);
            Spb.Draw(Pixel, new Rectangle(bounds.X, bounds.Y, width, bounds.Height), borderColor);
            Spb.Draw(Pixel, new Rectangle(bounds.X, bounds.Y + bounds.Height - width, bounds.Width, width), borderColor);
            Spb.Draw(Pixel, new Rectangle(bounds.X + bounds.Width - width, bounds.Y, width, bounds.Height), borderColor);
        }
        /// <summary>
        /// Only reached in Screenshots, which is entered with SsIx &gt;= 0; the timer then keeps
        /// SsIx below the selected ad's screenshot count.
        /// </summary>
        void DrawScreenshot() {
            UnAd ad = Ads[SelectedIndex];
            Spb.Draw(ad.GetScreen(SsIx), new Rectangle(0, 0, ScreenSize.X, ScreenSize.Y), Color.White);
        }
    }
}
