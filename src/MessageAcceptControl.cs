/*
 * Carries the object that has accepted control back to whoever asked for it.
 */
namespace StickRun
{
	class MessageAcceptControl : Message
	{
		public MessageAcceptControl(GameObject controlledObject)
		{
			m_controlledObject = controlledObject;
		}

		public GameObject getControlledObject()
		{
			return m_controlledObject;
		}

		private GameObject	m_controlledObject;
	};
}
