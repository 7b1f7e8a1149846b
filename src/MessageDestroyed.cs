/*
 * One shared destroyed message; the private constructor leaves get() as the only source.
 */
namespace StickRun
{
    class MessageDestroyed : Message
    {
        public static MessageDestroyed get()
        {
            return s_this;
        }

        private MessageDestroyed()
        {

        }

        static private MessageDestroyed s_this = new MessageDestroyed();
    }
}
