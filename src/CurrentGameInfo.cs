/*
 * Holds the state of the game in progress: mode flags, level name, running and rendering flags,
 * speed and outcome. complete and fail exclude each other: whichever is called first wins until
 * reset. reset clears both outcomes and sets speed back to 1, but keeps
 * m_completedLastLevelAttempted, which only resetCompletedLastLevelAttempted clears.
 */
namespace StickRun
{
    public class Cue 
    {
    };


    class CurrentGameInfo
    {
        public bool m_customLevel = false;
        public bool m_isVs = false;
        public bool m_isTeamVs = false;
        public bool m_running = false;
        public bool m_rendering = false;
        public string m_levelName = "";
        public bool m_fromPreMenu = false;

        private bool m_complete = false;
        private double m_gameSpeed = 1.0f;
        /// <summary>
        /// Set by complete and kept across reset, so it still holds after a new attempt starts.
        /// </summary>
        private bool m_completedLastLevelAttempted = false;
        private bool m_failure = false;

        public bool m_cameraStyle = false;

        public void reset()
        {
            m_complete = false;
            m_failure = false;
            m_gameSpeed = 1.0f;
        }

        public void complete()
        {
            // complete after a failure has no effect.
            if (!m_failure)
            {
                m_complete = true;
                m_completedLastLevelAttempted = true;
            }
        }

        public void fail()
        {
            // fail after completion has no effect.
            if (!m_complete)
                m_failure = true;
        }

        /// <summary>
        /// True once either outcome has been recorded.
        /// </summary>
        public bool isFinished()
        {
            if (m_complete || m_failure)
                return true;
            return false;
        }

        public bool isComplete()
        {
            return m_complete;
        }

        public bool isFailure()
        {
            return m_failure;
        }

        public double getGameSpeed()
        {
            return m_gameSpeed;
        }

        public void setGameSpeed(double speed)
        {
            m_gameSpeed = speed;
        }

        public bool completedLastLevelAttempted()
        {
            return m_completedLastLevelAttempted;
        }

        public void resetCompletedLastLevelAttempted()
        {
            m_completedLastLevelAttempted = false;
        }
    }
}
