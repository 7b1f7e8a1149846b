/*
 * A single shared deactivate message instance is returned by get.
 */
namespace StickRun
{
	class MessageDeactivate : Message
	{
		public static MessageDeactivate get()
		{
			return s_this;
		}

		private MessageDeactivate()
		{
		}

		private static MessageDeactivate s_this = new MessageDeactivate();
	}
}
