/*
 * Plays a configured sound cue whenever the owning object is sent a destroyed message. The cue
 * name is read once at initialisation and the position component is cached at linkup; after that,
 * sendMessage reacts only to MessageDestroyed.
 */
namespace StickRun
{
    class ComponentDestroyedSound : GameComponent
    {
        public override void componentInitialise(string name, DataNode node, GameResource gameResource, GameObjectManager objectManager, GameObject gameObject)
        {
            // The cue name comes from the sound_cue child node.
            m_soundCue = node.getNode("sound_cue").getValue();
        }

        public override void linkup()
        {
            m_compPos = (ComponentPosition)getRootObject().getComponent("position");
        }

        public override void unregisterAll()
        {

        }

        public override void sendMessage(Message msg)
        {
            if (msg is MessageDestroyed)
            {
                if (m_compPos != null)
                {
                    getGameResource().getAudioManager().playCue(m_soundCue);
                }
                else
                {
                    getGameResource().getAudioManager().playCue(m_soundCue);
                }
            }
        }

        private string m_soundCue;

        private ComponentPosition m_compPos;
    }
}
