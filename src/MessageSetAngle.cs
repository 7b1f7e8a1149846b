/*
 * Message carrying one float angle fixed at construction; its units are not set here.
 */
namespace StickRun
{
    class MessageSetAngle : Message
    {
        private float m_angle;

        public MessageSetAngle(float angle)
        {
            m_angle = angle;
        }

        public float getAngle()
        {
            return m_angle;
        }
    }
}
