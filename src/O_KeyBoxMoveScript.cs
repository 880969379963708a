/*
 * Scrolls the key box down each frame while the last KEY_BOX_MOVE_CONTROL event switched it on, at
 * a speed scaled to screen height.
 */
using NorvelixLibrary.EnumList;
using UnityEngine;

public class O_KeyBoxMoveScript : MonoBehaviour {

  Transform keyTrans;
  public bool isMove = false;
  public float scrollSpeed = 1500f;

  private float screenHeightRate;

	void Start () {

    // Dividing by 2208: on a 1104-pixel-tall screen the rate is 0.5, so 1500 becomes 750 units per
    // second.
    screenHeightRate = Screen.height / 2208f;
    InitEventListener();
  }


  public void InitEventListener()
  {
    keyTrans = transform;

    M_EventManager.Instance.AddListener(EVENT_TYPE.KEY_BOX_MOVE_CONTROL, OnEvent);
  }

  public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
  {
    switch(eventType)
    {
      case EVENT_TYPE.KEY_BOX_MOVE_CONTROL:
        // The event must carry a bool, cast here without a check.
        OnKeyBoxMoveControl((bool)param);
        break;
    }
  }

  private void OnKeyBoxMoveControl(bool param)
  {
    isMove = param;
  }

  void Update () {
    if(isMove)
    {
      Vector3 tmpPos = keyTrans.position;
      tmpPos.y -= scrollSpeed * screenHeightRate * Time.deltaTime;
      keyTrans.position = tmpPos;
    }
  }

}
