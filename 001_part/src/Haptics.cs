using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

/// <summary>
/// Short vibration pulses on the gamepads. Initialize(Game) is called once at start-up and adds the
/// component that stops each pulse when its time is up.
/// </summary>
static class Haptics
{
	static readonly TimeSpan PulseLength = TimeSpan.FromMilliseconds(150);
	static readonly TimeSpan[] remaining = new TimeSpan[4];

	public static void Initialize(Game game)
	{
		game.Components.Add(new PulseTimer(game));
	}

	public static void Pulse(PlayerIndex player)
	{
		GamePad.SetVibration(player, 0.5f, 0.5f);
		remaining[(int)player] = PulseLength;
	}

	sealed class PulseTimer : GameComponent
	{
		public PulseTimer(Game game)
			: base(game)
		{
		}

		public override void Update(GameTime gameTime)
		{
			for (int i = 0; i < 4; i++)
			{
				if (remaining[i] <= TimeSpan.Zero)
					continue;
				remaining[i] -= gameTime.ElapsedGameTime;
				if (remaining[i] <= TimeSpan.Zero)
					GamePad.SetVibration((PlayerIndex)i, 0f, 0f);
			}
			base.Update(gameTime);
		}
	}
}
