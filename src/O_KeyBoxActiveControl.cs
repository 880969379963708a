/*
 * Deactivates the key box once it falls below 2.5 key-box gaps under world zero.
 */
using UnityEngine;

public class O_KeyBoxActiveControl : MonoBehaviour {

  Transform trans;

	void Start () {
    trans = transform;
  }
	
	void Update () {
    if (trans.position.y < -SettingVar.keyBoxHeightGap * 2.5f)
    {
      gameObject.SetActive(false);
    }
	}

}
