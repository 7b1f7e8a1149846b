/*
 * Tests that load a level through a fixed-step game, then check the scene it builds and how
 * fighters carry health. Each test gets a new FixedStepGame with a level already started, and the
 * game is disposed afterwards. One test builds figures from inline XML and reads their drawn lines
 * back through the lines' render transforms. Another sends damage messages straight to a fighter's
 * body and checks health, death, lives and score.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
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
            // As in LevelTests, the argument is a y position on the main menu; 195 is the value
            // used there for Deathmatch 1.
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
            // Right after loading, every one of the four players must already have a body to
            // control.
            Assert.Equal(4, m_game.players().Count);
            Assert.All(m_game.players(), p => Assert.NotNull(p.getControllingObject()));
        }

        /// <summary>
        /// Two parts placed 1 to the right: "upright" runs down from its origin, "turned" runs right
        /// and is turned by 90 degrees about its own origin, so both draw the same line.
        /// </summary>
        [Fact]
        public void ACharacterIsDrawnWithEachPartTurnedAboutItsOwnOriginAndAtItsScale()
        {
            // Builds one part's XML: placed at (1,0), turned by r degrees, with a two-point line
            // from its own origin to the given end.
            Func<string, int, string, string> part = (name, r, end) => "<part><name>" + name + "</name><x>1</x><y>0</y><r>" + r
                + "</r><poly><point><x>0</x><y>0</y></point><point>" + end + "</point></poly></part>";
            // Each call adds a new figure to the live object manager; scale is spliced in as raw
            // XML, and it is empty for the plain figure.
            Func<string, GameObject> figure = scale => m_game.Resource.getGameObjectManager().addObject(new DataNode(XElement.Parse(
                "<figure><component><type>position</type></component><component><type>animate_character</type>" + scale
                + part("upright", 0, "<x>0</x><y>1</y>") + part("turned", 90, "<x>1</x><y>0</y>") + "</component></figure>")));
            GameObject plain = figure(""), scaled = figure("<scale>2</scale>");
            m_game.step(FixedStepGame.Dt);
            Func<GameObject, string, Vector2[]> ends = (gameObject, name) =>
            {
                // The animator sits in a private field, so it is read by reflection through
                // FixedStepGame.field.
                Animator animator = (Animator)FixedStepGame.field(gameObject.getComponent("animate_character"), "m_animationState");
                Line line = animator.getCurrentState(name).m_lineList.Single();
                System.Windows.Media.Matrix m = ((MatrixTransform)line.RenderTransform).Matrix;
                // Applies the WPF matrix by hand in its row-vector form (x' = x·M11 + y·M21 +
                // OffsetX) and rounds to 3 places, so floating error from the 90 degree turn
                // cannot break equality; for "turned", the end (1,0) turned 90 degrees with Y down
                // becomes (0,1), and after the shift of 1 in x both parts are expected at (1,0) to
                // (1,1).
                return new[] { new Vector2((float)line.X1, (float)line.Y1), new Vector2((float)line.X2, (float)line.Y2) }.Select(p => new Vector2(
                    (float)Math.Round(p.X * m.M11 + p.Y * m.M21 + m.OffsetX, 3), (float)Math.Round(p.X * m.M12 + p.Y * m.M22 + m.OffsetY, 3))).ToArray();
            };
            Assert.Equal(ends(plain, "upright"), ends(plain, "turned"));
            Func<Vector2[], float> length = line => (line[1] - line[0]).Length();
            // Scale 2 must double the drawn length from 1 to 2, checked to 3 places.
            Assert.Equal(2 * length(ends(plain, "upright")), length(ends(scaled, "upright")), 3);
        }

        [Fact]
        public void DamageKillsOnceAndCreditsOnlyAnotherPlayer()
        {
            ComponentHumanPlayer killer = m_game.player(0), victim = m_game.player(1);
            GameObject body = victim.getControllingObject();
            ComponentHealth health = (ComponentHealth)body.getComponent("health");
            // Health is forced to 100 so that the hits below have known totals.
            health.setHealth(100);

            body.sendMessage(new MessageDamage(30, killer));
            Assert.Equal(70, health.getHealth());
            // The player's view of health must follow its body's health component.
            Assert.Equal(70, victim.getHumanoidHealth());
            Assert.False(body.isMarkedForDelete());

            // The first 80 takes health from 70 to -10, which is a kill; the second 80 lands on a
            // body that is already dead and must not count another death, so lives read 4 and the
            // killer's score stays at 1.
            body.sendMessage(new MessageDamage(80, killer));
            body.sendMessage(new MessageDamage(80, killer));
            Assert.True(body.isMarkedForDelete());
            Assert.True(victim.isDead());
            // Death takes the body away from its player.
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
            // The earlier kill's credit must be untouched by these uncredited deaths.
            Assert.Equal(1, killer.getScore());
        }
    }
}
