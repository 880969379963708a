/*
 * An empty State subclass that adds nothing to State.
 */
using NorvelixLibrary;

namespace S.GameManager
{
	public class S_GameManager_Title : State
	{
	}
}
