/*
 * Message with no data; its type alone is the signal.
 */
using Microsoft.Xna.Framework;

namespace StickRun
{
    class MessageTrigger : Message
    {
        public MessageTrigger()
        {
        }
    }
}
