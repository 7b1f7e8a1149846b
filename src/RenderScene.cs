/*
 * Holds an ordered list of render passes, each with a camera index and its own list of
 * renderables, plus a list of position components. Render lists are guarded by m_mutex and the
 * position list by m_mutexPos, so registration can run while another thread renders. preRender
 * calls lockPos on every registered position. render then draws an inclusive range of passes, each
 * with the camera its pass names.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Windows;

namespace StickRun
{
  class RenderScene
  {
    /// <summary>
    /// Indexes m_cameras and cc, so a pass camera index must be below this value.
    /// </summary>
    public static int s_maxCameras = 2;
    public int m_currentPass;
    GameResource m_gameResource;

    float m_dots;
    private List<RenderPass> m_renderList = new List<RenderPass>();
    private Camera [] m_cameras= new Camera[s_maxCameras];
    private object m_mutex = new object();
    private object m_mutexPos = new object();

    public RenderScene( GameResource gr )
    {
      m_gameResource = gr;
      // Queue passes in order to render
      m_renderList.Add( new RenderPass( "sky", 0 ) );
      m_renderList.Add( new RenderPass( "bg", 0 ) );
      m_renderList.Add( new RenderPass( "lines", 0 ) );
      m_renderList.Add( new RenderPass( "fg", 0 ) );
      m_renderList.Add( new RenderPass( "fg2", 0 ) );
      m_renderList.Add( new RenderPass( "light", 0 ) );
      m_renderList.Add( new RenderPass( "overlay", 1 ) );

      // Initialise the camera collection
      m_cameras[0] = new Camera();
      m_cameras[1] = new Camera();      
    }

    private Camera [] cc= new Camera[s_maxCameras];
    private List<ComponentPosition> m_posComp = new List<ComponentPosition>();
    public void registerPosComp( ComponentPosition r )
    {
      lock( m_mutexPos )
      {
        m_posComp.Add( r );
      }
    }

    public void deregisterPosComp( ComponentPosition r )
    {
      lock( m_mutexPos )
      {
        m_posComp.Remove( r );
      }
    }
    
    // Add a part that has render to the queue of render items
    public void registerRenderableFirst( IGameRenderable r, int passIndex )
    {
      lock( m_mutex )
      {
        // The Contains check keeps a renderable from appearing twice in one pass. Inserting at
        // index 0 makes it draw before everything already in that pass.
        if ( !m_renderList[passIndex].m_renderList.Contains( r ) )
        {
          m_renderList[passIndex].m_renderList.Insert(0, r );
        }
      }
    }
    // Add a part that has render to the queue of render items
    public void registerRenderable( IGameRenderable r, int passIndex )
    {
      lock( m_mutex )
      {
        if ( !m_renderList[passIndex].m_renderList.Contains( r ) )
        {
          m_renderList[passIndex].m_renderList.Add( r );
        }
      }
    }

    // Remove a part that has render so we dont render
    public void deregisterRenderable( IGameRenderable r, int passIndex )
    {
      lock( m_mutex )
      {
        // Removing a renderable that is not in the pass leaves the list unchanged.
        m_renderList[passIndex].m_renderList.Remove( r );
      }
    }

    // Empty the queue
    public void clear()
    {
      lock( m_mutex )
      {      
        // Only the contents are emptied: the passes themselves and the position list remain.
        for ( int i = 0 ; i < m_renderList.Count ; i++ )
        {
          m_renderList[i].m_renderList.Clear();
        }
      }
    }
    
    public void preRender()
    {
      lock( m_mutexPos )
      {      
        // The position lock is held so the list cannot change while lockPos is called on each
        // entry.
        foreach( ComponentPosition p in m_posComp )
        {
          p.lockPos();
        }
      }
    }

    // Render the contents of the queue
    public void render( int start, int end )
    {
      lock( m_mutex )
      {      
        // The end index is inclusive. For example, render(0, 5) draws sky through light, and
        // render(6, 6) draws only overlay. m_currentPass records which pass is being drawn.
        for ( int i = start; i <= end; i++ )
        {
          RenderPass r = m_renderList[ i ];
          m_currentPass = i;
          // Render all non-specific parts in each pass
          foreach( IGameRenderable part in r.m_renderList )
          {
            part.render( m_cameras[r.m_cameraIndex] );
          }
        }
      }
    }

    public Camera getCamera()
    {
      // Only camera 0 is returned; camera 1 is reached only through passes that name it.
      return m_cameras[0];
    }

    public enum SamplerModes
    {
      eNormalWrap,   ePointWrap,    eNormalClamp,    ePointClamp,    eMax
    }
    public enum DepthModes
    {
      eDepthOn,   eDepthOff,  eReadOnly,   eAlways,   eStencilWriteAlways,   eStencilZeroOnly,   eMax
    }
    public enum BlendModes
    {
      eDefault,  eAdditive,    eAlphaAdd,    eMax
    }
    public enum RasterizerModes
    {
      eDefault,    eMax
    }
  }
  class RenderPass
  {
    /// <summary>
    /// Must be below RenderScene.s_maxCameras, because it indexes the camera array.
    /// </summary>
    public int m_cameraIndex;
    public String m_name;
    public List< IGameRenderable > m_renderList = new List< IGameRenderable >();
    public RenderPass( String name, int cameraIndex )
    {
      m_cameraIndex = cameraIndex;
      m_name        = name;
    }
  }
}
