/*
 * Wraps a Box2D body for a game object. componentInitialise reads the shape and fixture settings
 * from a data node, and linkup creates the body and its fixtures in the physics world and
 * registers for updates when a position component exists. Each update either copies the simulated
 * pose into the position component or, for an animated named shape, drives the body from the
 * animation. Messages teleport, reset, push, rotate, regroup, activate and deactivate the body. A
 * teleport that arrives while the world is locked is held until the next update.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Box2D.XNA;
using Box2D.XNA.Contributions.Utilities.ConvexDecomposition;

namespace StickRun
{
  /**
   * Component named "physics_body"
   **/
   class ComponentPhysicsBody : GameComponent, IGameUpdateable 
  {
    /// <summary>
    /// Common interface of the three shape kinds. createFixtures attaches fixtures using a
    /// FixtureDef that linkup has already filled in. linkup calls transformPoints only when a named
    /// shape is set.
    /// </summary>
    abstract class IShape 
    {
      public abstract void transformPoints( Matrix t );
      public abstract void createFixtures( Body body, FixtureDef fd );
      public abstract void prepareRenderer();
    }
    class Polygon : IShape
    {
      /// <summary>
      /// Each inner array is a separate outline; transformPoints rewrites these arrays in place.
      /// </summary>
      Vector2 [][] m_points;
      public Polygon( Vector2 [][] points )
      {
        m_points = points;
      }
      public override void transformPoints( Matrix t )
      {
        foreach ( Vector2 [] points in m_points )
        {
          int n = points.Length;
          for ( int i = 0 ; i < n ; i++ )
          {
            // Extending to a Vector3 with z 0 lets the full matrix, translation included, act on
            // the point before z is dropped.
            Vector3 temp = Vector3.Transform( new Vector3( points[i], 0 ), t );
            points[i] = new Vector2( temp.X, temp.Y );
          }
        }
      }
      public override void createFixtures( Body body, FixtureDef fd )
      {
        foreach ( Vector2 [] points in m_points )
        {
          // Box2D polygon fixtures must be convex, so each outline is split into convex pieces,
          // and every piece is added to the body with the same FixtureDef.
          Box2D.XNA.Contributions.Utilities.ConvexDecomposition.Polygon poly = new Box2D.XNA.Contributions.Utilities.ConvexDecomposition.Polygon( points );
          Box2D.XNA.Contributions.Utilities.ConvexDecomposition.Polygon.DecomposeConvexAndAddTo( poly, body, fd );
        }        
      }
      public override void prepareRenderer()
      {
      }
    }
    class Box : IShape
    {
      float m_hWidth;
      float m_hHeight;
      Vector2[] m_points;
      public Box( float width, float height, bool originIsBottomLeft )
      {
        m_hWidth  = width / 2;
        m_hHeight = height / 2;
        // With a bottom-left origin the box shifts by half its size. For example, a width of 2 and
        // a height of 4 moves the corners from x ±1, y ±2 to x 0..2 and y -4..0.
        float offsetX = (originIsBottomLeft) ? m_hWidth : 0;
        float offsetY = (originIsBottomLeft) ? -m_hHeight : 0;
        // The corners run (+,+), (-,+), (-,-), (+,-), which is counter-clockwise with y up, the
        // winding Box2D polygon shapes expect.
        m_points = new Vector2[4]
        {
          new Vector2() { X =  m_hWidth + offsetX, Y =  m_hHeight + offsetY },
          new Vector2() { X = -m_hWidth + offsetX, Y =  m_hHeight + offsetY },
          new Vector2() { X = -m_hWidth + offsetX, Y = -m_hHeight + offsetY },
          new Vector2() { X =  m_hWidth + offsetX, Y = -m_hHeight + offsetY }
        };
      }
      public override void transformPoints( Matrix t )
      {
        // Because of this throw, a box that is given a named_shape fails in linkup. Only point
        // outlines support animation.
        throw new NotImplementedException("Can't use animator with this physics shape type.");
      }
      public override void createFixtures( Body body, FixtureDef fd )
      {
        PolygonShape shape = new PolygonShape();           
        shape.Set(m_points, m_points.Length);
        fd.shape = shape;
        body.CreateFixture(fd);
      }
      public override void prepareRenderer()
      {      
      }
    }
    class Circle : IShape
    {
      float m_radius;
      Vector2[] m_points;
      public Circle( float radius )
      {
        m_radius = radius;
      }
      public override void transformPoints( Matrix t )
      {
        throw new NotImplementedException("Can't use animator with this physics shape type.");
      }
      public override void createFixtures( Body body, FixtureDef fd )
      {
        CircleShape cs = new CircleShape();
        cs._radius = m_radius;
        fd.shape = cs;
        body.CreateFixture(fd);
      }
      public override void prepareRenderer()
      {
        // The outline gets 20 points per unit of radius, with a minimum of 3. For example, a
        // radius of 0.5 gives 10 points spaced 36 degrees apart. X uses sine and Y uses cosine, so
        // the first point is (0, r).
        int numPoints = Math.Max( 3, (int)(m_radius*20));
        m_points = new Vector2[numPoints];
        float fInc = (float)(Math.PI * 2) / numPoints;
        float fAng = 0;
        for ( int i = 0 ; i < numPoints; i++ )
        {
          m_points[i].X =(float)Math.Sin( fAng ) * m_radius;
          m_points[i].Y =(float)Math.Cos( fAng ) * m_radius;
          fAng += fInc;
        }
      }
    }
 
    Body m_body;
    System.Windows.Media.Color m_color;
    IShape m_shape;
    float m_density;
    bool m_bullet;
    bool m_static;
    float m_elasticity;
    bool m_gravity;
    ComponentPosition m_position;
    bool m_teleported;
    Vector2 m_telePos;
    float m_teleAng;
    UInt16 m_categoryBits;
    UInt16 m_maskBits;
    bool m_ignorePush;
    string m_shapeName;
    bool m_sleepInitially;
    ComponentAnimate m_animate;
    bool m_sensor;

    /// <summary>
    /// The shape kind is chosen by which key exists, checked in this order: w (a box, which then
    /// also needs h), r (a circle), points (a polygon). A node with none of them throws
    /// NotSupportedException.
    /// </summary>
    static IShape getShape( DataNode node )
    {
      DataNode wNode = node.getNode( "w" );
      if ( wNode != null )
      {
        DataNode bottomLeftNode = node.getNode( "origin_is_bottom_left" );
        return new Box( wNode.getValueF(), node.getNode( "h" ).getValueF(), ( bottomLeftNode != null ) ? bottomLeftNode.getValueB() : false );
      }
      DataNode rNode = node.getNode( "r" );
      if ( rNode != null )
      {
        return new Circle( rNode.getValueF() );
      }
      DataNode pNode = node.getNode( "points" );
      if ( pNode != null )
      {
        return new Polygon( ComponentOutline.loadPoints( pNode ) );
      }
      throw new System.NotSupportedException();
    }

    /**
     * Constructor - Initialise member variables
     **/
    public override void componentInitialise( string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject )
    {
      m_shape = getShape( node );
      DataNode staticNode = node.getNode( "static" );
      m_static = staticNode != null && staticNode.getValueB();
      DataNode elasticityNode = node.getNode( "elasticity" );
      m_elasticity = ( elasticityNode == null ) ? 0 : elasticityNode.getValueF();
      DataNode categoryNode = node.getNode( "category" );
      // With no category given, static bodies take PhysicsManager.s_staticCategory and all others
      // take 1. The default mask 0xffff collides with every category.
      m_categoryBits = (categoryNode != null) ? (UInt16)categoryNode.getValueI() : (UInt16)((m_static) ? PhysicsManager.s_staticCategory : 1);
      DataNode maskNode = node.getNode( "mask" );
      m_maskBits = ( maskNode == null ) ?(UInt16) 0xffff : (UInt16)maskNode.getValueI();
      DataNode ignorePushNode = node.getNode( "ignore_push" );
      m_ignorePush = ignorePushNode != null && ignorePushNode.getValueB();
      DataNode bulletNode = node.getNode( "bullet" );
      m_bullet = bulletNode != null && bulletNode.getValueB();
      DataNode densityNode = node.getNode( "density" );
      m_density = ( densityNode == null ) ? 1 : densityNode.getValueF();
      DataNode shapeNameNode = node.getNode( "named_shape" );
      m_shapeName = ( shapeNameNode == null ) ? null : shapeNameNode.getValue();
      DataNode sleepNode = node.getNode( "sleep_initially" );
      m_sleepInitially = sleepNode != null && sleepNode.getValueB();
      DataNode sensorNode = node.getNode( "sensor" );
      m_sensor = sensorNode != null && sensorNode.getValueB();
      m_gravity = true;
      DataNode gravityNode = node.getNode( "gravity" );
      // Gravity stays on unless the node is present and false.
      m_gravity = gravityNode == null || gravityNode.getValueB();
    }    

    /**
     * Where the physics body and state is defined
     **/
    public override void linkup()
    {
      GameObject obj = getRootObject();
      GameResource gr = getGameResource();
      m_color = ((ComponentColor)obj.getComponent( "color" )).getColor();
      if ( ( m_shapeName != null ) )
      {
        m_animate = (ComponentAnimate)obj.getComponent( "animate_character" );
        // The outline points are moved into the inverse of the named shape's transform. This is
        // because update places the body with a transform that already includes that shape
        // transform.
        m_shape.transformPoints( Matrix.Invert(  m_animate.getShapeTransform( m_shapeName ) ) );
      }            
      m_position = (ComponentPosition)obj.getComponent( "position" ) ;
      BodyDef bodyDef = new BodyDef();
      bodyDef.type = (m_static) ? BodyType.Static : BodyType.Dynamic;
      if ( m_position != null )
      {
        // registerAll below adds this component again; the update manager skips the second add.
        gr.getUpdateManager().addUpdatable( this );
        // The body starts at the position component's X and Y. Without that component, no update
        // is registered, and the body keeps BodyDef's default position.
        Vector3 v = m_position.getPosition();
        bodyDef.position = new Vector2( v.X, v.Y );
      }
      m_body = gr.getPhysicsManager().getWorld().CreateBody( bodyDef );
      m_body.SetGravity( m_gravity );
      FixtureDef fd = new FixtureDef();
      fd.density        = m_density;
      fd.filter.categoryBits = m_categoryBits;
      fd.filter.maskBits     = m_maskBits;
      fd.restitution    = m_elasticity;
      fd.isSensor       = m_sensor;
      // Every fixture the shape creates shares these density, filter, restitution and sensor
      // settings.
      m_shape.createFixtures( m_body, fd );
      // The game object is stored as user data so code holding only the body can reach its object.
      m_body.SetUserData( obj );
      if ( m_sleepInitially )
      {
        m_body.SetAwake( false );
      }
      registerAll();
    }

    /// <summary>
    /// Shared by linkup and the activate message, so both register for updates under the same rule.
    /// </summary>
    private void registerAll()
    {
      GameResource gr = getGameResource();
      if ( m_position != null )
      {
        gr.getUpdateManager().addUpdatable( this );
      }
    }

    /**
     * Catch the events that this component is capable of handling - Destruction
     **/
    public override void unregisterAll()
    {
      // The body is destroyed in its world before the update registration is removed.
      m_body.GetWorld().DestroyBody( m_body );
      deactivate();
    }

    private void deactivate()
    {
      GameResource gr = getGameResource();
      if ( m_position != null )
      {
        gr.getUpdateManager().removeUpdatable( this );
      }
    }

    private Matrix getAnimatedTransform()
    {
      Frame f = m_animate.getAnimationTransform( m_shapeName );
      // The rigid pose is the orientation matrix followed by a translation to the object's
      // position.
      Matrix rigidTransform = m_position.getMatrix() * Matrix.CreateTranslation( m_position.getPosition() );
      // With XNA's row-vector convention, the leftmost factor acts first: the animation frame,
      // then the shape transform, then the object's rigid pose.
      return f.getTransform() * m_animate.getShapeTransform( m_shapeName ) * rigidTransform;
    }

    /**
     * Called once per frame to update the physics body
     **/
    public void update( double dt )
    {
      // Applies a teleport that sendMessage could not apply while the world was locked.
      if ( m_teleported )
      {
        m_body.SetTransform( m_telePos, m_teleAng );
        m_teleported = false;
      }
      if ( m_shapeName != null )
      {
        Matrix animatedTransform = getAnimatedTransform();
        // The transformed origin gives the body position. The transformed unit X axis minus that
        // origin gives a direction, whose atan2 is the angle; for example, (0, 1) gives pi/2.
        Vector3 a = Vector3.Transform( new Vector3( 0, 0, 0 ), animatedTransform );
        Vector3 b = Vector3.Transform( new Vector3( 1, 0, 0 ), animatedTransform ) - a;
        m_body.SetTransform( new Vector2( a.X, a.Y ), (float)Math.Atan2( b.Y, b.X ) );
      }      
      else
      {
        // Here physics drives the object: the body pose is written back with z set to 0.
        m_position.setPosition( new Vector3( m_body.GetPosition(), 0 ) );
        m_position.setMatrix( PhysicsManager.getOrientationMatrix(  m_body ) );
      }
    }

    /**
     * Handle a message sent to this component
     **/
    public override void sendMessage(Message msg)
    {
      if ( msg is MessageTeleport )
      {
        MessageTeleport teleMsg=(MessageTeleport)msg;
        m_teleported = true;
        m_telePos    = new Vector2( teleMsg.getPosition().X , teleMsg.getPosition().Y );
        m_teleAng    = teleMsg.getAngle();
        // Box2D locks the world during a step, and changing a transform then is not allowed. In
        // that case the teleport stays pending for update.
        if ( !getGameResource().getPhysicsManager().getWorld().IsLocked )
        {
          m_body.SetTransform( m_telePos, m_teleAng );
          m_teleported = false;
        }
      }
      if ( msg is MessageReset )
      {
        m_body.SetLinearVelocity( Vector2.Zero );
        m_body.SetAngularVelocity( 0 );
      }
      if ( msg is MessagePush )
      {
        if ( !m_ignorePush )
        {
          MessagePush pushMsg = (MessagePush)msg;
          // The push offset is in body-local coordinates and is turned into a world point. A zero
          // offset, as explosions send, pushes at the body origin.
          m_body.ApplyLinearImpulse( pushMsg.getVelocity(), m_body.GetWorldPoint( pushMsg.getOffset() ) );
        }
      }
      if ( msg is MessageSetAngle )
      {
        MessageSetAngle setAngle = (MessageSetAngle)msg;
        m_body.Rotation = setAngle.getAngle();
      }
      MessageSetCollisionGroup setGroup = msg as MessageSetCollisionGroup;
      if ( setGroup != null )
      {
        for ( Fixture fix = m_body.GetFixtureList(); fix != null; fix = fix.GetNext() ) 
        {
          Filter filter = new Filter();
          fix.GetFilterData( ref filter );
          // The group is shifted down by one: group 0 becomes -1, and group 1 becomes 0, which in
          // Box2D means no group. Fixtures sharing a negative group index never collide with each
          // other.
          filter.groupIndex = (short)( setGroup.getGroup() - 1 );
          fix.SetFilterData( ref filter );
        }
      }

      if ( msg is MessageDeactivate )
      {
        // The early return stops a repeated deactivate from removing the update registration a
        // second time.
        if ( m_body.IsActive() == false )
        {
          return;
        }
        m_body.SetActive( false );
        deactivate();
      }
      if ( msg is MessageActivate )
      {
        if ( m_body.IsActive() == true )
        {
          return;
        }
        m_body.SetActive( true );
        // A reactivated body is woken and its velocities zeroed, so it does not resume the motion
        // it had before deactivation.
        m_body.SetAwake( true );
        m_body.SetLinearVelocity( Vector2.Zero );
        m_body.SetAngularVelocity( 0 );
        registerAll();
      }
    }

    /**
     * Set the velocity of this body (used by the walk controller)
     **/
    public void setVelocity( Vector2 vel )
    {
      m_body.SetLinearVelocity( vel );
    }

    public void setAngle( float ang )
    {
      m_body.Rotation = ang;
    }

    /**
     * Return the velocity of this body (used by the walk controller)
     **/
    public Vector2 getVelocity()
    {
      return m_body.GetLinearVelocity();
    }
    public float getAngularVelocity()
    {
      return m_body.GetAngularVelocity();
    }
    public float   getAngle()
    {
      return m_body.Rotation;
    }

    public Vector2 getPosition()
    {
      return m_body.Position;
    }

    public Body getBody()
    {
      return m_body;
    }

    /// <summary>
    /// Only position X, position Y and rotation are written, as three floats; velocities are not
    /// saved. deserialise reads them back in the same order.
    /// </summary>
    public override void serialise( BinaryWriter bw )
    {
      bw.Write( m_body.Position.X ); bw.Write( m_body.Position.Y ); bw.Write( m_body.Rotation );
    }
    public override void deserialise( BinaryReader br )
    {
      Vector2 p = new Vector2();
      p.X = br.ReadSingle(); p.Y= br.ReadSingle();
      m_body.Position = p;
      m_body.Rotation = br.ReadSingle();
    }
  }
}
