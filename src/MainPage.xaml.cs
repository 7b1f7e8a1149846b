/*
 * Hosts the game in an 800 by 480 Silverlight page and drives it. The constructor registers a
 * builder under each component name and creates the shared GameResource. It also creates the state
 * manager with all states, starts it in level_select and hooks keyboard and mouse input, which is
 * forwarded to the player manager. On each rendered frame the elapsed time is measured and passed
 * first to enterFrame subscribers, then to the state manager and then to the game resource.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;


namespace StickRun
{
    public partial class MainPage : UserControl
    {
        /// <summary>
        /// Receives the time since the previous frame, in seconds.
        /// </summary>
        public delegate void EnterFrame(double dt);


        public event EnterFrame enterFrame;


        private DateTime lastTick;
        private Rectangle rect;

        private GameResource m_gameResource;
        private StateManager m_stateManager;
        
        public MainPage() {  
            InitializeComponent();
            // Rendering is raised once per frame the platform draws, which makes it the game loop.
            CompositionTarget.Rendering += this.CompositionTarget_Rendering;

            // The first frame's delta is measured from this point, so it includes the rest of
            // construction.
            lastTick = DateTime.Now;
            // Added to LayoutRoot before anything else, so this opaque black rectangle sits behind
            // all later children.
            rect = new Rectangle() { Height = 480, Width = 800 };
            rect.Fill = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
            LayoutRoot.Children.Add(rect);

            // Each string is the key ComponentBuilder receives, paired with a generic builder for
            // one component class.
            ComponentBuilder.registerBuilder("animate_character", new Builder<ComponentAnimate>());
            ComponentBuilder.registerBuilder("position", new Builder<ComponentPosition>());
            ComponentBuilder.registerBuilder("color", new Builder<ComponentColor>());
            ComponentBuilder.registerBuilder("physics_body", new Builder<ComponentPhysicsBody>());
            ComponentBuilder.registerBuilder("humanoid_physics", new Builder<ComponentHumanoidPhysics>());
            ComponentBuilder.registerBuilder("human_player", new Builder<ComponentHumanPlayer>());
            ComponentBuilder.registerBuilder("rocket_launcher", new Builder<ComponentRocketLauncher>());
            ComponentBuilder.registerBuilder("health", new Builder<ComponentHealth>());
            ComponentBuilder.registerBuilder("team", new Builder<ComponentTeam>());
            ComponentBuilder.registerBuilder("control_accept_manager", new Builder<ComponentControlAcceptManager>());
            ComponentBuilder.registerBuilder("outline", new Builder<ComponentOutline>());
            ComponentBuilder.registerBuilder("human_ai", new Builder<ComponentHumanAI>());
            ComponentBuilder.registerBuilder("ai_node", new Builder<ComponentAINode>());
            ComponentBuilder.registerBuilder("projectile", new Builder<ComponentProjectile>());
            ComponentBuilder.registerBuilder("weapon_select", new Builder<ComponentWeaponSelect>());
            ComponentBuilder.registerBuilder("camera_controller", new Builder<ComponentCameraController>());
            
            //new particle components
            ComponentBuilder.registerBuilder("explode", new Builder<ComponentExplode>());
            ComponentBuilder.registerBuilder("particle_manager", new Builder<ComponentParticleManager>());
            ComponentBuilder.registerBuilder("emitter", new Builder<ComponentEmitter>());
            ComponentBuilder.registerBuilder("destroyed_sound", new Builder<ComponentDestroyedSound>());

            ComponentBuilder.registerBuilder("spawner", new Builder<ComponentSpawner>());
            ComponentBuilder.registerBuilder("spawn_item", new Builder<ComponentSpawnItem>());
            ComponentBuilder.registerBuilder("health_pickup", new Builder<ComponentHealthPickup>());
            ComponentBuilder.registerBuilder("gradient", new Builder<ComponentGradient>());

            ComponentBuilder.registerBuilder("ai_humanoid", new Builder<ComponentAIHumanoid>());
            ComponentBuilder.registerBuilder("weapon_pickup", new Builder<ComponentWeaponPickup>());

            ComponentBuilder.registerBuilder("finish_actions", new Builder<ComponentFinishActions>());

            ComponentBuilder.registerBuilder("score_limit", new Builder<ComponentScoreLimit>());
            ComponentBuilder.registerBuilder("sprite", new Builder<ComponentSprite>());
            



            // All states receive this one GameResource instance.
            m_gameResource = new GameResource(LayoutRoot);
            m_stateManager = new StateManager();
            m_stateManager.addState(new StateLoadLevel(m_gameResource));
            m_stateManager.addState(new StateLevelSelect(m_gameResource));
            m_stateManager.addState(new StateInGame(m_gameResource));
            m_stateManager.addState(new StatePause(m_gameResource));
            m_stateManager.addState(new StateScoresScreen(m_gameResource));
            m_stateManager.addState(new StateUnloadLevel(m_gameResource, "unload_to_level_select", "level_select"));
            m_stateManager.addState(new StateSelectCameraStyle(m_gameResource));
            // StateViewControls is added twice with different string arguments: one pair names
            // load_level and the other names pause.
            m_stateManager.addState(new StateViewControls("view_controls", "load_level", m_gameResource));
            m_stateManager.addState(new StateViewControls("view_controls_pause", "pause", m_gameResource));
            // level_select is the name that StateLevelSelect reports from getName.
            m_stateManager.start("level_select");
            this.KeyDown += new KeyEventHandler(this.Page_KeyDown);
            this.KeyUp += new KeyEventHandler(this.Page_KeyUp);
            this.MouseMove += new MouseEventHandler(this.Mouse_Move);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(this.Mouse_Down);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(this.Mouse_Up);
            // Fixes the root to the same 800 by 480 size as the background rectangle.
            LayoutRoot.Width   = 800;
            LayoutRoot.Height = 480;
            
        }

        private void Page_KeyUp(object sender, KeyEventArgs e) {
            // Key up and key down share one path and differ only in isDown.
            HandleKey(e.Key, false);
        }
        private void Page_KeyDown(object sender, KeyEventArgs e) {
            HandleKey(e.Key, true);
        }

        private void HandleKey(Key key, bool isDown) {
            //goes to all players for now
             m_gameResource.getPlayerManager().handleKey(key, isDown);


        }

        public void Mouse_Move(object sender, MouseEventArgs e)
        {
            // The position is taken relative to LayoutRoot, measured from its top-left corner.
            m_gameResource.getPlayerManager().setMousePos((float)e.GetPosition(LayoutRoot).X, (float)e.GetPosition(LayoutRoot).Y);
        }

        public void Mouse_Down(object sender, MouseEventArgs e) {
            // Only the left button is hooked, and it is reported as button 0.
            m_gameResource.getPlayerManager().setMouse(0, true);
        }

        public void Mouse_Up(object sender, MouseEventArgs e)
        {
            m_gameResource.getPlayerManager().setMouse(0, false);
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e) {
            //send enterframe events to all
            DateTime time = DateTime.Now;
            // Wall-clock time is used, so the delta varies with frame rate and any stall shows up
            // as one large step.
            TimeSpan deltaTime = time - lastTick;
            lastTick = time;

            // The null check skips the call when no handler has subscribed.
            if (enterFrame != null) {
                enterFrame(deltaTime.TotalSeconds);
            }
            // The state manager is updated before the game resource in every frame.
            m_stateManager.update(deltaTime.TotalSeconds);

            m_gameResource.update(deltaTime.TotalSeconds);


        }
    }
}
