/*
 * Posts PRACTICE_LATE on each frame while this key box is lower than one key-box gap below zero.
 */
using UnityEngine;
using NorvelixLibrary.EnumList;

public class O_KeyBoxLate : MonoBehaviour {

  Transform trans;

  void Start () {
    trans = transform;
  }

  void Update () {

    if (trans.position.y < -SettingVar.keyBoxHeightGap)
    {
     M_EventManager.Instance.PostNotification(EVENT_TYPE.PRACTICE_LATE, this);
    }
  }

}
