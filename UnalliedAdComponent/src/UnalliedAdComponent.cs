/*
 * Describes games to advertise and loads each game's art lazily from a ContentManager. Static rows
 * in Ads hold each game's title, asset-name prefix and descriptions. The getters load art on first
 * use and cache it in private fields, so callers never need to call a load method first. Box art
 * is one asset, while screenshots are probed by index until a load fails.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;

namespace UnalliedAdComponent
{
  public enum DisplayState { Main, Detail, Screenshots, Closed }
  public enum TextAlignments { Left, Right, Center }
  
  public class UnAd
  {
    public readonly ContentManager Content;
    public readonly string Title;
    /// <summary>
    /// Asset names are this prefix plus a suffix: with prefix "ohsnap", box art is "ohsnapbox" and
    /// screenshots are "ohsnap0", "ohsnap1" and so on.
    /// </summary>
    public readonly string ContentPrefix;
    /// <summary>
    /// Null means not loaded yet, and the getters use that as their cue to load.
    /// </summary>
    private Texture2D BoxArt = null;
    /// <summary>
    /// Stays null until the first probe and then holds an array, even an empty one, so the probe
    /// runs at most once.
    /// </summary>
    private Texture2D[] Screens = null;
    public float BoxAspect = 0.7083333f;

    public readonly string ShortDescription;
    public readonly string LongDescription;

    public UnAd(ContentManager content, string title, string contentPrefix, string shortDesc, string longDesc)
    {
      Content = content;
      Title = title;
      ContentPrefix = contentPrefix;
      ShortDescription = shortDesc;
      LongDescription = longDesc;
    }

    /// <summary>
    /// Each row lists title, content prefix, short description and long description, in the same
    /// order as the constructor's parameters after the ContentManager.
    /// </summary>
    public static readonly string[][] Ads = new string[][]{
      /*Format: New game, New line*/
      /*Title        Content     Short desc        Long desc      */
      new string[] { "3D-struction", "_3D-", "3D-struction brings eye-popping 3D graphics to a revamped classic game. Get your glasses.", "Supporting 3D-TV, Anaglyph (Red/Cyan and Green/Magenta), and even Cross-Eyed 3D modes, this game is designed to pop! See through many layers of blocks as you clear 35 finely-crafted puzzles, alone or with a friend. Each level is a new challenge as you work to earn the maximum of 4 Stars of Commendation, so work quickly and create combos to earn your way to the top High Score!" },
      new string[] { "Snowball Showdown", "snowshow", "In Snowball Showdown, don your mittens for intense 2D combat on 5 maps with 6 winter weapons!", "Snowball Showdown pits you against friends and the world! A charming top-down multiplayer shooter that provides the excitement of a snowball fight no matter what the weather is like outside! With Quick and Private game modes, Xbox LIVE play and multiplayer splitscreen, this is the \"coolest\" shooter around. At just 80 MSP, Snowball Showdown is also one of the best values in competitive gaming!" },
      new string[] { "Drinkards", "drinkards", "Drinkards lowers inhibition, may cause chaos, and increases mood.  Please play responsibly.", "Drinkards is the hot new drinking game! Bring your friends, then start drawing cards. The cards dictate who must drink. Try to stay sober though, or you'll quickly start failing the Sobriety Test -- and lowest BAC wins! Up to 30 players can use 1 controller, so invite everyone! This game is for players above the legal drinking age only. Always drink responsibly." },
      new string[] { "Oh Snap!", "ohsnap", "A mind-bending action puzzle game - it's Oh Snap! Just match two colors - it can't be hard, right?", "Oh Snap! All you gotta do is match the same color blocks. Form rectangles of the same color and they disappear and increase your multiplier. Get 1,000,000 points and level up, which changes the play field entirely! Go for a High Score... Oooooohhhh SNAP!"},
      new string[] { "Garrett the Slug", "garrett", "Help Garrett the Slug find his favorite food while avoiding rocks and his own toxic slime trail!", "In Garrett the Slug you control an adorable slug named Garrett. Garrett loves to roam around his patch of grass eating colored pellets, and avoiding rocks. But the forces of metabolism are out to stop him, as the more Garrett eats, the more colored trail he leaves behind - and for unknown reasons Garrett's own slime is toxic to him, so make sure to avoid touching that!" },
      new string[] { "Drinkards Mobile Deck", "dmd", "With Drinkards on Windows Phone 7, you can take the drinking game you love out on the town!", "Drinkards Mobile Deck is the hot Windows Phone 7 app that brings 65+ of the best cards in Drinkards and puts them in your pocket. Now you can play Drinkards when you just don't have an Xbox 360, in a format so convenient that it's always ready to go!  Drinkards Mobile Deck is just a couple bucks on the WP7 Marketplace, so get it today and save your friends from boredom!" },
    };

    public Texture2D GetBox() { if (BoxArt == null) LoadBox(); return BoxArt; }
    public int GetScreenCount() { if (Screens == null) LoadScreens(); return Screens.Length; }
    /// <summary>
    /// The index must be from 0 to GetScreenCount() minus one, or the array access throws.
    /// </summary>
    public Texture2D GetScreen(int index) { if (Screens == null) LoadScreens(); return Screens[index]; }
    public void LoadBox()
    {
      // This early return lets GetBox and outside callers both call it without loading the asset
      // twice.
      if (BoxArt != null) return;
      BoxArt = Content.Load<Texture2D>(ContentPrefix + "box");
    }
    public void LoadScreens()
    {
      if (Screens != null) return;
      var li = new List<Texture2D>();

      // The loop has no upper bound and ends only when a load fails.
      for (int i = 0; ; i++)
      {
        try
        {
          li.Add(Content.Load<Texture2D>(ContentPrefix + i));
        }
        catch { break; }
      }

      // If no screenshot exists, this stores an empty array, so GetScreenCount returns 0 and any
      // GetScreen call throws.
      Screens = li.ToArray();
    }
  }
}
