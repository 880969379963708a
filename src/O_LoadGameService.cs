/*
 * Connects the UM_GameServiceManager singleton once, when the object starts.
 */
using SA.Common.Pattern;
using UnityEngine;

public class O_LoadGameService : MonoBehaviour {

	void Start () {
    Singleton<UM_GameServiceManager>.Instance.Connect();
  }

}
