using UnityEngine;
using NorvelixLibrary.EnumList;

namespace NorvelixLibrary
{
	/// <summary>
	/// A script that takes events from the event manager through OnEvent.
	/// </summary>
	public interface IEventListener
	{
		void OnEvent(EVENT_TYPE eventType, Component sender, object param = null);
	}
}
