using System;
using System.Collections.Generic;

namespace StickRun
{
  /**
   * Stores collection of all dynamically created objects in a level
   * Message distribution
   * Getting references to objects 
   * Clearing the level
   **/
   class GameObjectManager
  {
    /// <summary>
    /// Objects are kept in insertion order, so every "first" lookup below returns the earliest
    /// added match.
    /// </summary>
    protected List<GameObject> m_gameObjects;
    protected Dictionary<String, Stack<GameObject>> m_pools;
    protected GameResource m_gameResource;
    protected float m_totalSceneHealth;
    protected float m_totalSceneKillScores;
    protected bool m_totalSceneScoreComputable;
    /// <summary>
    /// Counts every lookup call; the query helpers and the message senders each add one, so sending
    /// by type or tag counts twice.
    /// </summary>
    public static int s_numSearches;
    public static int s_maxSearches;
    public static int s_numSpawns;
 
    public int numObjects()
    {
      return m_gameObjects.Count;
    }

    /// <summary>
    /// Reused across calls so that removeMarked allocates nothing per frame; it is always empty
    /// between calls.
    /// </summary>
    private List<GameObject> m_removeList = new List<GameObject>();

    /**
     * Constructor
     **/
    public GameObjectManager( GameResource gameResource )
    {
      m_gameResource = gameResource;
      // Only the maximum is reset here; s_numSearches and s_numSpawns keep counting across
      // managers.
      s_maxSearches = 0;
      m_gameObjects = new List<GameObject>();
      m_pools       = new Dictionary<String, Stack<GameObject>>();
    }

    /**
     * Instatiate an XML defined GameObject 
     * Returns reference to the new GameObject
     **/
    public GameObject addObject( String filename )
    {
      DataNode node = DataNodeResource.getDataNode( filename );
      return addObject( node );
    }

    /**
     * Instatiate a previously loaded XML defined GameObject 
     * Returns reference to the new GameObject
     **/
    public GameObject addObject( DataNode node )
    {
      // Counts spawns from data only; objects added as existing instances are not counted.
      s_numSpawns++;

      // The object receives this manager, so it can be built and linked while the list does not
      // yet hold it.
      GameObject gameObject = new GameObject( node, this, m_gameResource );
      m_gameObjects.Add( gameObject );
      return gameObject;
    }

    /**
     * Instatiate an XML defined GameObject with specified defaults 
     * Returns reference to the new GameObject
     **/
    public GameObject addObject( String filename, DataNode over )
    {
      // A fresh node is read from file each time, so merging the overrides does not change any
      // shared loaded node.
      DataNode node = DataNode.createFromFile( filename );
      node.merge( over );
      s_numSpawns++;
      GameObject gameObject = new GameObject( node, this, m_gameResource );
      m_gameObjects.Add( gameObject );
      return gameObject;
    }

    /**
     * Add an already existing game object
     * Returns reference to the new GameObject
     **/
    public GameObject addObject( GameObject obj )
    {
      // The same instance can be added twice, because duplicates are not checked.
      m_gameObjects.Add( obj );
      return obj;
    }

    /**
     * Scene creator - Instatiates all the gameobjects defined in a scene file
     **/
    public void loadScene( String sceneFile )
    {
      DataNode dataNode = DataNode.createFromFile( sceneFile );
      int n = dataNode.getNodeCount();
      for ( int i = 0; i < n; ++i )
      {
        DataNode obj = dataNode.getNode( i );
        // Child nodes with any other name are skipped. Each "object" node must have a "name"
        // child, which selects the prefab under "Objects/".
        if ( obj.getName() == "object" )
        {          
          String prefab = "Objects/"+ obj.getNode( "name" ).getValue() ;
          // The scene node is merged over the prefab, so values in the scene entry take priority
          // over the prefab defaults.
          addObject( prefab, obj );
        }
      }
    }

    /**
     * Return the first reference to a game object that is the specified type
     **/
    public GameObject getObjectByTypeName( String name )
    {
      s_numSearches++;
      foreach( GameObject obj in m_gameObjects )
      {
        if ( obj.getTypeName() == name )
        {
          return obj;
        }
      }
      // Returns null when no object matches, so callers must check the result.
      return null;
    }

    /**
     * Return the first reference to a game object with 
     * the specified type and tag
     **/
    public GameObject getObjectByTypeAndTagName( String name, String tagName )
    {
      s_numSearches++;
      foreach( GameObject obj in m_gameObjects )
      {
        if ( obj.getTypeName() == name && obj.getTagName() == tagName )
        {
          return obj;
        }
      }
      return null;
    }
    /**
     * Return the first reference to a game object with the specified component
     **/
    public GameObject getObjectByComponentName( String name )
    {
      s_numSearches++;
      foreach( GameObject obj in m_gameObjects )
      {
        if ( obj.hasComponent( name ) )
        {
          return obj;
        }
      }
      return null;
    }

    /**
     * Return a list of the references to all the game object that 
     * are the specified type
     **/
    public List<GameObject> getObjectsByTypeName( String name )
    {
      s_numSearches++;
      List<GameObject> gol = new List<GameObject>();
      foreach( GameObject obj in m_gameObjects )
      {
        if ( obj.getTypeName() == name )
        {
          gol.Add( obj );
        }
      }
      return gol;
    }

    /**
      * Return the first reference to a game object  
      * with the specified tag
      **/
    public GameObject getObjectByTagName( String tag )
    {
      s_numSearches++;
      foreach( GameObject obj in m_gameObjects )
      {
        if ( obj.getTagName() == tag )
        {
          return obj;
        }
      }
      return null;
    }

    /**
     * Return a list of the references to all the game object that 
     * are the specified tag
     **/
    public List<GameObject> getObjectsByTagName( String tag )
    {
      s_numSearches++;
      List<GameObject> gol = new List<GameObject>();
      foreach( GameObject obj in m_gameObjects )
      {
        if ( obj.getTagName() == tag )
        {
          gol.Add( obj );
        }
      }
      return gol;
    } 

    /**
     * Return a list of the references to all the game object that 
     * are the specified type and specified tag
     **/
    public List<GameObject> getObjectsByTypeAndTagName( String name, string tag )
    {
      s_numSearches++;
      List<GameObject> gol = new List<GameObject>();
      foreach( GameObject obj in m_gameObjects )
      {
        if ( obj.getTypeName() == name && obj.getTagName() == tag )
        {
          gol.Add( obj );
        }
      }
      return gol;
    }

    /**
     * Return a list of the references to all the game object
     * containing the specified component
     **/
    public List<GameObject> getObjectsByComponentName( String name )
    {
      s_numSearches++;
      List<GameObject> gol = new List<GameObject>();
      foreach( GameObject obj in m_gameObjects )
      {
        if ( obj.hasComponent( name ) )
        {
          gol.Add( obj );
        }
      }
      return gol;
    }

    /**
     * Take a collection of game objects
     * adding to the list references to the 
     * game objects that satisfy the the finder
     **/
    public void getObjectsByConstraint( IGameObjectFinder finder, List< GameObject > gol ) 
    {
      s_numSearches++;
      foreach( GameObject obj in m_gameObjects )
      {
        if ( finder.satisfies( obj ) )
        {
          gol.Add( obj );
        }
      }
    }
    /**
     * return a  collection of game objects that satisfy constraints
     **/
    public List< GameObject > getObjectsByConstraint( IGameObjectFinder finder ) 
    {
      s_numSearches++;
      List< GameObject > gol = new List< GameObject >();
      foreach( GameObject obj in m_gameObjects )
      {
        if ( finder.satisfies( obj ) )
        {
          gol.Add( obj );
        }
      }
      return gol;      
    }

    /**
     * Return a list of the references to all the individuasl components 
     * that match the specified string
     **/
    public List<GameComponent> getComponentsByComponentName( String name )
    {
      s_numSearches++;
      List<GameComponent> gol = new List<GameComponent>();
      foreach( GameObject obj in m_gameObjects )
      {
        // i holds the count for this object, so objects without the component add nothing.
        for ( int i = obj.numOfComponent( name ), j = 0 ; j < i; j++ )
        {
          gol.Add( obj.getComponent( name, j ) );
        }
      }
      return gol;
    }
    
    /**
     * Send message to all objects
     **/
    public void sendMessageToAll( Message msg )
    {
      // Iterates the live list, so a handler that adds or removes objects during delivery makes
      // the enumerator throw.
      foreach( GameObject obj in m_gameObjects )
      {
        obj.sendMessage( msg );
      }
    }
    
    /**
     * Send message to all objects with specified type
     **/
    public void sendMessageToAllByTypeName( String name, Message msg )
    {
      s_numSearches++;
      // Sends to a snapshot list, so objects spawned by a handler do not receive this message.
      List<GameObject> objs = getObjectsByTypeName( name );
      foreach( GameObject obj in objs )
      {
        obj.sendMessage( msg );
      }
    }

    /**
     * Send message to all objects with specified tag
     **/
    public void sendMessageToAllByTagName( String name, Message msg )
    {
      s_numSearches++;
      List<GameObject> objs = getObjectsByTagName( name );
      foreach( GameObject obj in objs )
      {
        obj.sendMessage( msg );
      }
    }

    /**
     * Destroy all the objects the objectmanager tracks
     * Clear existing pools
     **/
    public void clear()
    {
      // Every object is unregistered before the list is dropped, so its components release their
      // external registrations.
      foreach( GameObject obj in m_gameObjects )
      {
        obj.unregisterAll();
      }
      m_gameObjects.Clear();
      m_totalSceneHealth = 0.0f;
      m_totalSceneKillScores = 0.0f;
      m_totalSceneScoreComputable = false;
      // Pools are emptied but not unregistered, so pooled objects should already be inactive.
      m_pools.Clear();
    }

    /**
     * Go through each game objectb and remove the marked objects 
     **/
    public void removeMarked()
    {
      // Removal is deferred to a second loop, because removing from the list while enumerating it
      // throws.
      foreach( GameObject obj in m_gameObjects )
      {
        if ( obj.isMarkedForDelete() )
        {
          obj.unregisterAll();
          m_removeList.Add( obj );          
        }
      }      
      foreach( GameObject obj in m_removeList )
      {
        m_gameObjects.Remove( obj );
      }
      m_removeList.Clear();
    }

    /**
     * Return the total health and kill scores of the scene
     **/
    public float getTotalSceneScore()
    {
      return m_totalSceneHealth + m_totalSceneKillScores;
    }

    /**
     * Return a reference to the game object the i-th entry in the list
     **/
    public GameObject getByIndex( int index )
    {
      // Throws ArgumentOutOfRangeException unless 0 <= index < numObjects().
      return m_gameObjects[index];
    }
  }
}
