using System.Collections.Generic;
using UnityEngine;

namespace NorvelixLibrary
{
	/// <summary>
	/// Keeps the states of its object.
	/// </summary>
	public class StateManager : MonoBehaviour
	{
		private List<State> stateList = new List<State>();

		public void AddState(State state)
		{
			stateList.Add(state);
		}
	}
}
