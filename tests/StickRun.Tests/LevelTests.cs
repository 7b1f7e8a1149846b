using System;
using Xunit;

namespace StickRun.Tests
{
    /// <summary>
    /// Each level is chosen on the main menu and played as the program joins it, with a fixed step,
    /// until a computer player has scored and its victim has respawned: the fight went through
    /// damage, death, score and respawn.
    /// </summary>
    [Collection("Game")]
    public class LevelTests : IDisposable
    {
        readonly FixedStepGame m_game = new FixedStepGame();

        public void Dispose()
        {
            m_game.Dispose();
        }

        [Fact]
        public void Deathmatch1ComputerPlayerScores()
        {
            playUntilComputerScores(195);
        }

        [Fact]
        public void Deathmatch2ComputerPlayerScores()
        {
            playUntilComputerScores(235);
        }

        void playUntilComputerScores(double buttonY)
        {
            m_game.startLevel(buttonY);
            Assert.Equal("game", m_game.state());
            var players = m_game.players();
            Assert.Equal(4, players.Count);

            for (double t = 0; t < 120; t += FixedStepGame.Dt)
            {
                m_game.step(FixedStepGame.Dt);
                if (players.Exists(p => p.getPadIndex() != 0 && p.getScore() >= 1))
                {
                    ComponentHumanPlayer victim = players.Find(p => p.isDead());
                    for (double r = 0; victim.getControllingObject() == null && r < 5; r += FixedStepGame.Dt)
                    {
                        m_game.step(FixedStepGame.Dt);
                    }
                    Assert.NotNull(victim.getControllingObject());
                    return;
                }
            }
            Assert.Fail("no computer player scored in 120 s of play");
        }
    }
}
