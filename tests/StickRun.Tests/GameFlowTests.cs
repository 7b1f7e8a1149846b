using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Xna.Framework;
using StickRun.Host;
using Xunit;

namespace StickRun.Tests
{
    /// <summary>
    /// The flow from the level choice to the end of a match, each played through MainPage's states
    /// as the program joins them.
    /// </summary>
    [Collection("Game")]
    public class GameFlowTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own game; the shared collection keeps these tests from running in
        /// parallel, since static state such as s_set is shared.
        /// </summary>
        readonly FixedStepGame m_game = new FixedStepGame();

        public void Dispose()
        {
            m_game.Dispose();
        }

        static Vector2 position(GameObject gameObject)
        {
            Vector3 p = ((ComponentPosition)gameObject.getComponent("position")).getPosition();
            return new Vector2(p.X, p.Y);
        }

        Vector2 camera()
        {
            Vector3 p = m_game.Resource.getRenderScene().getCamera().m_pos;
            return new Vector2(p.X, p.Y);
        }

        [Fact]
        public void FirstLevelChoiceAsksCameraStyleAndShowsControlsLaterOnesLoadAtOnce()
        {
            // Cleared so this counts as the first level choice and the camera-style screen
            // appears.
            StateSelectCameraStyle.s_set = false;
            // Clicks are in page pixels; 400,195 is the first level's button.
            m_game.click(400, 195);
            Assert.Equal("camera_style", m_game.state());
            // The option at 200,315 leads to camera style on, asserted below.
            m_game.click(200, 315);
            Assert.Equal("view_controls", m_game.state());
            Assert.Contains(m_game.texts(), t => t.StartsWith("Controls:"));
            // 400,415 continues here, on the pause screens and on the scores screen.
            m_game.click(400, 415);
            Assert.Equal("game", m_game.state());
            Assert.True(m_game.Resource.getCurrentGameInfo().m_cameraStyle);

            // Player focus follows the player; view all frames everyone.
            m_game.step(1);
            // The camera centre must be within 3 units of player 0 in X.
            Assert.InRange(Math.Abs(camera().X - position(m_game.player(0).getControllingObject()).X), 0, 3);
            m_game.press(Key.P);
            // 400,115 toggles the camera style, then 400,415 resumes.
            m_game.click(400, 115);
            m_game.click(400, 415);
            m_game.step(1);
            // A fighter without a body counts at its death zoom position.
            float meanX = m_game.players().Average(p => p.getControllingObject() != null ? position(p.getControllingObject()).X : p.getDeathZoomPos().X);
            Assert.InRange(Math.Abs(camera().X - meanX), 0, 3);

            // Escape and 400,365 quit to the scores screen; 400,415 there returns to the level
            // choice.
            m_game.press(Key.Escape);
            m_game.click(400, 365);
            m_game.click(400, 415);
            Assert.Equal("level_select", m_game.state());
            // This later choice loads the level at once, with no camera-style screen.
            m_game.click(400, 235);
            Assert.Equal("game", m_game.state());
            Assert.Equal("scenes/dm2.scene", m_game.Resource.getCurrentGameInfo().m_levelName);
        }

        [Fact]
        public void PlayerWalksJumpsDucksChangesWeaponAimsAndFires()
        {
            m_game.startLevel(195);
            m_game.step(1);
            ComponentHumanPlayer player = m_game.player(0);
            GameObject fighter = player.getControllingObject();
            ComponentHealth health = (ComponentHealth)fighter.getComponent("health");
            // High health so a stray shot from the computer players cannot kill the fighter during
            // the test.
            health.setHealth(10000);

            Vector2 start = position(fighter);
            m_game.Page.RaiseKeyDown(Key.D);
            m_game.step(0.5);
            m_game.Page.RaiseKeyUp(Key.D);
            Vector2 right = position(fighter);
            Assert.True(right.X > start.X + 2, "D walks right");
            m_game.Page.RaiseKeyDown(Key.Left);
            m_game.step(0.5);
            m_game.Page.RaiseKeyUp(Key.Left);
            Assert.True(position(fighter).X < right.X - 2, "Left walks left");

            // Half a second to settle before measuring the ground.
            m_game.step(0.5);
            float ground = position(fighter).Y;
            float highest = ground;
            m_game.Page.RaiseKeyDown(Key.Space);
            for (int i = 0; i < 30; i++)
            {
                m_game.step(FixedStepGame.Dt);
                // Up is smaller Y here, so the peak is the minimum.
                highest = Math.Min(highest, position(fighter).Y);
            }
            m_game.Page.RaiseKeyUp(Key.Space);
            Assert.True(highest < ground - 2, "Space jumps");
            // Time to land again before ducking.
            m_game.step(2.5);

            ComponentHumanoidPhysics physics = (ComponentHumanoidPhysics)fighter.getComponent("humanoid_physics");
            // Ducking swaps in another physics body, and the standing one comes back on release.
            object standing = physics.getBody();
            m_game.Page.RaiseKeyDown(Key.S);
            m_game.step(0.2);
            Assert.NotSame(standing, physics.getBody());
            m_game.Page.RaiseKeyUp(Key.S);
            m_game.step(0.2);
            Assert.Same(standing, physics.getBody());

            // Only the held gun's lines are shown.
            ComponentWeaponSelect weapons = (ComponentWeaponSelect)fighter.getComponent("weapon_select");
            Animator animator = (Animator)FixedStepGame.field(fighter.getComponent("animate_character"), "m_animationState");
            // The distinct visibilities of a part's lines: "Visible" only when all show,
            // "Visible,Collapsed" when mixed.
            Func<string, string> shown = part => string.Join(",", animator.getCurrentState(part).m_lineList.Select(l => l.Visibility).Distinct());
            m_game.press(Key.W);
            Assert.Equal("assault_rifle", weapons.getCurrentWeaponName());
            Assert.Equal("Visible", shown("gun_rifle"));
            Assert.Equal("Collapsed", shown("gun_rocket"));
            // The second weapon is picked up so Up has one to move to.
            weapons.getWeaponList()[1].setPickedUp();
            m_game.press(Key.Up);
            Assert.Equal("rocket_launcher", weapons.getCurrentWeaponName());
            // Two steps for the animation to show the switch.
            m_game.step(2 * FixedStepGame.Dt);
            Assert.Equal("Collapsed", shown("gun_rifle"));
            Assert.Equal("Visible", shown("gun_rocket"));
            m_game.press(Key.W);
            Assert.Equal("assault_rifle", weapons.getCurrentWeaponName());
            m_game.step(2 * FixedStepGame.Dt);
            Assert.Equal("Visible", shown("gun_rifle"));
            Assert.Equal("Collapsed", shown("gun_rocket"));

            // Aim at a point on screen beside the fighter, away from the nearest other fighter, and fire.
            Vector2 at = position(fighter);
            // Aims away from the nearest other fighter so the shot does not hit it at once and
            // vanish before the check.
            ComponentHumanPlayer nearest = m_game.players().Where(p => p != player && p.getControllingObject() != null)
                .OrderBy(p => Vector2.Distance(position(p.getControllingObject()), at)).First();
            float side = position(nearest.getControllingObject()).X < at.X ? 1 : -1;
            // World to screen with the camera matrix, then 150 pixels to that side.
            Vector2 screen = Vector2.Transform(at, m_game.Resource.getRenderScene().getCamera().get());
            System.Windows.Point aim = new System.Windows.Point(screen.X + side * 150, screen.Y);
            m_game.Page.RaiseMouseMove(aim);
            m_game.Page.RaiseMouseLeftButtonDown(aim);
            // The shot must be within 5 units of the fighter and on the aimed side.
            m_game.step(2 * FixedStepGame.Dt);
            at = position(fighter);
            Assert.Contains(m_game.Resource.getGameObjectManager().getObjectsByComponentName("projectile"), shot =>
                Vector2.Distance(position(shot), at) < 5 && (position(shot).X - at.X) * side > 0);
            m_game.Page.RaiseMouseLeftButtonUp(aim);

            // The HUD bar follows the health.
            fighter.sendMessage(new MessageDamage(health.getHealth() - 30, null));
            Assert.Equal(30, health.getHealth());
            m_game.step(FixedStepGame.Dt);
            Assert.Contains(m_game.Page.LayoutRoot.Children, e => e is System.Windows.Shapes.Rectangle
                && ((System.Windows.Shapes.Rectangle)e).Height == 10 && ((System.Windows.Shapes.Rectangle)e).Width == 30);
        }

        [Fact]
        public void PauseDimsAndOffersToggleControlsResumeAndQuit()
        {
            m_game.startLevel(195);
            m_game.press(Key.P);
            Assert.Equal("pause", m_game.state());
            Assert.False(m_game.Resource.getCurrentGameInfo().m_running);
            m_game.step(1);
            // The dimming overlay is a rectangle at half opacity.
            Assert.Contains(m_game.Page.LayoutRoot.Children, e => e is System.Windows.Shapes.Rectangle && e.Opacity == 0.5);

            bool cameraStyle = m_game.Resource.getCurrentGameInfo().m_cameraStyle;
            // On the pause screen 400,115 toggles camera style, 165 music, 215 sound effects, 265
            // shows controls and 365 quits.
            m_game.click(400, 115);
            Assert.NotEqual(cameraStyle, m_game.Resource.getCurrentGameInfo().m_cameraStyle);
            m_game.click(400, 165);
            Assert.Contains("Music: Off", m_game.texts());
            // Music off leaves no media element with a source.
            Assert.DoesNotContain(m_game.Page.LayoutRoot.Children, e => e is MediaElement && ((MediaElement)e).Source != null);
            m_game.click(400, 165);
            Assert.Contains("Music: On", m_game.texts());
            // Clears earlier sounds so the checks below see only these cues.
            MediaElement.TakePlayed();
            m_game.click(400, 215);
            Assert.Contains("SFX: Off", m_game.texts());
            m_game.Resource.getAudioManager().playCue("data/rifle.wav");
            // With sound effects off, playCue plays nothing.
            Assert.Empty(MediaElement.TakePlayed());
            m_game.click(400, 215);
            Assert.Contains("SFX: On", m_game.texts());
            m_game.Resource.getAudioManager().playCue("data/rifle.wav");
            Assert.Equal(new[] { "data/rifle.wav" }, MediaElement.TakePlayed());
            // The cue stays in the tree while it plays and leaves it once it has ended.
            MediaElement cue = m_game.Page.LayoutRoot.Children.OfType<MediaElement>().Last();
            m_game.step(FixedStepGame.Dt);
            Assert.Equal(MediaElementState.Playing, cue.CurrentState);
            Assert.Contains(cue, m_game.Page.LayoutRoot.Children);
            m_game.step(FixedStepGame.Dt);
            Assert.DoesNotContain(cue, m_game.Page.LayoutRoot.Children);

            m_game.click(400, 265);
            Assert.Equal("view_controls_pause", m_game.state());
            m_game.click(400, 415);
            Assert.Equal("pause", m_game.state());
            m_game.click(400, 415);
            Assert.Equal("game", m_game.state());
            Assert.True(m_game.Resource.getCurrentGameInfo().m_running);

            m_game.press(Key.Escape);
            m_game.click(400, 365);
            Assert.Equal("scores", m_game.state());
        }

        [Fact]
        public void FirstToTenEndsTheMatchAndTheScoresScreenLeadsToAnotherMatch()
        {
            m_game.startLevel(195);
            m_game.step(1);
            GameObject loser = m_game.player(2).getControllingObject();
            // Ten points ends the match: the others' fighters go and the game slows.
            m_game.player(0).addScore(10);
            m_game.step(1);
            Assert.True(loser.isMarkedForDelete());
            Assert.True(m_game.Resource.getCurrentGameInfo().getGameSpeed() < 1);
            // More slowed time before the scores screen replaces the game.
            m_game.step(2.1);
            Assert.Equal("scores", m_game.state());
            Assert.Contains("1st: Player Red - 10", m_game.texts());
            // Four rows: the red player and three computer players.
            Assert.Equal(4, m_game.texts().Count(t => t.Contains(": Player Red - ") || t.Contains(": CPU ")));
            Assert.Contains(m_game.Page.LayoutRoot.Children, e => e is MediaElement && ((MediaElement)e).Source.OriginalString.EndsWith("/win.mp3"));

            m_game.click(400, 415);
            Assert.Equal("level_select", m_game.state());
            // Going back to the level choice empties the object manager.
            Assert.Equal(0, m_game.Resource.getGameObjectManager().numObjects());
            Assert.Contains("Deathmatch 1", m_game.texts());
            m_game.startLevel(235);
            m_game.step(1);
            Assert.Equal("game", m_game.state());
            Assert.All(m_game.players(), p => Assert.NotNull(p.getControllingObject()));
        }

        [Fact]
        public void AnErrorInAFrameIsReportedToThePageAndTheGameGoesOn()
        {
            // The shared game is disposed so only this host runs.
            m_game.Dispose();
            StringWriter output = new StringWriter(), errors = new StringWriter();
            TextWriter stderr = Console.Error;
            GameHost host = new GameHost(output);
            host.Start();
            bool thrown = false;
            // Throws on the first frame only, so later frames show the game going on.
            EventHandler fault = (sender, e) =>
            {
                if (!thrown)
                {
                    thrown = true;
                    throw new InvalidOperationException("frame fault");
                }
            };
            CompositionTarget.Rendering += fault;
            // The fault is reported on standard error, captured here.
            Console.SetError(errors);
            try
            {
                host.Execute("wait 0.1");
                // This click sends the browser to the marketplace, which the screen report shows
                // on its browser line.
                host.Execute("click 680 456");
                host.Execute("screen");
            }
            finally
            {
                // Restored even when a command throws, so other tests keep the real error stream
                // and no faulting handler.
                Console.SetError(stderr);
                CompositionTarget.Rendering -= fault;
                host.Stop();
            }
            Assert.Contains("Unhandled Error in Silverlight Application frame fault", errors.ToString());
            Assert.Matches("browser http://marketplace\\.xbox\\.com/\\S+", output.ToString());
        }
    }
}
