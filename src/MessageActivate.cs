/*
 * A single shared, stateless activate message is handed out by get.
 */
namespace StickRun
{
	class MessageActivate : Message
	{
		public static MessageActivate get()
		{
			return s_this;
		}

		private MessageActivate()
		{
		}

		private static MessageActivate s_this = new MessageActivate();
	}
}
