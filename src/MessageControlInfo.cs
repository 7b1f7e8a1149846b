/*
 * Carries one frame of control input to an object: the control info, the pad index it belongs to
 * and the frame's time delta, all fixed when constructed.
 */
namespace StickRun
{
    class MessageControlInfo : Message
    {
        public MessageControlInfo(IControlInfo info, int index, double dt)
        {
            m_dt = dt;
            m_padIndex = index;
            m_info = info;
        }

        public double getTimeDelta()
        {
            return m_dt;
        }

        public IControlInfo getControlInfo()
        {
            return m_info;
        }

        public int getPadIndex()
        {
            return m_padIndex;
        }

        IControlInfo m_info;

        int m_padIndex;

        double m_dt;

    }
}
