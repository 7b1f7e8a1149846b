/*
 * Defines the base Message type and two messages: one carries the owning human player, and a reset
 * message carries no data.
 */
using Microsoft.Xna.Framework;

namespace StickRun
{
  public class Message
  {
  }
  class MessageSetOwner : Message
  {
    ComponentHumanPlayer m_owner;
    public MessageSetOwner( ComponentHumanPlayer owner )
    {
      m_owner = owner;
    }
    public ComponentHumanPlayer getOwner()
    {
      return m_owner;
    }
  }

  class MessageReset : Message
  {
    public MessageReset()
    {
    }
  }
}
