using System;
using Microsoft.Xna.Framework;

public sealed partial class CountdownScreen
{
    private sealed partial class Racer
    {
        /// <summary>
        /// Side of the racer, true for the left one.
        /// </summary>
        private bool IsLeft()
        {
            return isLeft;
        }

        private void SetLeft(bool left)
        {
            isLeft = left;
        }

        /// <summary>
        /// Direction the racer drifts.
        /// </summary>
        private void SetDirection(DriftDirection value)
        {
            direction = value;
        }

        /// <summary>
        /// Laps played so far; the racer drifts faster with each.
        /// </summary>
        private void SetLaps(int lapCount)
        {
            laps = lapCount;
        }

        /// <summary>
        /// Drifts the racer away from where it is steered, turning to a new direction
        /// (picked by TurnWeights) after a random time between MinTurnTime and MaxTurnTime.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            turnTimer -= gameTime.ElapsedGameTime;
            if (turnTimer <= TimeSpan.Zero)
            {
                turnTimer = TimeSpan.FromMilliseconds(MathHelper.Lerp((float)MinTurnTime.TotalMilliseconds,
                    (float)MaxTurnTime.TotalMilliseconds, (float)MainGame.Instance.Random.NextDouble()));

                float pick = (float)MainGame.Instance.Random.NextDouble();
                int i = 0;
                while (i < TurnWeights.Length - 1 && pick >= TurnWeights[i])
                {
                    pick -= TurnWeights[i];
                    i++;
                }
                this.SetDirection((DriftDirection)(i + 1));
            }

            Vector2 drift = Vector2.Zero;
            switch (direction)
            {
                case DriftDirection.Up: drift = -Vector2.UnitY; break;
                case DriftDirection.Down: drift = Vector2.UnitY; break;
                case DriftDirection.Left: drift = -Vector2.UnitX; break;
                case DriftDirection.Right: drift = Vector2.UnitX; break;
            }

            Position += drift * (40 + 5 * laps) * (float)gameTime.ElapsedGameTime.TotalSeconds;
        }
    }
}
