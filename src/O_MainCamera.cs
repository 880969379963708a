/*
 * Drives the orthographic main camera from game events with DOTween: shakes, zoom punches, size
 * changes and a vertical move. Start records the position and size that the normal shake and
 * ANIMATION_FINISH_CONTROL snap or tween back to. FINISH_ANIMATION starts a coroutine that pulls
 * the camera toward pivot every frame until ANIMATION_FINISH_CONTROL posts true. Each event's
 * param is cast to bool or float, so senders must pass that type.
 */
using NorvelixLibrary.EnumList;
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class O_MainCamera : MonoBehaviour
{
  GameObject player;
  public Transform pivot;
  bool isFinish;

  Vector3 firstPosition;
  Camera mainCamera;
  float firstSize;

  void Start()
  {
    InitEventListener();

    player = GameObject.Find("O_Player");
    firstPosition = transform.position;
    isFinish = false;

    mainCamera = GetComponent<Camera>();
    firstSize = mainCamera.orthographicSize;
  }

  private void InitEventListener()
  {
    M_EventManager.Instance.AddListener(EVENT_TYPE.FINISH_ANIMATION, OnEvent);
    M_EventManager.Instance.AddListener(EVENT_TYPE.SHAKE_CAMERA, OnEvent);

    M_EventManager.Instance.AddListener(EVENT_TYPE.ANIMATION_FINISH_CONTROL, OnEvent);
    M_EventManager.Instance.AddListener(EVENT_TYPE.CAMERA_SHAKE_POSITION, OnEvent);
    M_EventManager.Instance.AddListener(EVENT_TYPE.CAMERA_SHAKE_POSITION_SUPER, OnEvent);
    M_EventManager.Instance.AddListener(EVENT_TYPE.CHANGE_CAMERA_SIZE, OnEvent);
    M_EventManager.Instance.AddListener(EVENT_TYPE.CHANGE_CAMERA_SIZE_SUPER, OnEvent);
    M_EventManager.Instance.AddListener(EVENT_TYPE.CAMERA_MOVE_Y, OnEvent);

  }

  public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
  {
    switch (eventType)
    {
      case EVENT_TYPE.FINISH_ANIMATION:
        OnFinishAnimation((bool)param);
        break;
      case EVENT_TYPE.SHAKE_CAMERA:
        OnShakeCamera((bool)param);
        break;
      case EVENT_TYPE.ANIMATION_FINISH_CONTROL:
        OnAnimationFinishControl((bool)param);
        break;
      case EVENT_TYPE.CAMERA_SHAKE_POSITION:
        OnCameraShakePosition((float)param);
        break;
      case EVENT_TYPE.CAMERA_SHAKE_POSITION_SUPER:
        OnCameraShakePositionSuper((float)param);
        break;
      case EVENT_TYPE.CHANGE_CAMERA_SIZE:
        OnChangeCameraSize((float)param);
        break;
      case EVENT_TYPE.CHANGE_CAMERA_SIZE_SUPER:
        OnChangeCameraSizeSuper((float)param);
        break;
      case EVENT_TYPE.CAMERA_MOVE_Y:
        OnCameraMoveY((float)param);
        break;
    }
  }

  private void OnCameraMoveY(float param)
  {
    transform.DOMoveY(param, 0.1f);
  }

  private void OnAnimationFinishControl(bool param)
  {
    isFinish = param;
    // Returns to the position and size recorded in Start.
    transform.DOMove(firstPosition, 0.1f);
    mainCamera.DOOrthoSize(firstSize, 0.1f);
  }

  private void OnShakeCamera(bool isFever)
  {
    mainCamera.DOPause();
    transform.DOPause();

    transform.position = firstPosition;

    if (isFever)
        transform.DOShakePosition(0.2f, 0.3f, 70);

    // Every hit zooms in to 4.6 in 0.1 s and then eases out to 6.5 over 2.5 s; only fever hits
    // shake as well.
    mainCamera.DOOrthoSize(4.6f, 0.1f).OnComplete(() => mainCamera.DOOrthoSize(6.5f, 2.5f));
  }

  private void OnFinishAnimation(bool isInGame)
  {
    // In game the camera also zooms to finishCameraSize; otherwise it only follows pivot's x.
    if (isInGame)
    {
      mainCamera.DOPause();
      mainCamera.DOOrthoSize(SettingVar.finishCameraSize, 0.5f);
      StartCoroutine(FinishAnimation(isInGame));
    }
    else
      StartCoroutine(FinishAnimation(isInGame));
  }

  private void OnChangeCameraSize(float size)
  {
    mainCamera.DOPause();
    mainCamera.DOOrthoSize(size, 0.25f);
  }

  private void OnChangeCameraSizeSuper(float size)
  {
    mainCamera.DOPause();
    // After the zoom to size, the camera always returns to 6.5.
    mainCamera.DOOrthoSize(size, 0.25f).OnComplete(()=>mainCamera.DOOrthoSize(6.5f, 0.5f));
  }

  private void OnCameraShakePosition(float shake)
  {
    transform.DOPause();

    transform.position = firstPosition;

    transform.DOShakePosition(0.2f, shake, 30);
  }

  private void OnCameraShakePositionSuper(float shake)
  {
    transform.DOPause();
    // Unlike the normal shake this skips the snap to firstPosition, so it shakes from wherever the
    // camera is.
    transform.DOShakePosition(0.2f, shake, 30);
  }



  // 결승선 도달 카메라 연출
  public IEnumerator FinishAnimation(bool param)
  {
    // Reset so an earlier true cannot end the loop before it starts; only a later
    // ANIMATION_FINISH_CONTROL with true stops it.
    isFinish = false;
    while (!isFinish)
    {
      Vector3 newPos;
      if (param)
      {
        newPos = new Vector3(pivot.position.x, pivot.position.y, transform.position.z);

        // Covers 3 × deltaTime of the remaining gap each frame: at 60 fps about 5%, so the camera
        // eases in.
        transform.position = Vector3.Lerp(transform.position, newPos, Time.deltaTime * 3);
      }
      else
      {
        newPos = new Vector3(pivot.position.x, transform.position.y, transform.position.z);
        // At 60 fps t is about 16.7; Lerp clamps it to 1, so x jumps straight to pivot each frame.
        transform.position = Vector3.Lerp(transform.position, newPos, Time.deltaTime * 1000);
      }


      yield return null;
    }
  }
}
