/*
 * Keeps per-gamer progress records in each signed-in gamer's Tag and raises progress counters from
 * game events. For each award it queues a short on-screen message naming the gamers who earned it.
 * Update writes changed records to isolated storage, handles day changes and timed promotions, and
 * ages the message queue. Draw then renders each message sliding and fading in the lower right.
 * The shared high-score store is read once at construction and written back when a loaded level
 * beats the stored one.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

sealed class PresenceTracker : DrawableGameComponent
{
	public readonly SaveData Store;
	
	readonly Session localScoreManager;
	int emitPromoAt;
	readonly List<Message> additions = new List<Message>();
	/// <summary>
	/// While this is positive, new Live sign-ins only get a placeholder tag and queued messages are
	/// not aged. Update counts it down each frame.
	/// </summary>
	TimeSpan premiumPromoTimeout = TimeSpan.FromSeconds(6.334576);
	TimeSpan promoCheckTimer = TimeSpan.Zero;
	/// <summary>
	/// One flag per player index, held true while the status chord is down, so the status message
	/// is queued once per press.
	/// </summary>
	bool[] pointPromoq = new bool[4];
	/// <summary>
	/// Starts at -1, so the first Update never counts as a day change.
	/// </summary>
	int lastDayOfYear = -1;
	bool checkOnlineHiscore = true;
	
	/// <summary>
	/// Frames left before a save pass while the game runs slowly. When not slow, the pass runs
	/// every frame and this stays reset.
	/// </summary>
	int statsCheckt = STATS_CHECK_LEN;

	internal PresenceTracker() : base(MainGame.Instance)
	{
		using(IsolatedStorageFile storage = MainGame.GetStorage())
		{
			// Any failure while reading the save file leaves Store null, and a fresh store is
			// built below.
			try
			{
				if(storage.FileExists(SaveFileName))
				{
					using(IsolatedStorageFileStream file = storage.OpenFile(SaveFileName, FileMode.Open))
					using(BinaryReader reader = new BinaryReader(file))
						Store = new SaveData(reader);
				}
			}
			catch(Exception)
			{
				Store = null;
			}
		}
		
		if(Store == null)
			Store = new SaveData(1, 100000);
		
		Game.Components.Add(localScoreManager = new Session(0, Game));
		
		SignedInGamer.SignedIn += SignedInUpdate;
		SignedInGamer.SignedOut += SignedOutUpdate;
		
		DrawOrder = 1000;
	}
	
	public Session GetMonitor()
	{
		return localScoreManager;
	}
	
	const int STATS_CHECK_LEN = 100;
	
	internal static readonly string SaveFileName = StringLookup.Get(-245419763);
	
	internal static readonly string GamerFileFormat = StringLookup.Get(-245419713);
	
	static readonly SaveSlot[] slotBuffer = new SaveSlot[1];
	
	static readonly Vector2 PROMO_FROM_CENTRED = new Vector2(1080, 750);
	static readonly Vector2 PROMO_TO_CENTRED = new Vector2(1080, 582);
	
	static SpriteFont promoFont = null;
	
	/// <summary>
	/// Queues messages for a round start. Every gamer with a record gains a Coins point. Odd
	/// rounds, signalled by the caller through p, also add a Stars point. A b round grants the
	/// one-time trophy to gamers who lack it.
	/// </summary>
	public void QueueJoinMessages(bool p, bool b)
	{
		StringBuilder sb = new StringBuilder();
		
		foreach(SignedInGamer gamer in Gamer.SignedInGamers)
		{
			ProgressRecord tag = gamer.Tag as ProgressRecord;
			// The counter is compared before it is incremented, so it rises on every call, but a
			// gamer is named only while the old value is below 200. For example, 199 names the
			// gamer and becomes 200, and the next call names nobody.
			if(tag != null && tag.Coins++ < 200)
			{
				sb.Append(tag.Name).Append(StringLookup.Get(-245419731));
				tag.IsActive = true;
			}
		}
		
		// Names are joined with a separator, and the last two characters after the final name are
		// dropped before the award text is added.
		if(sb.Length >= 2)
		{
			sb.Length -= 2;
			additions.Add(new Message(sb.Append(StringLookup.Get(-245419302)).ToString()));
		}
		
		if(p)
		{
			sb.Length = 0;
			foreach(SignedInGamer gamer in Gamer.SignedInGamers)
			{
				ProgressRecord tag = gamer.Tag as ProgressRecord;
				if(tag != null && tag.Stars++ < 100)
				{
					sb.Append(tag.Name).Append(StringLookup.Get(-245419731));
					tag.IsActive = true;
				}
			}
			
			if(sb.Length >= 2)
			{
				sb.Length -= 2;
				additions.Add(new Message(sb.Append(StringLookup.Get(-245419322)).ToString()));
			}
		}
		
		if(b)
		{
			sb.Length = 0;
			foreach(SignedInGamer gamer in Gamer.SignedInGamers)
			{
				ProgressRecord tag = gamer.Tag as ProgressRecord;
				if(tag == null || tag.HasTrophy)
					continue;
				sb.Append(tag.Name).Append(StringLookup.Get(-245419731));
				tag.IsActive = tag.HasTrophy = true;
			}
			
			if(sb.Length >= 2)
			{
				sb.Length -= 2;
				additions.Add(new Message(sb.Append(StringLookup.Get(-245419283)).Append(10).ToString()));
			}
		}
	}

	/// <summary>
	/// Every gamer gains a Gems point each call. The extra builders exist only for pts 0 (Upgrades,
	/// capped at 10) and pts 69 (Badges, capped at 5); for other values they stay null, and their
	/// guards skip them.
	/// </summary>
	public void QueueSlotMessages(int pts)
	{
		StringBuilder listing = new StringBuilder();
		StringBuilder defaultStringBuilder = pts == 0 ? new StringBuilder() : null;
		StringBuilder resetStringBuilder = pts == 69 ? new StringBuilder() : null;
		
		foreach(SignedInGamer q in Gamer.SignedInGamers)
		{
			if(!(q.Tag is ProgressRecord))
				continue;
			ProgressRecord dat = q.Tag as ProgressRecord;
			if(dat.Gems++ < 200)
			{
				listing.Append(dat.Name).Append(StringLookup.Get(-245419731));
				dat.IsActive = true;
			}
			
			if(pts == 0 && dat.Upgrades++ < 10)
			{
				defaultStringBuilder.Append(dat.Name).Append(StringLookup.Get(-245419731));
				dat.IsActive = true;
			}
			
			if(pts == 69 && dat.Badges++ < 5)
			{
				resetStringBuilder.Append(dat.Name).Append(StringLookup.Get(-245419731));
				dat.IsActive = true;
			}
		}
		
		if(listing.Length > 1)
		{
			listing.Length -= 2;
			listing.Append(StringLookup.Get(-245419384));
			additions.Add(new Message(listing.ToString()));
		}
		
		if(defaultStringBuilder != null && defaultStringBuilder.Length > 1)
		{
			defaultStringBuilder.Length -= 2;
			defaultStringBuilder.Append(StringLookup.Get(-245419343)).Append(9);
			additions.Add(new Message(defaultStringBuilder.ToString()));
		}
		
		if(resetStringBuilder != null && resetStringBuilder.Length > 1)
		{
			resetStringBuilder.Length -= 2;
			resetStringBuilder.Append(StringLookup.Get(-245419428));
			additions.Add(new Message(resetStringBuilder.ToString()));
		}
	}

	/// <summary>
	/// Awards the per-answer time points and the group-size bonus first. It then picks a threshold
	/// table by player count: 6 or fewer small, 7–15 medium, more large. A score equal to the first
	/// threshold gets no message.
	/// </summary>
	public void QueueScoreMessages(int score, int[] playerScores)
	{
		int len = playerScores.Length;
		QueuePlayerScoreMessages(playerScores);
		QueueGroupMessages(len);

		int[] thresh;
		if(len <= 6)
			thresh = CountdownScreen.SmallTierLimits;
		else if(len <= 15)
			thresh = CountdownScreen.MediumTierLimits;
		else
			thresh = CountdownScreen.LargeTierLimits;

		if(thresh[0] == score)
			return;

		StringBuilder sb = new StringBuilder();
		foreach(SignedInGamer q in Gamer.SignedInGamers)
		{
			if(!(q.Tag is ProgressRecord))
				continue;
			ProgressRecord p = q.Tag as ProgressRecord;
			
			// The else-if chain gives each gamer at most one of crown, banner or cup per call, and
			// only one they do not already hold.
			if(thresh[1] == score && !p.HasCrown)
			{
				sb.Append(p.Name).Append(StringLookup.Get(-245419731));
				p.HasCrown = p.IsActive = true;
			}
			else if(thresh[2] == score && !p.HasBanner)
			{
				sb.Append(p.Name).Append(StringLookup.Get(-245419731));
				p.HasBanner = p.IsActive = true;
			}
			else if(thresh[3] == score && !p.HasCup)
			{
				sb.Append(p.Name).Append(StringLookup.Get(-245419731));
				p.HasCup = p.IsActive = true;
			}
		}

		if(sb.Length < 2)
			return;
		
		sb.Length -= 2;
		if(thresh[1] == score)
			sb.Append(StringLookup.Get(-245419394)).Append(20);
		
		if(thresh[2] == score)
			sb.Append(StringLookup.Get(-245419424)).Append(50);
		
		if(thresh[3] == score)
			sb.Append(StringLookup.Get(-245419510)).Append(75);
		
		additions.Add(new Message(sb.ToString()));
	}
	
	/// <summary>
	/// Queues a message when no gamer is signed in at that index, or when the gamer has no tag. A
	/// gamer still holding the placeholder tag from a timed-out sign-in is skipped silently.
	/// </summary>
	public void QueueGamerStatus(PlayerIndex who)
	{
		if(Gamer.SignedInGamers[who] == null)
		{
			additions.Add(new Message(StringLookup.Get(-245419470)));
			return;
		}
		
		if(Gamer.SignedInGamers[who].Tag == null)
		{
			additions.Add(new Message(StringLookup.Get(-245419041)));
			return;
		}
		
		if(Gamer.SignedInGamers[who].Tag as string == StringLookup.Get(-245419011))
			return;
		
		ProgressRecord dat = Gamer.SignedInGamers[who].Tag as ProgressRecord;
		additions.Add(new Message(string.Format(StringLookup.Get(-245419029), dat.Name, dat.Level, ProgressRecord.ComputeScore(dat))));
	}
	
	public void QueueFirstTimeGreetings()
	{
		StringBuilder sb = new StringBuilder();
		
		foreach(SignedInGamer gamer in Gamer.SignedInGamers)
		{
			if(!(gamer.Tag is ProgressRecord) || (gamer.Tag as ProgressRecord).HasMedal)
				continue;
			
			sb.Append(gamer.Gamertag).Append(StringLookup.Get(-245419731));
			(gamer.Tag as ProgressRecord).HasMedal = (gamer.Tag as ProgressRecord).IsActive = true;
		}

		if(sb.Length < 2)
			return;

		sb.Length -= 2;
		additions.Add(new Message(sb.Append(StringLookup.Get(-245419077)).Append(30).ToString()));
	}
	
	void QueueGroupMessages(int count)
	{
		if(count < 4)
			return;
		
		StringBuilder sb = new StringBuilder();
		// Groups of 4–6 give 10, 7–10 give 20, and 11 or more give 30. Kills is raised while below
		// 100, so it can pass 100; for example, 90 plus 30 gives 120.
		int bonus = count < 7 ? 10 : count < 11 ? 20 : 30;
		string tier = count < 7 ? StringLookup.Get(-245419179) :
				count < 11 ? StringLookup.Get(-245419176) : StringLookup.Get(-245419092);
		
		foreach(SignedInGamer q in Gamer.SignedInGamers)
		{
			if(!(q.Tag is ProgressRecord))
				continue;
			ProgressRecord p = q.Tag as ProgressRecord;
			if(p.Kills < 100)
			{
				p.Kills += bonus;
				p.IsActive = true;
				sb.Append(p.Name).Append(StringLookup.Get(-245419731));
			}
		}
		
		if(sb.Length > 1)
		{
			sb.Length -= 2;
			additions.Add(new Message(sb.Append(StringLookup.Get(-245419199)).Append(tier).Append(StringLookup.Get(-245419157)).Append(bonus).ToString()));
		}
	}
	
	void QueuePlayerScoreMessages(int[] times)
	{
		List<ProgressRecord> pending = new List<ProgressRecord>(4);
		foreach(SignedInGamer q in Gamer.SignedInGamers)
		{
			if(q.Tag is ProgressRecord && (q.Tag as ProgressRecord).Distance < 300)
				pending.Add(q.Tag as ProgressRecord);
		}
		
		StringBuilder sb = new StringBuilder();
		for(int i = 0; i < times.Length && pending.Count > 0; i++)
		{
			// Fast answers score quadratically more. At 500 ms or less, share is 1 and gives 10
			// points. At 3750 ms, share is 0.5, then 0.25 × 10 = 2.5, which truncates to 2. At
			// 7000 ms or more, it gives 0.
			float share = 1 - MathHelper.Clamp(times[i] - 500, 0, 6500) / 6500f;
			share *= share * 10;
			int pts = (int) share;
			if(pts > 0)
			{
				for(int j = 0; j < pending.Count; j++)
				{
					pending[j].Distance += pts;
					pending[j].IsActive = true;
					sb.Append(pending[j].Name).Append(StringLookup.Get(-245419731));
					// A gamer who reaches 300 leaves the pending list, and j steps back so the
					// next entry is not skipped. The outer loop ends once nobody is pending.
					if(pending[j].Distance >= 300)
						pending.RemoveAt(j--);
				}
				
				sb.Length -= 2;
				sb.Append(StringLookup.Get(-245419162)).Append(i + 1).Append(StringLookup.Get(-245419254)).Append(pts);
				additions.Add(new Message(sb.ToString()));
			}
			sb.Length = 0;
		}
	}
	
	void PlayerStatsPromo()
	{
		StringBuilder sb = new StringBuilder();
		foreach(SignedInGamer q in Gamer.SignedInGamers)
		{
			if(!(q.Tag is ProgressRecord) || (q.Tag as ProgressRecord).HasRibbon)
				continue;
			
			sb.Append(q.Gamertag).Append(StringLookup.Get(-245419731));
			(q.Tag as ProgressRecord).HasRibbon = (q.Tag as ProgressRecord).IsActive = true;
		}
		if(sb.Length < 2)
			return;
		sb.Length -= 2;
		additions.Add(new Message(sb.Append(StringLookup.Get(-245419264)).Append(10).ToString()));
	}
	
	void StatsPromo()
	{
		StringBuilder sb = new StringBuilder();
		foreach(SignedInGamer q in Gamer.SignedInGamers)
		{
			if(!(q.Tag is ProgressRecord))
				continue;
			ProgressRecord p = q.Tag as ProgressRecord;
			if(p.Quests++ < 5)
			{
				sb.Append(q.Gamertag).Append(StringLookup.Get(-245419731));
				(q.Tag as ProgressRecord).IsActive = true;
			}
		}
		if(sb.Length < 2)
			return;
		sb.Length -= 2;
		additions.Add(new Message(sb.Append(StringLookup.Get(-245419227)).Append(10).ToString()));
	}
	
	void SignedInUpdate(object sender, SignedInEventArgs e)
	{
		// Only non-guest Live gamers get records. During the startup timeout the tag is set to a
		// placeholder string, which HandleNewGamer later replaces.
		if(!e.Gamer.IsSignedInToLive || e.Gamer.IsGuest)
			return;
		
		if(premiumPromoTimeout > TimeSpan.Zero)
		{
			e.Gamer.Tag = StringLookup.Get(-245419011);
			return;
		}
		
		LoadProgress(e.Gamer);
		
		if(GetMonitor() != null && !GetMonitor().Enabled)
		{
			// Sync acts on the active player, so this gamer is made active for the call and the
			// previous player is then restored.
			PlayerIndex overrideWith = MainGame.Instance.ActivePlayer;
			MainGame.Instance.ActivePlayer = e.Gamer.PlayerIndex;
			MainGame.SyncActiveGamer(true);
			MainGame.Instance.ActivePlayer = overrideWith;
		}
	}
	
	internal void HandleNewGamer(SignedInGamer sig)
	{
		// Loads a record only for a gamer holding a non-null tag that is not yet a record, which
		// is the placeholder case.
		if(sig.Tag == null || sig.Tag is ProgressRecord)
			return;

		LoadProgress(sig);
	}

	int GetHighscore(string gamertag)
	{
		// Returns -1 when slot 0 has no entry for the gamertag. The lookup goes through the shared
		// one-element slotBuffer.
		int hiscore = -1;
		if(Store.HasValue(0, gamertag))
		{
			Store.FindIndex(0, slotBuffer, gamertag);
			hiscore = slotBuffer[0].GetTrophies();
		}
		return hiscore;
	}
	
	void SignedOutUpdate(object sender, SignedOutEventArgs e)
	{
	}
	
	protected override void LoadContent()
	{
		if(promoFont == null)
			promoFont = Game.Content.Load<SpriteFont>(StringLookup.Get(-245419866));
		
		base.LoadContent();
	}
	
	public override void Update(GameTime gameTime)
	{
		if(checkOnlineHiscore && !MainGame.IsTrial())
		{
			checkOnlineHiscore = false;
			if(premiumPromoTimeout <= TimeSpan.Zero)
				MainGame.SyncActiveGamer(true);
		}
		
		DateTime now = DateTime.Now.ToUniversalTime();
		// When the UTC day changes, every loaded record is rebuilt from storage.
		if(ProgressRecord.DayOfYearOf(now) != lastDayOfYear && lastDayOfYear >= 0)
		{
			using(IsolatedStorageFile storage = MainGame.GetStorage())
			foreach(SignedInGamer q in Gamer.SignedInGamers)
			{
				if(q.Tag != null && q.Tag is ProgressRecord)
					LoadProgress(q);
			}
		}
		
		lastDayOfYear = ProgressRecord.DayOfYearOf(now);
		
		if(!gameTime.IsRunningSlowly || --statsCheckt < 0)
		{
			statsCheckt = STATS_CHECK_LEN;
			foreach(SignedInGamer gamer in Gamer.SignedInGamers)
			{
				if(gamer.Tag != null)
				{
					if(gamer.Tag is ProgressRecord && (gamer.Tag as ProgressRecord).IsActive)
					{
						// Each record flagged active is written to its own gamertag-named file,
						// and the flag is cleared until the next award.
						using(IsolatedStorageFile storage = MainGame.GetStorage())
						using(IsolatedStorageFileStream file = storage.OpenFile(string.Format(GamerFileFormat, gamer.Gamertag), FileMode.Create))
						using(BinaryWriter writer = new BinaryWriter(file))
						{
							(gamer.Tag as ProgressRecord).Save(writer);
							(gamer.Tag as ProgressRecord).IsActive = false;
						}
					}
					
					GamePadState padState = GamePad.GetState(gamer.PlayerIndex);
					KeyboardState keyState = Keyboard.GetState(gamer.PlayerIndex);
					
					if(
						(padState.IsButtonDown(Buttons.LeftShoulder) && padState.IsButtonDown(Buttons.RightShoulder)) ||
						(keyState.IsKeyDown(Keys.Q) && keyState.IsKeyDown(Keys.W))
					)
					{
						if(!pointPromoq[(int) gamer.PlayerIndex])
							QueueGamerStatus(gamer.PlayerIndex);
						pointPromoq[(int) gamer.PlayerIndex] = true;
					}
					else
						pointPromoq[(int) gamer.PlayerIndex] = false;
				}
			}
		}
		
		bool adShowing = false;
		// Checks every component host's screen stack for an ActiveScreen. The ribbon promotion
		// fires after 5 continuous seconds of one being shown and again every 5 seconds after
		// that.
		for(int i = 0; !adShowing && i < Game.Components.Count; i++)
		{
			if(Game.Components[i] is ComponentHost)
			{
				GameScreen[] stack = (Game.Components[i] as ComponentHost).GetComponents();
				for(int j = 0; j < stack.Length && !adShowing; j++)
				{
					if(stack[j] is ActiveScreen)
						adShowing = true;
				}
			}
		}
		
		if(adShowing)
			promoCheckTimer -= gameTime.ElapsedGameTime;
		else
			promoCheckTimer = TimeSpan.FromSeconds(5);
		
		if(promoCheckTimer <= TimeSpan.Zero)
		{
			PlayerStatsPromo();
			promoCheckTimer = TimeSpan.FromSeconds(5);
		}
		
		// emitPromoAt starts at 0, so the first StatsPromo runs when total game time reaches one
		// hour, and then once per hour.
		if(gameTime.TotalGameTime.Hours != emitPromoAt)
		{
			emitPromoAt = gameTime.TotalGameTime.Hours;
			StatsPromo();
		}
		
		if(premiumPromoTimeout <= TimeSpan.Zero)
			skimAdditionsList(gameTime.ElapsedGameTime);
		else
			premiumPromoTimeout -= gameTime.ElapsedGameTime;
		
		base.Update(gameTime);
	}
	
	public override void Draw(GameTime gameTime)
	{
		DisplayPromotions();
		
		base.Draw(gameTime);
	}
	
	void skimAdditionsList(TimeSpan el)
	{
		// At most one expired head message is removed per frame. Aging then stops at the first
		// message still at 5.75 s or more after its decrement, so later messages wait. A new
		// message at 6.8 s holds back those behind it for about 1.05 s, which staggers their
		// appearance.
		if(additions.Count > 0 && additions[0].Lifetime <= TimeSpan.Zero)
			additions.RemoveAt(0);
		
		if(additions.Count < 1)
			return;
		
		for(int i = 0; i < additions.Count; ++i)
		{
			Message scr = additions[i];
			if((scr.Lifetime -= el).TotalSeconds >= 5.75)
				return;
		}
	}
	
	void DisplayPromotions()
	{
		for(int i = 0; i < additions.Count; ++i)
		{
			// t runs from 1 for a new message down to 0. Above 0.75 it fades in as 4(1 − t), it
			// stays fully visible down to 0.1, and it fades out as 10t below that. A message that
			// has not started aging has t = 1 and is therefore invisible.
			float t = (float) (additions[i].Lifetime.TotalSeconds / 6.8);
			Color baseColour = RoundScreen.GetPlayerColor(additions[i].Index % 30);
			float vis = t > 0.75f ? 4 * (1 - t) :
					t > 0.1f ? 1 : 10 * t;

			if(MainGame.IsTrial())
				vis *= 0.6f;
			
			// Subtracting the scaled text size puts the text's bottom-right corner on the lerped
			// point. That point rises from y 750 to 582 as the message ages, and a one-pixel black
			// shadow is drawn first.
			Vector2 pos = promoFont.MeasureString(additions[i].Text) * 0.8f;
			Vector2 off = Vector2.Lerp(PROMO_TO_CENTRED, PROMO_FROM_CENTRED, t);
			MainGame.Instance.GetSpriteBatch().DrawString(promoFont, additions[i].Text, off - pos + Vector2.One, Color.Black * (vis * vis * 0.9f), 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
			MainGame.Instance.GetSpriteBatch().DrawString(promoFont, additions[i].Text, off - pos, baseColour * vis, 0, Vector2.Zero, 0.8f, SpriteEffects.None, 0);
		}
	}
	
	void LoadProgress(SignedInGamer who)
	{
		string id = who.Gamertag;
		
		// The stored score is -1 for a gamertag with no slot, so any loaded level at or above 0 is
		// written to the store below.
		int score = GetHighscore(id);
		
		using(IsolatedStorageFile file = MainGame.GetStorage())
			who.Tag = new ProgressRecord(id, score, file);
		
		if((who.Tag as ProgressRecord).IsDirty)
		{
			additions.Add(new Message(id + StringLookup.Get(-245416765)));
			if((who.Tag as ProgressRecord).HasStreak)
				additions.Add(new Message(id + StringLookup.Get(-245416727)));
		}
		
		QueueGamerStatus(who.PlayerIndex);
		if((who.Tag as ProgressRecord).IsDirty || score < (who.Tag as ProgressRecord).Level)
			Store.SaveToSlot(0, new SaveSlot(id, (who.Tag as ProgressRecord).Level), localScoreManager);
	}
	
	/// <summary>
	/// Each message takes the next value of a static counter, which cycles its colour through 30
	/// player colours. A sound plays when the message is constructed, that is, when it is queued
	/// rather than when it is shown.
	/// </summary>
	sealed class Message
	{
		public readonly string Text;
		public readonly int Index;
		static int nextIndex;
		public TimeSpan Lifetime = TimeSpan.FromSeconds(6.8);
		
		public Message(string text)
		{
			Text = text;
			Index = nextIndex++;
			MainGame.Instance.SoundEffects[StringLookup.Get(-245419760)].Play(0.25f, 0, 0);
		}
	}
}
