using System;
using Xunit;

namespace StickRun.Tests
{
    /// <summary>
    /// Loading a level from its scene, and health as the loaded fighters carry it.
    /// </summary>
    [Collection("Game")]
    public class HealthTests : IDisposable
    {
        readonly FixedStepGame m_game = new FixedStepGame();

        public HealthTests()
        {
            m_game.startLevel(195);
        }

        public void Dispose()
        {
            m_game.Dispose();
        }

        [Fact]
        public void LoadingALevelBuildsTheSceneAndStartsTheGame()
        {
            GameObjectManager objects = m_game.Resource.getGameObjectManager();
            Assert.Equal("game", m_game.state());
            Assert.Equal(4, objects.getObjectsByTypeAndTagName("node", "dm_spawn").Count);
            Assert.NotNull(objects.getObjectByTypeName("ground"));
            Assert.Equal(2, objects.getObjectsByComponentName("spawn_item").Count);
            Assert.Equal(4, m_game.players().Count);
            Assert.All(m_game.players(), p => Assert.NotNull(p.getControllingObject()));
        }

        [Fact]
        public void DamageKillsOnceAndCreditsOnlyAnotherPlayer()
        {
            ComponentHumanPlayer killer = m_game.player(0), victim = m_game.player(1);
            GameObject body = victim.getControllingObject();
            ComponentHealth health = (ComponentHealth)body.getComponent("health");
            health.setHealth(100);

            body.sendMessage(new MessageDamage(30, killer));
            Assert.Equal(70, health.getHealth());
            Assert.Equal(70, victim.getHumanoidHealth());
            Assert.False(body.isMarkedForDelete());

            body.sendMessage(new MessageDamage(80, killer));
            body.sendMessage(new MessageDamage(80, killer));
            Assert.True(body.isMarkedForDelete());
            Assert.True(victim.isDead());
            Assert.Null(victim.getControllingObject());
            Assert.Equal(4, victim.getLives());
            Assert.Equal(1, killer.getScore());

            // No credit for damage from nobody, or from the victim's own player.
            GameObject second = m_game.player(2).getControllingObject();
            second.sendMessage(new MessageDamage(1000, null));
            GameObject third = m_game.player(3).getControllingObject();
            third.sendMessage(new MessageDamage(1000, m_game.player(3)));
            Assert.True(second.isMarkedForDelete() && third.isMarkedForDelete());
            Assert.Equal(0, m_game.player(2).getScore() + m_game.player(3).getScore());
            Assert.Equal(1, killer.getScore());
        }
    }
}
