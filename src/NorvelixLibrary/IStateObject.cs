/*
 * A contract for objects that are told through OnChangeState when a state changes.
 */
namespace NorvelixLibrary
{
	public interface IStateObject
	{
		void OnChangeState(State state);
	}
}
