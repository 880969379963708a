/*
 * Background sprite that answers M_EventManager events with DOTween scale, shake and fade tweens.
 * Start registers the listener and records the start position that camera shakes snap back to. In
 * practice mode it also picks the sprite at the game manager's nowMartial index, which must lie
 * inside backImage.
 */
using NorvelixLibrary.EnumList;
using DG.Tweening;
using UnityEngine;

public class O_Background : MonoBehaviour {

  public Sprite[] backImage;

  Vector3 firstPosition;

  void Start () {

    InitEventListener();
    firstPosition = transform.position;

    if (M_GameManager.Instance.isPractice)
    {
      GetComponent<SpriteRenderer>().sprite = backImage[M_GameManager.Instance.nowMartial];
    }

  }

  private void InitEventListener()
  {
    M_EventManager.Instance.AddListener(EVENT_TYPE.SHAKE_CAMERA, OnEvent);
    M_EventManager.Instance.AddListener(EVENT_TYPE.DO_SIZE, OnEvent);
    M_EventManager.Instance.AddListener(EVENT_TYPE.SHAKE_POSITION, OnEvent);
    M_EventManager.Instance.AddListener(EVENT_TYPE.FINISH_ANIMATION, OnEvent);
    M_EventManager.Instance.AddListener(EVENT_TYPE.REVIVE_BACKGROUND, OnEvent);

  }

  public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
  {

    switch(eventType)
    {
      case EVENT_TYPE.SHAKE_CAMERA:
        OnShakeCamera();
        break;
      case EVENT_TYPE.DO_SIZE:
        // DO_SIZE and SHAKE_POSITION must carry a float, used as the tween duration in seconds.
        OnDoSize((float)param);
        break;
      case EVENT_TYPE.SHAKE_POSITION:
        OnShakePosition((float)param);
        break;
      case EVENT_TYPE.FINISH_ANIMATION:
        OnFinishAnimation();
        break;
      case EVENT_TYPE.REVIVE_BACKGROUND:
        OnReviveBackground();
        break;
    }
  }

  private void OnDoSize(float param)
  {
    // Pausing running tweens first keeps an earlier scale or shake from fighting this one.
    transform.DOPause();
    transform.DOScale(SettingVar.finishBackSize, param);
  }

  private void OnShakePosition(float param)
  {
    transform.DOPause();
    transform.DOShakePosition(param, SettingVar.finishBackShake, 70);
  }

  private void OnShakeCamera()
  {
    // A shake ends where it started, so one paused part-way by the next hit would leave its
    // offset; snapping back first keeps repeated shakes from drifting.
    transform.DOPause();
    transform.position = firstPosition;
    transform.DOShakePosition(0.2f, SettingVar.shakeBackPower, 70);
    // Punches the scale to shakeBackSize in 0.2 s, then eases back to firstBackSize over 0.5 s.
    transform.DOScale(SettingVar.shakeBackSize, 0.2f).
      OnComplete(() => transform.DOScale(SettingVar.firstBackSize, 0.5f));

  }

  private void OnFinishAnimation()
  {
    GetComponent<SpriteRenderer>().DOFade(0, 0.4f);
  }

  private void OnReviveBackground()
  {
    // Revives only to alpha 0.2, not to full opacity.
    GetComponent<SpriteRenderer>().DOFade(0.2f, 0.4f);
  }

}
