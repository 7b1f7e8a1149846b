/*
 * Tracks one player, identified by a pad index, across the life of a match. Each update spawns a
 * player object at a spawn node when none is controlled, then forwards that pad's control input to
 * whichever object has accepted control. Control is taken through a handshake: the spawned object
 * is sent MessageAttemptAssumeControl, and the player records it only when a MessageAcceptControl
 * arrives in sendMessage. setKilled clears the controlled object and starts a countdown, after
 * which update spawns a replacement. Lives, score, health, accuracy and a HUD built on first
 * render are kept alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using StickRun;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Windows.Controls;
using Color = System.Windows.Media.Color;

namespace StickRun
{
	class ComponentHumanPlayer : GameComponent, IGameUpdateable, IGameRenderable
	{
		/// <summary>
		/// HUD elements created by addGUI, keyed by name so render can find and update them;
		/// removeGUI empties both maps.
		/// </summary>
		private Dictionary<string, UIElement> m_shapes = new Dictionary<string, UIElement>();
		private Dictionary<string, Sprite> m_sprites = new Dictionary<string, Sprite>();

		int			m_padIndex;

		float m_score;
        bool m_active;

		GameObject	m_controllingObject;

		/// <summary>
		/// Position of the controlled object, refreshed each update; the next spawn teleports to
		/// it.
		/// </summary>
		Vector3 m_lastKnownPosition;
		Vector3 m_initialStartPos;
		Vector3 m_deathZoomPos;
		Vector3 m_lastKnownSafeGroundPosition;

		/// <summary>
		/// Seconds left before respawn; while it is positive, update does nothing else and isDead
		/// reports true.
		/// </summary>
		float m_disableCountdown;

        int m_lives;

        float m_humanoidHealth;
        float m_startHumanoidHealth;
        int m_team;

        Color m_color;

        string[] m_allowedWeapons;

		Vector2	m_guiPos;

		int			m_lastUsedWeaponIndex;

		static Random s_random = new Random();

        float m_time;
        int m_shots;
        int m_hits;
        /// <summary>
        /// False until the first deathmatch spawn, so the first spawn uses the dm_spawn at this
        /// pad's index and later ones pick at random.
        /// </summary>
        bool m_useRandom;
        bool m_addedGUI = false;

		public override void	componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
		{
			// Every player starts with five lives, and only pad 0 starts active; other pads wait
			// for a MessagePlayerActivate carrying their id.
			m_lives = 5;
			m_disableCountdown = 0.0f;
            m_padIndex = node.getNode("index").getValueI();
            m_controllingObject = null;
			getGameResource().getUpdateManager().addUpdatable(this);
			Vector3 col = node.getVector("cr", "cg", "cb");
			// Colour channels are cast straight to byte, so the data must give values from 0 to
			// 255.
			m_color = Color.FromArgb(255, (byte) col.X, (byte) col.Y, (byte) col.Z);
			m_guiPos = node.getVector("gx", "gy");
			m_team = node.getNode("team").getValueI();
            m_startHumanoidHealth = m_humanoidHealth = node.getNode("health").getValueF();
            
            m_lastUsedWeaponIndex = 0;
            if(m_padIndex == 0)
                m_active = true;
		}

		public override void	linkup()
		{
			// Registers with the same value of 4 that unregisterAll deregisters with, so the two
			// must stay equal.
			getGameResource().getRenderScene().registerRenderable(this, 4);
		}

		public void		setWeaponIndex(int index)
		{
			m_lastUsedWeaponIndex = index;
		}

		// Gets an array of allowed weapons to drop to the player as strings
		public String[] getAllowedWeapons()
		{
			return m_allowedWeapons;
		}

		// Gets the pad index associated with this player
		public int getPadIndex()
		{
			return m_padIndex;
		}

		// Gets the team that this player belongs to
		public int getTeam()
		{
			return m_team;
		}

		public bool isActive()
		{
            return true;
		}

		// Returns the current life count that remains for this player
		public int getLives()
		{
			return m_lives;
		}

		// Returns the time played since this player started the game
        public float getTime()
        {
            return m_time;
        }

		// Increments the player's shot count
		public void addShot()
		{
			m_shots++;
		}

		// Increments the player's hit count
		public void addHit()
		{
			m_hits++;
		}

		// Returns the accuracy (fraction of shots that hit)
		public float getAccuracy()
		{
			// Guards the division when there are no shots; for example, 3 hits from 4 shots gives
			// 0.75.
			if(m_shots > 0)
				return (float) m_hits / (float) m_shots;
			return 0;
		}

		public void			update(double dt)
		{
            // Play time accumulates even while inactive or dead, because it is added before any
            // early return.
            m_time+=(float)dt;

            // Outside versus mode, an inactive pad neither spawns nor sends input.
            if (!m_active && !getGameResource().getCurrentGameInfo().m_isVs)
				return;
			
			if(m_disableCountdown > 0.0f)
			{
				m_disableCountdown -= (float)dt;
				return;
			}

            if (!getGameResource().getCurrentGameInfo().m_isVs && m_lives <= 0)
                return;
             
			if (m_controllingObject == null && !getGameResource().getCurrentGameInfo().isFinished())
			{
				// A per-pad spawn node, tagged "player" plus the pad index, takes priority over
				// deathmatch spawns.
				GameObject spawnNode = getObjectManager().getObjectByTypeAndTagName("node", "player" + m_padIndex);

				bool fromDMSpawn = false;
				if (spawnNode == null)
				{
					if (getGameResource().getCurrentGameInfo().m_isVs)
					{
						// if spawnNode is none, then we need to find a dm_spawn point
						List<GameObject> spawns = getObjectManager().getObjectsByTypeAndTagName("node", "dm_spawn");
						// On the first deathmatch spawn at least m_padIndex + 1 dm_spawn nodes
						// must exist, or the index is out of range.
						if (m_useRandom)
							spawnNode = spawns[s_random.Next(0, spawns.Count)];
						else
							spawnNode = spawns[m_padIndex];

						fromDMSpawn = true;
						m_useRandom = true;
					}
				}

                if (spawnNode != null)
                {
                    ComponentPosition pos = (ComponentPosition)spawnNode.getComponent("position");
                    // The safe-ground, initial and last-known positions all reset to the spawn
                    // point.
                    m_lastKnownSafeGroundPosition = m_initialStartPos = m_lastKnownPosition = pos.getPosition();
                    ComponentColor componentColor = (ComponentColor)spawnNode.getComponent("color");

                    if (componentColor != null)
                        m_color = componentColor.getColor();

					String wepString = spawnNode.getStringValue("weapons", null);

					// The weapons value is a space-separated list of names, for example "shotgun
					// rocket_launcher".
					if (wepString != null)
                        m_allowedWeapons = wepString.Split(new char[]{' '});
					else
						m_allowedWeapons = null;
                }

				// A per-pad node is removed after use so later respawns fall back to
				// m_lastKnownPosition; shared dm_spawn nodes are kept.
				if (!fromDMSpawn)
				{
					if (spawnNode != null)
						spawnNode.markForDelete();
				}

				// If no spawn node was found outside versus mode, the object still spawns at the
				// last known position.
				GameObject controlObject = getObjectManager().addObject("objects/playertest.object");

				controlObject.setTagName("" + m_padIndex);
				controlObject.sendMessage(new MessageTeleport(m_lastKnownPosition,0.0f));
				((ComponentPosition)controlObject.getComponent("position")).setBasePosition(m_lastKnownPosition);

				// m_controllingObject is not set here; it is set only when the object answers with
				// MessageAcceptControl.
				controlObject.sendMessage(new MessageAttemptAssumeControl(this));

				// certain object types we want to propagate the player index to
				ComponentHumanAI ai = (ComponentHumanAI)controlObject.getComponent("human_ai");
				// The AI is switched on only when this player is inactive.
				ai.setActive(!m_active,m_padIndex);
			}

			if (m_controllingObject != null)
			{
				// A deleted object is dropped and the method returns, so the next update spawns a
				// new one.
				if (m_controllingObject.isMarkedForDelete())
				{
					m_controllingObject = null;
					return;
				}

				ComponentHumanoidPhysics humanPhysics = (ComponentHumanoidPhysics)m_controllingObject.getComponent("humanoid_physics");

				if (humanPhysics != null)
				{
					if (humanPhysics.hasSafePosition())
						m_lastKnownSafeGroundPosition = humanPhysics.getSafePosition();
				}

				ComponentPosition posC = (ComponentPosition)m_controllingObject.getComponent("position");
				m_lastKnownPosition = posC.getPosition();

				// The player manager is given a 2D position, so the Z value is discarded.
				getGameResource().getPlayerManager().setPlayerPos(new Vector2(m_lastKnownPosition.X,m_lastKnownPosition.Y));

				ControlInfo ctrlInfo = getGameResource().getPlayerManager().getPlayerControlInfo();

                // An inactive player still tracks its object but sends it no input.
                if (m_active)
				m_controllingObject.sendMessage(new MessageControlInfo(ctrlInfo,m_padIndex,dt));
			}
		}

		public float	getScore()
		{
			return m_score;
		}

		public int		getScoreInt()
		{
			// Math.Round rounds halves to the nearest even value, so 2.5 gives 2 and 3.5 gives 4.
			return (int)Math.Round(m_score);
		}

		public override void unregisterAll()
		{
			getGameResource().getUpdateManager().removeUpdatable(this);
			getGameResource().getRenderScene().deregisterRenderable(this, 4);
			// The HUD is removed here as well, so the player's canvas elements go when it is
			// unregistered.
			removeGUI();
		}

		public float	getHumanoidHealth()
		{
			return m_humanoidHealth;
		}

		public void		setHumanoidHealth(float amt)
		{
			m_humanoidHealth = amt;
		}

		public override void sendMessage(Message msg)
		{
			if (msg is MessagePlayerActivate)
			{
				MessagePlayerActivate pa = (MessagePlayerActivate)msg;

				if (pa.getPlayerId() == m_padIndex)
					m_active = true;
			}

			if (msg is MessageAcceptControl)
			{
				
				MessageAcceptControl control = (MessageAcceptControl)msg;

				// Any object already controlled is told to abandon control first, so that only one
				// object is ever controlled.
				if (m_controllingObject != null)
				{
					m_controllingObject.sendMessage(new MessageAbandonControl(this));
				}
				
				m_controllingObject = control.getControlledObject();
				// The new object is given this player's team at once.
				m_controllingObject.sendMessage(new MessageSetTeam(m_team));
			}
		}

		public GameObject	getControllingObject()
		{
			return m_controllingObject;
		}

		public Color	getColor()
		{
			return m_color;
		}

		public void		setKilled(float delay)
		{
			// The death position is taken from the last update's position, before the controlled
			// object is dropped.
			m_deathZoomPos = m_lastKnownPosition;
			m_disableCountdown = delay;
			m_lives--;
			m_controllingObject = null;
			// Health goes back to the starting value from the data, ready for the next spawn.
			m_humanoidHealth = m_startHumanoidHealth;

			if (getGameResource().getCurrentGameInfo().m_isVs)
			{
				List<GameObject> spawns = getObjectManager().getObjectsByTypeAndTagName("node", "dm_spawn");
				// In versus mode the next spawn position is a random dm_spawn; at least one must
				// exist or Next(0, 0) gives 0 and the indexing fails.
				int r = s_random.Next(0,spawns.Count);

				ComponentPosition pos = (ComponentPosition)spawns[r].getComponent("position");
				if (pos != null)
					m_lastKnownPosition = pos.getPosition();
			}
		}

		public bool		isDead()
		{
			return m_disableCountdown > 0.0f;
		}

		public void		respawnAtSpawnPoint()
		{
			m_lastKnownPosition = m_lastKnownSafeGroundPosition;
		}

		public void		setSafePosition(Vector3 pos)
		{
			m_lastKnownSafeGroundPosition = pos;
		}

		public void		addScore(float score)
		{
			m_score += score;
		}

		public Vector3	getDeathZoomPos()
		{
			return m_deathZoomPos;
		}

		private void	drawWhiteBackedString(int font,string st, Vector2 pos, Color col)
		{
		}

		public bool		hasGameOver()
		{
			// if we have zero lives, the we have game over
            if (!getGameResource().getCurrentGameInfo().m_isVs)
			{
				// Only non-versus games end on lives; a versus player never gets game over.
				if (m_lives <= 0)
					return true;
			}
			return false;
		}

		private void	addGUI()
		{
			// The outline is 104 by 14 and is offset by -2, so with its 2-pixel stroke it frames
			// the 100 by 10 health fill. Its colour is half the player colour, so (200, 100, 50)
			// becomes (100, 50, 25).
			var back = new System.Windows.Shapes.Rectangle
			{
				Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, (byte)(m_color.R * 0.5f), (byte)(m_color.G * 0.5f), (byte)(m_color.B * 0.5f))),
				StrokeThickness = 2,
				Width = 104,
				Height = 14,
			};

			back.RenderTransform = new System.Windows.Media.TranslateTransform { X = m_guiPos.X - 2, Y = m_guiPos.Y - 2 };

			m_shapes["rect_outline"] = back;

			var rect = new System.Windows.Shapes.Rectangle
				{
					Fill = new System.Windows.Media.SolidColorBrush(m_color),
					Width = 100,
					Height = 10,
				};

			rect.RenderTransform = new System.Windows.Media.TranslateTransform { X = m_guiPos.X, Y = m_guiPos.Y };
			m_shapes["rect_fill"] = rect;

			var scoreText = new System.Windows.Controls.TextBlock
			{
				Foreground = new System.Windows.Media.SolidColorBrush(m_color),
				FontFamily = new System.Windows.Media.FontFamily("Z_PERISCOPE.ttf#Z_Periscope"),
				FontSize = 12,
				Text = "Score: 0"
			};

			scoreText.RenderTransform = new System.Windows.Media.TranslateTransform { X = m_guiPos.X, Y = m_guiPos.Y + 12 };
			m_shapes["score_text"] = scoreText;

			// Sprite keys must match the names returned by getWeaponName, because render looks the
			// sprites up by those names. Icons sit 24 pixels apart in a row 32 pixels below the
			// bar.
			m_sprites["assault_rifle"] = new Sprite(m_guiPos.X,m_guiPos.Y + 32,"data/assaultrifle.png",24,24,getGameResource());

			m_sprites["rocket_launcher"] = new Sprite(m_guiPos.X + 24, m_guiPos.Y + 32, "data/rocketlauncher.png", 24, 24, getGameResource());

			m_sprites["grenade_launcher"] = new Sprite(m_guiPos.X + 48, m_guiPos.Y + 32, "data/grenadelauncher.png", 24, 24, getGameResource());

			m_sprites["shotgun"] = new Sprite(m_guiPos.X + 72, m_guiPos.Y + 32, "data/shotgun.png", 24, 24, getGameResource());

			foreach (var item in m_shapes.Values)
			{
				System.Windows.Controls.Canvas.SetZIndex(item, 2);
				getGameResource().getCanvas().Children.Add(item);
			}

			foreach (var item in m_sprites.Values)
			{
				item.add();
				item.setZ(2);
			}
		}

		private void	removeGUI()
		{
			foreach (var pair in m_shapes)
			{
				getGameResource().getCanvas().Children.Remove(pair.Value);
			}
			// Both maps are cleared, so a later addGUI starts from empty.
			m_shapes.Clear();

			foreach (var pair in m_sprites)
			{
				pair.Value.remove();
			}
			m_sprites.Clear();
		}

		public void		render(Camera c)
		{
			// The HUD is built lazily on the first render, once the resource and canvas are in
			// use.
			if (!m_addedGUI) {
				addGUI ();
				m_addedGUI = true;
			}
			
			Vector2 drawPos = Vector2.Zero;

			// With nothing controlled, the health bar is emptied and every weapon icon is dimmed.
			if (m_controllingObject == null)
			{
				((System.Windows.Shapes.Rectangle)m_shapes["rect_fill"]).Width = 0;

				foreach (var sprite in m_sprites)
				{
					sprite.Value.setOpacity(0.1);
				}
			}

			((System.Windows.Controls.TextBlock)m_shapes["score_text"]).Text = "Score: " + (int)m_score;

			if (!getGameResource().getCurrentGameInfo().m_isVs)
			{
				if (m_lives <= 0)
				{
					drawWhiteBackedString(0, "GAME OVER", m_guiPos + drawPos, m_color);
					return;
				}
			}

			if (m_controllingObject != null)
			{
				ComponentHealth controllingObjectHealth = (ComponentHealth)m_controllingObject.getComponent("health");

				drawWhiteBackedString(0, "HEALTH", m_guiPos + drawPos, m_color);
				((System.Windows.Shapes.Rectangle)m_shapes["rect_fill"]).Width = m_humanoidHealth;
				drawPos += new Vector2(0.0f, 22.0f);
				
				if (!getGameResource().getCurrentGameInfo().m_isVs)
				{
					drawWhiteBackedString(0, "LIVES " , m_guiPos + drawPos, m_color);
					for (int i = 0; i < m_lives - 1; i++)
					{
					}
					drawPos += new Vector2(0.0f, 22.0f);
				}

				if (controllingObjectHealth != null && m_controllingObject.getTypeName() != "player")
				{
					drawWhiteBackedString(0, "VEHICLE", m_guiPos + drawPos, m_color);
					drawPos += new Vector2(0.0f, 22.0f);
				}

				if (m_controllingObject.getTypeName() == "player")
				{
					ComponentWeaponSelect weaponSelect = (ComponentWeaponSelect)m_controllingObject.getComponent("weapon_select");

					if (weaponSelect != null)
					{
						drawWhiteBackedString(0, "WEAPON", m_guiPos + drawPos, m_color);

						int i = 0;

						List<ComponentRocketLauncher> list = weaponSelect.getWeaponList();

						// i counts only non-null launchers, so the highlighted icon is the one at
						// position m_lastUsedWeaponIndex among them.
						foreach (ComponentRocketLauncher launcher in list)
						{
							if (launcher != null)
							{
								string weaponName = launcher.getWeaponName();

								// Opacity is 0.1 for a weapon not picked up, 0.5 for one picked
								// up, and 1.0 for the last-used one.
								double alpha = 0.10f;

								if (launcher.isPickedUp())
									alpha = 0.50f;

								if (m_lastUsedWeaponIndex == i)
									alpha = 1.00f;

								m_sprites[weaponName].setOpacity(alpha);
                                i++;
							}
						}

						drawPos += new Vector2(0,44);
					}
				}
			}
		}
	}

}
