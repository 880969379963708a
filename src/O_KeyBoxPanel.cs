/*
 * Touches on the panel post CLICK_KEY_BOX with false, and FALSE_TOUCH_IMAGE with the screen
 * position of the press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using NorvelixLibrary.EnumList;

//가짜 터치 처리
public class O_KeyBoxPanel : MonoBehaviour, IPointerDownHandler {

	void Start () {
	
	}

  public void OnPointerDown(PointerEventData eventData)
  {
    M_EventManager.Instance.PostNotification(EVENT_TYPE.CLICK_KEY_BOX, this, false);

    M_EventManager.Instance.PostNotification(EVENT_TYPE.FALSE_TOUCH_IMAGE, this, eventData.position);
  }
	
}
