using System.Collections.Generic;
using UnityEngine;
using NorvelixLibrary.EnumList;

namespace NorvelixLibrary.EventManager
{
	/// <summary>
	/// Keeps the listeners of each event type and posts events to them in the order they were added.
	/// </summary>
	public class EventManager : MonoBehaviour
	{
		public delegate void OnEvent(EVENT_TYPE eventType, Component sender, object param = null);

		private Dictionary<EVENT_TYPE, List<OnEvent>> listeners = new Dictionary<EVENT_TYPE, List<OnEvent>>();

		public void AddListener(EVENT_TYPE eventType, OnEvent listener)
		{
			List<OnEvent> listenList;
			if (!listeners.TryGetValue(eventType, out listenList))
			{
				listenList = new List<OnEvent>();
				listeners.Add(eventType, listenList);
			}
			listenList.Add(listener);
		}

		public void PostNotification(EVENT_TYPE eventType, Component sender, object param = null)
		{
			List<OnEvent> listenList;
			if (!listeners.TryGetValue(eventType, out listenList))
			{
				return;
			}

			// A copy, so a listener may add listeners while the event is posted.
			foreach (OnEvent listener in listenList.ToArray())
			{
				listener(eventType, sender, param);
			}
		}

		public void RemoveAllExceptEvent(EVENT_TYPE eventType)
		{
			List<EVENT_TYPE> removeList = new List<EVENT_TYPE>();
			foreach (EVENT_TYPE key in listeners.Keys)
			{
				if (key != eventType)
				{
					removeList.Add(key);
				}
			}
			foreach (EVENT_TYPE key in removeList)
			{
				listeners.Remove(key);
			}
		}
	}
}
