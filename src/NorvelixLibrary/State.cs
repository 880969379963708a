using UnityEngine;

namespace NorvelixLibrary
{
	/// <summary>
	/// Base of the states a StateManager keeps.
	/// </summary>
	public class State : MonoBehaviour
	{
	}
}
