namespace JalneRen
{
	/// <summary>
	/// Table of handlers, one per (event, state) pair. HandleEvent runs the handler added for the
	/// event in the current state and ignores the event in any other state; the handlers set the
	/// next state themselves.
	/// </summary>
	public class StateMachine
	{
		public delegate void EventHandler();

		public int state;

		private EventHandler[,] _handlers;

		public StateMachine(int nrOfStates, int nrOfEvents)
		{
			_handlers = new EventHandler[nrOfEvents, nrOfStates];
		}

		public void AddEventHandler(int eventId, int stateId, EventHandler handler)
		{
			_handlers[eventId, stateId] += handler;
		}

		public void HandleEvent(int eventId)
		{
			EventHandler handler = _handlers[eventId, state];
			if (handler != null)
				handler();
		}
	}
}
