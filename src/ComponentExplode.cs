/*
 * When the object receives a destroyed message while active, it deactivates the object, finds
 * every object within a radius of its position, and sends each one not on its own team a push and
 * a damage message that falls off with distance. Radius, force, damage and emitter settings come
 * from the data node in componentInitialise. linkup fetches the team component, and the owner
 * arrives through MessageSetOwner and is named in each damage message. Activate and deactivate
 * messages switch whether a later destruction explodes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using System.Windows;

namespace StickRun
{
  /**
   * Game Component Explode - Component that makes the parent object explode
   * on demand when it has been destroyed
   **/
   class ComponentExplode : GameComponent
  {    
    float m_radius;
    float m_force;
    float m_damage;
    int   m_emitIndex;
    int   m_emitOnExplode;
    bool  m_active = true;
    ComponentTeam m_teamComponent;
    ComponentHumanPlayer m_owner;
    GameObjectFinderRadius m_finder;

    
    /**
     * Constructor
     **/
    public override void componentInitialise( string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject )
    {
      m_radius = node.getNode( "radius" ).getValueF();
      m_force  = node.getNode( "force" ).getValueF();
      m_damage = node.getNode( "damage" ).getValueF();
      m_emitIndex = node.getNode( "emitter" ).getValueI();
      m_emitOnExplode = node.getNode( "particles" ).getValueI();
      // One finder is built with the configured radius and reused; each explosion only moves it to
      // the current position.
      m_finder = new GameObjectFinderRadius( m_radius );
    }

    public override void linkup()
    {
      m_teamComponent = (ComponentTeam)(getRootObject().getComponent( "team" ));
    }
    public override void unregisterAll()
    {
    }

     public float getDamage()
    {
      return m_damage;
    }

    public void setDamage( float damage )
    {
      m_damage = damage;
    }

    /**
     *  Send a message to this component
     **/
    public override void sendMessage( Message msg )
    {
      if ( msg is MessageSetOwner )
      {
        MessageSetOwner m = (MessageSetOwner)msg;
        m_owner = m.getOwner();
      }

      if ( msg is MessageDestroyed && m_active )
      {
        // Deactivate the object and push and damage every enemy in range
        getRootObject().sendMessage( MessageDeactivate.get() );
        ComponentPosition p = (ComponentPosition)getRootObject().getComponent( "position" );
        Vector3 bombPos = p.getPosition();
        m_finder.setPosition( bombPos );
        List<GameObject> gol = getObjectManager().getObjectsByConstraint( m_finder );        
        foreach( GameObject obj in gol )
        {
          ComponentPosition otherPos = (ComponentPosition)obj.getComponent( "position" );
          if ( otherPos != null )
          {
            bool isEnemy = true;
            // Without a team component on this object, every positioned object in range counts as
            // an enemy. With one, only objects whose team value matches are spared.
            if ( m_teamComponent != null )
            {
              ComponentTeam teamComp = (ComponentTeam)obj.getComponent( "team" );
              if ( teamComp != null && teamComp.getTeam() == m_teamComponent.getTeam() )
              {
                isEnemy = false;
              }
            }
            if ( isEnemy )
            {
              Vector3 delta = otherPos.getPosition() - bombPos;
              float distance = delta.Length();
              Vector2 forceDirection = new Vector2( delta.X, delta.Y );
              // A target exactly above or below the blast, or at the same point, has a zero XY
              // direction, and normalising it would give NaN, so it is pushed along (0, -1)
              // instead.
              if ( forceDirection.Length() == 0 )
              {
                forceDirection.Y = -1.0f;
              }
              forceDirection.Normalize();              
              // Damage falls linearly from full at the centre. For example, with radius 4 and
              // damage 10, a target at distance 1 takes (1 - 1/4) * 10 = 7.5. Distance is measured
              // in 3D, while the push direction uses only X and Y.
              float damage = ( 1.0f - distance / m_radius ) * m_damage;
              obj.sendMessage( new MessagePush( forceDirection * m_force, Vector2.Zero ) );
              obj.sendMessage( new MessageDamage( damage, m_owner ) );
            }
          }
        }
      }
      if ( msg is MessageActivate )
      {
        m_active = true;
      }
      if ( msg is MessageDeactivate )
      {
        m_active = false;
      }
    }
  }
}
