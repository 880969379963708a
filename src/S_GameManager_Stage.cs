/*
 * An empty State subclass that adds no members or behaviour.
 */
using NorvelixLibrary;

namespace S.GameManager
{
	public class S_GameManager_Stage : State
	{
	}
}
