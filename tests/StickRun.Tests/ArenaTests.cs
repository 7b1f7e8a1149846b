using System;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using Xunit;

namespace StickRun.Tests
{
    /// <summary>
    /// What the arena holds besides the fighters: explosions, pickups and deathmatch 2's sentry.
    /// </summary>
    [Collection("Game")]
    public class ArenaTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own game; the shared collection keeps these tests from running in
        /// parallel, since static state such as the played-sound list is shared.
        /// </summary>
        readonly FixedStepGame m_game = new FixedStepGame();

        public void Dispose()
        {
            m_game.Dispose();
        }

        GameObjectManager objects()
        {
            return m_game.Resource.getGameObjectManager();
        }

        static Vector3 position(GameObject gameObject)
        {
            return ((ComponentPosition)gameObject.getComponent("position")).getPosition();
        }

        /// <summary>The computer players let go of their controls and stand still, so only the test acts.</summary>
        void holdComputerPlayers()
        {
            // Players 1 to 3; player 0 is left to the test.
            for (int pad = 1; pad < 4; pad++)
            {
                GameObject fighter = m_game.player(pad).getControllingObject();
                ((ComponentHumanAI)fighter.getComponent("human_ai")).setActive(false, pad);
                fighter.sendMessage(new MessageControlInfo(new AIControl(), -1, 0));
            }
        }

        [Fact]
        public void ARocketExplodesPushingAndDamagingLessFurtherAwayWithParticlesAndSound()
        {
            // 195 gives deathmatch 1, and 235 gives deathmatch 2.
            m_game.startLevel(195);
            m_game.step(1);
            holdComputerPlayers();
            GameObject near = m_game.player(1).getControllingObject(), far = m_game.player(2).getControllingObject();
            ComponentHealth nearHealth = (ComponentHealth)near.getComponent("health"), farHealth = (ComponentHealth)far.getComponent("health");
            // Health is high enough that the blast can kill neither fighter and hide the
            // difference in damage.
            nearHealth.setHealth(1000);
            farHealth.setHealth(1000);
            // Two fighters on top of deathmatch 1's middle block, and a rocket flying at the first.
            near.sendMessage(new MessageTeleport(new Vector3(-4, 5, 0), 0));
            far.sendMessage(new MessageTeleport(new Vector3(0, 5, 0), 0));
            m_game.step(0.2);

            GameObject rocket = objects().addObject("objects/rocket.object");
            // At x=-8 the rocket is 4 units from near and 8 from far; angle 0 sends it toward +X,
            // into near first.
            rocket.sendMessage(new MessageTeleport(new Vector3(-8, 5, 0), 0));
            rocket.sendMessage(new MessageSetAngle(0));
            // Counted now so particles from the explosion show as an increase.
            int lines = m_game.Page.LayoutRoot.Children.Count(e => e is System.Windows.Shapes.Line);
            // Empties the played list so only the flight and the blast are checked.
            MediaElement.TakePlayed();
            for (int i = 0; i < 30 && !rocket.isMarkedForDelete(); i++)
            {
                m_game.step(FixedStepGame.Dt);
            }

            Assert.True(rocket.isMarkedForDelete());
            Assert.True(1000 - nearHealth.getHealth() > 1000 - farHealth.getHealth());
            // Far took between 1 and 49 damage: 1000 minus 49 is 951.
            Assert.InRange(farHealth.getHealth(), 951, 999);
            // Far stands right of the blast, so a positive X velocity means it was pushed away.
            Assert.True(((ComponentHumanoidPhysics)far.getComponent("humanoid_physics")).getBody().GetLinearVelocity().X > 0, "pushed away");
            Assert.Contains("data/explosion.wav", MediaElement.TakePlayed());
            // One more step before counting; the particle lines show on the frame after the
            // explosion.
            m_game.step(FixedStepGame.Dt);
            Assert.True(m_game.Page.LayoutRoot.Children.Count(e => e is System.Windows.Shapes.Line) > lines, "particles");
        }

        [Fact]
        public void ItemSpawnersKeepOnePickupThatHealsOrUnlocksAndTheNextFollowsLater()
        {
            m_game.startLevel(195);
            m_game.step(1);
            holdComputerPlayers();
            // The first item spawner's spot; a pickup within radius 1 of it is the one it holds.
            Vector3 spot = position(objects().getObjectsByComponentName("spawn_item")[0]);
            GameObjectFinderRadius near = new GameObjectFinderRadius(1);
            near.setPosition(spot);
            // Only type names starting with pickup_, so fighters near the spot are ignored.
            Func<GameObject> pickup = () => objects().getObjectsByConstraint(near).Find(o => o.getTypeName().StartsWith("pickup_"));
            bool healed = false, unlocked = false;
            // Rounds go on until both a health and a weapon pickup have been seen, up to 30.
            for (int round = 0; round < 30 && !(healed && unlocked); round++)
            {
                GameObject item = pickup();
                Assert.NotNull(item);
                // Its picture turns about its centre.
                System.Windows.Shapes.Rectangle picture = (System.Windows.Shapes.Rectangle)FixedStepGame.field(item.getComponent("sprite"), "m_texture");
                // 0.5,0.5 is the centre in relative units.
                Assert.Equal(new System.Windows.Point(0.5, 0.5), picture.RenderTransformOrigin);
                GameObject fighter = m_game.player(0).getControllingObject();
                Vector3 home = position(fighter);
                ComponentHealth health = (ComponentHealth)fighter.getComponent("health");
                // Damage leaves exactly 60 health, so a heal shows as a rise to 100: at 75 it
                // takes 15.
                fighter.sendMessage(new MessageDamage(health.getHealth() - 60, null));
                fighter.sendMessage(new MessageTeleport(spot, 0));
                m_game.step(0.1);
                Assert.True(item.isMarkedForDelete());
                // Sent back so it does not stand on the spot and take the next pickup at once.
                fighter.sendMessage(new MessageTeleport(home, 0));
                if (item.getTypeName() == "pickup_health")
                {
                    Assert.Equal(100, health.getHealth());
                    m_game.step(FixedStepGame.Dt);
                    // The HUD bar is 10 high, in the player's colour, and as wide as the health.
                    Assert.Contains(m_game.Page.LayoutRoot.Children, e => e is System.Windows.Shapes.Rectangle bar && bar.Height == 10
                        && ((System.Windows.Media.SolidColorBrush)bar.Fill).Color.Equals(m_game.player(0).getColor()) && bar.Width == health.getHealth());
                    healed = true;
                }
                else
                {
                    // Maps a pickup type to its weapon by index: pickup_grenade gives
                    // grenade_launcher; an unlisted type gives index -1 and throws, failing the
                    // test.
                    string weapon = new[] { "rocket_launcher", "grenade_launcher", "shotgun" }[Array.IndexOf(new[] { "pickup_rocket", "pickup_grenade", "pickup_shotgun" }, item.getTypeName())];
                    Assert.True(((ComponentWeaponSelect)fighter.getComponent("weapon_select")).hasPickedUp(weapon));
                    unlocked = true;
                }

                // waited starts at 3.9: the 0.1 s of the pickup step plus these 3.8; the spot must
                // still be empty here.
                m_game.step(3.8);
                Assert.Null(pickup());
                double waited = 3.9;
                // The next pickup must appear by 10.1 s after the pickup.
                for (; pickup() == null && waited < 10.1; waited += FixedStepGame.Dt)
                {
                    m_game.step(FixedStepGame.Dt);
                }
                Assert.NotNull(pickup());
            }
            Assert.True(healed && unlocked);
        }

        [Fact]
        public void AComputerPlayerWithoutAShotgunHeadsForAShotgunPickup()
        {
            m_game.startLevel(195);
            holdComputerPlayers();
            GameObject fighter = m_game.player(1).getControllingObject();
            ComponentHumanAI ai = (ComponentHumanAI)fighter.getComponent("human_ai");
            ((ComponentHealth)fighter.getComponent("health")).setHealth(100);
            GameObject shotgun = objects().addObject("objects/p_shotgun.object");
            // 1.8 units from the fighter on the side toward x=0: a fighter at x=5 gets the shotgun
            // at 3.2; at x=0 Sign is 0 and it lands on the fighter.
            shotgun.sendMessage(new MessageTeleport(position(fighter) - new Vector3(Math.Sign(position(fighter).X) * 1.8f, 0, 0), 0));
            // Woken as a new one, it picks its target on its next update.
            typeof(ComponentHumanAI).GetField("m_aiFrame", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ai, null);
            ai.setActive(true, 1);
            m_game.step(FixedStepGame.Dt);
            Assert.Same(shotgun, FixedStepGame.field(ai, "m_target"));
        }

        [Fact]
        public void Deathmatch2SpawnerBringsASentryThatFires()
        {
            m_game.startLevel(235);
            GameObject sentry = null;
            // Waits up to 15 s of game time for the spawner to add it.
            for (double t = 0; sentry == null && t < 15; t += FixedStepGame.Dt)
            {
                m_game.step(FixedStepGame.Dt);
                // The first object with an ai_humanoid component is taken as the sentry.
                sentry = objects().getObjectByComponentName("ai_humanoid");
            }
            Assert.NotNull(sentry);

            // Its shots carry its team, 0, which no fighter has.
            for (double t = 0; t < 30; t += FixedStepGame.Dt)
            {
                m_game.step(FixedStepGame.Dt);
                if (objects().getObjectsByComponentName("projectile").Exists(p => ((ComponentTeam)p.getComponent("team")).getTeam() == 0))
                {
                    return;
                }
            }
            Assert.Fail("the sentry never fired");
        }
    }
}
