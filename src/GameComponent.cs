/*
 * Base class for components attached to a game object. baseInitialise records the name, resource,
 * object manager and owning object, and marks the component as initialised. Subclasses override
 * componentInitialise to read their data. They may also override the other virtual hooks, which
 * cover linking to sibling components, messages, serialisation and cleanup; all of these do
 * nothing by default.
 */
using System;
using System.IO;


namespace StickRun { 
	internal class GameComponent {

		public GameComponent() { }
		//--------------------------------------------------------------
		public void baseInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
		{
			mb_name = name;
			mb_resource = gameResource;
			mb_gameObjectManager = objectManager;
			mb_root = gameObject;
            // isInitialised reports true only after this method has run.
            m_initialised = true;
		}
		//-------------------------------------------------------------------
        public bool isInitialised()
        {
            return m_initialised;
        }
		//--------------------------------------------------------------
		public string getName()
		{
			return this.mb_name;
		} 

		//--------------------------------------------------------------
		public virtual void linkup()
		{
		}

		//--------------------------------------------------------------
		public virtual void sendMessage(Message msg)
		{
		}

		//--------------------------------------------------------------
		public GameObject getRootObject()
		{
			// This and the protected getters return null until baseInitialise has run.
			return mb_root;
		}

        /// <summary>
        /// Used to serialise state
        /// </summary>
        /// <param name="bw">binary writer</param>
        public virtual void serialise(BinaryWriter bw)
        {

        }


        //--------------------------------------------------------------
        /// <summary>
        /// Used to deserialise state
        /// </summary>
        /// <param name="br">Binary reader</param>
        public virtual void deserialise(BinaryReader br)
        {

        }

        /// <summary>
        /// Unlike the other hooks, this one has no usable default: a subclass that does not
        /// override it throws when initialised, and the component name appears in the exception
        /// message.
        /// </summary>
        public virtual void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject) {
            throw new Exception("component initialise not implemented for " + name);
        }

        public virtual void unregisterAll() {
            
        }


		//--------------------------------------------------------------
		protected GameObjectManager getObjectManager()
		{
			return mb_gameObjectManager;
		}
		//-------------------------------------------------------------------
		protected GameResource getGameResource()
		{
			return mb_resource;
		}


		//-------------------------------------------------------------------
		private string mb_name;
		private GameResource mb_resource;
		private GameObjectManager mb_gameObjectManager;
		private GameObject mb_root;
        private bool m_initialised;

		//-------------------------------------------------------------------
	}
}
