/*
 * Pressing the key box itself posts CLICK_KEY_BOX with true, marking a real touch.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using NorvelixLibrary.EnumList;

public class O_KeyBox : MonoBehaviour, IPointerDownHandler
{

  public void OnPointerDown(PointerEventData eventData)
  {
    
    M_EventManager.Instance.PostNotification(EVENT_TYPE.CLICK_KEY_BOX, this, true);

  }

}
