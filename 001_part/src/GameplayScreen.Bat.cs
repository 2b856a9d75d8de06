using System;
using Microsoft.Xna.Framework;

sealed partial class GameplayScreen
{
	sealed partial class Bat
	{
		// Half the height of the judge line: it narrows in later lanes
		public int Thickness()
		{
			return 40 - Lane;
		}

		// On the judge line
		public bool Good
		{
			get { return Math.Abs(Position.Y - MainGame.Instance.GetHeight() / 2) <= Thickness(); }
		}

		public void SetState(BatState state)
		{
			m_dsFlaring = state;
		}

		public void Update(GameTime gameTime, Vector2 other)
		{
			// A flare (picked by QualityThresholds) pushes the bat for FlareRange, then none comes for FlareCooldown
			m_tsFlare -= gameTime.ElapsedGameTime;
			if (m_tsFlare <= TimeSpan.Zero)
			{
				if (m_dsFlaring == BatState.None)
				{
					float pick = (float)MainGame.Instance.Random.NextDouble();
					int i = 0;
					while (i < QualityThresholds.Length - 1 && pick >= QualityThresholds[i])
					{
						pick -= QualityThresholds[i];
						i++;
					}
					SetState((BatState)(i + 1));
					m_tsFlare = FlareRange;
				}
				else
				{
					SetState(BatState.None);
					m_tsFlare = FlareCooldown;
				}
			}

			Vector2 push = Vector2.Zero;
			switch (m_dsFlaring)
			{
				case BatState.Up: push = -Vector2.UnitY; break;
				case BatState.Down: push = Vector2.UnitY; break;
				case BatState.Back: push = -Vector2.UnitX; break;
				case BatState.Forward: push = Vector2.UnitX; break;
			}
			Position += push * (150 + Lane * 10) * (float)gameTime.ElapsedGameTime.TotalSeconds;

			// A stride is never longer than 325
			Vector2 stride = Position - other;
			if (stride.Length() > 325)
				Position = other + Vector2.Normalize(stride) * 325;
		}
	}
}
