/*
 * Subclasses the library EventManager as a component and keeps its first instance in a static
 * field; later duplicates remove only their component.
 */
using UnityEngine;
using NorvelixLibrary;
using NorvelixLibrary.EventManager;

public class M_EventManager : EventManager
{
	private static M_EventManager instance = null;

	public M_EventManager() {}

	public static M_EventManager Instance
	{
		get
		{
			return instance;
		}
		set
		{

		}
	}

	void Awake ()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			DestroyImmediate (this);
		}
	}
}
