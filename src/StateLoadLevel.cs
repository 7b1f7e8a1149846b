namespace StickRun
{
    /// <summary>
    /// Loads the scene named in the current game info, then hands over to the game.
    /// </summary>
    class StateLoadLevel : State
    {
        GameResource m_resource;

        public StateLoadLevel(GameResource res)
        {
            m_resource = res;
        }

        public override void draw()
        {
        }

        public override void enter()
        {
            m_resource.getGameObjectManager().loadScene(m_resource.getCurrentGameInfo().m_levelName);
        }

        public override void exit()
        {
        }

        public override string getTransition()
        {
            return "game";
        }

        public override void update(double deltaTime)
        {
        }

        public override string getName()
        {
            return "load_level";
        }
    }
}
