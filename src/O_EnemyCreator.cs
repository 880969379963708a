/*
 * Spawns pooled enemies off-screen that fly at the player on key-box events, and resolves the
 * enemy from the previous event when the next one arrives. CreateEnemy places a new enemy on the
 * left or right, then MoveEnemy sends it in and updates beforeEnemyObject and
 * beforeEnemyCreatePos, the state the handlers share. A correct pass knocks the previous enemy
 * back to its spawn point, a false one sends it across to the other side, and the attack effect
 * flashes blue or red. During fever enemies pile up at the player until the fever ends, and super
 * passes run their own spawn-and-hit sequence.
 */
using UnityEngine;
using NorvelixLibrary.EnumList;
using EZObjectPools;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;

public class O_EnemyCreator : MonoBehaviour {

  Transform attackEffect;
  public GameObject attackEffectObject;
  public Transform pivot;

  EZObjectPool enemyPool;

  Transform player;

  float screenWidth, screenHeight;

  /// <summary>
  /// Key of the last pass event; CreateEnemy reads it to choose the spawn side.
  /// </summary>
  int nowKey;


  public Sprite[] attackSprite;
  public Sprite[] damageSprite;

  /// <summary>
  /// The latest enemy and its spawn point; MoveEnemy copies them into the before pair, which the
  /// next event resolves.
  /// </summary>
  Vector3 nowEnemyCreatePos;
  Vector3 beforeEnemyCreatePos;
  GameObject nowEnemyObject;
  GameObject beforeEnemyObject;

  /// <summary>
  /// World x half a screen beyond the left and right edges, so enemies spawn off-screen.
  /// </summary>
  float leftCreatePosX;
  float rightCreatePosX;

  List<GameObject> feverEnemyList = new List<GameObject>();
  List<Vector3> feverEnemyPositionList = new List<Vector3>();

  /// <summary>
  /// True until the first SUPER_PASS; set true again when a super run ends with a real key.
  /// </summary>
  private bool isSuperFirst = true;

  void Start()
  {
    attackEffect = attackEffectObject.transform;

    InitEventListener();

    enemyPool = GetComponent<EZObjectPool>();

    player = GameObject.Find("O_Player").transform;

    screenWidth = Screen.width;
    screenHeight = Screen.height;
    // With a 1080-pixel-wide screen these are screen x -540 and 1620, half a screen outside each
    // edge.
    leftCreatePosX = Camera.main.ScreenToWorldPoint(new Vector3(-screenWidth * 0.5f, 0, -2.5f)).x;
    rightCreatePosX = Camera.main.ScreenToWorldPoint(new Vector3(screenWidth + screenWidth * 0.5f, 0, -2.5f)).x;

    OnPassKeyBox(0);
    // MoveEnemy shows the attack effect even for this first enemy, so it is hidden straight away.
    attackEffectObject.SetActive(false);

  }

  private void InitEventListener()
  {
    M_EventManager.Instance.AddListener(EVENT_TYPE.PASS_KEY_BOX, OnEvent);
    M_EventManager.Instance.AddListener(EVENT_TYPE.FALSE_KEY_BOX, OnEvent);

    M_EventManager.Instance.AddListener(EVENT_TYPE.FEVER_KEY_BOX, OnEvent);
    M_EventManager.Instance.AddListener(EVENT_TYPE.FEVER_END_KEY_BOX, OnEvent);

    M_EventManager.Instance.AddListener(EVENT_TYPE.SUPER_PASS, OnEvent);
  }

  public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
  {
    // Every case but FALSE_KEY_BOX casts param to int, so those events must carry one.
    switch (eventType)
    {
      case EVENT_TYPE.PASS_KEY_BOX:
        OnPassKeyBox((int)param);
        break;
      case EVENT_TYPE.FALSE_KEY_BOX:
        OnFalseKeyBox();
        break;
      case EVENT_TYPE.FEVER_KEY_BOX:
        OnFeverBox((int)param);
        break;
      case EVENT_TYPE.FEVER_END_KEY_BOX:
        OnFeverEndBox((int)param);
        break;
      case EVENT_TYPE.SUPER_PASS:
        OnSuperPass((int)param);
        break;
    }
  }

  /// <summary>
  /// The first SUPER_PASS zooms the camera out and knocks back the enemy already at the player;
  /// later ones with param -1 each spawn and hit one more enemy, and any other param ends the run
  /// by resuming the normal flow with that key.
  /// </summary>
  private void OnSuperPass(int param)
  {
    if(isSuperFirst)
    {
      M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_CAMERA_SIZE, this, 6.5f);

      M_SoundManager.Instance.infinityHit.Play();
      M_EventManager.Instance.PostNotification(EVENT_TYPE.CAMERA_SHAKE_POSITION_SUPER, this, 2.5f);
      // After Start the normal flow leaves the latest enemy here, so this sends it back to its
      // spawn over 1 s.
      beforeEnemyObject.transform.DOMove(beforeEnemyCreatePos, 1);
      StartCoroutine(UnactiveEnemyObject(beforeEnemyObject, 1));

      isSuperFirst = false;

      attackEffect.gameObject.GetComponent<SpriteRenderer>().color = Color.blue;
      attackEffect.transform.position = pivot.transform.position + new Vector3(0, 1, 0);

      attackEffect.DOKill();
      attackEffect.localScale = new Vector3(0.2f, 0.2f, 0.2f);

      attackEffect.up = beforeEnemyCreatePos - player.transform.position;

      attackEffectObject.SetActive(true);
      attackEffect.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.1f, 10).
      OnComplete(() => attackEffectObject.SetActive(false));
    }
    else
    {
      if (param == -1)
      {
        StartCoroutine(SuperEnemyMove());
      }
      else
      {
        // Cleared because that enemy was already sent off by the first super pass, so OnPassKeyBox
        // must not move it again.
        beforeEnemyObject = null;
        OnPassKeyBox(param);
        isSuperFirst = true;
      }
    }


  }

  private void OnFeverBox(int key)
  {
    nowKey = key;
    // A fever hit leaves the enemy standing at the player; it is sent back when the fever ends.
    feverEnemyList.Add(beforeEnemyObject);
    feverEnemyPositionList.Add(beforeEnemyCreatePos);
    CreateEnemy(nowKey);
    // With isFever true, MoveEnemy only flies the new enemy in and records it as the previous one.
    MoveEnemy(true, true);
  }

  private void OnFeverEndBox(int param)
  {
    // The last enemy of the fever stands too.
    feverEnemyList.Add(beforeEnemyObject);
    feverEnemyPositionList.Add(beforeEnemyCreatePos);
    for(int i=0; i<feverEnemyList.Count; i++)
    {
      // Each enemy left standing flies back to its own spawn point; both lists share an index, so
      // they must always be added to and cleared together.
      feverEnemyList[i].transform.DOMove(feverEnemyPositionList[i], Random.Range(0.7f, 0.9f));
      StartCoroutine(UnactiveEnemyObject(feverEnemyList[i], 0.8f));
    }

    feverEnemyList.Clear();
    feverEnemyPositionList.Clear();
    // Cleared because the last fever enemy is already flying back, so OnPassKeyBox must not
    // resolve it again.
    beforeEnemyObject = null;
    OnPassKeyBox(param);

  }

  private void OnPassKeyBox(int key)
  {
    nowKey = key;
    CreateEnemy(nowKey);
    MoveEnemy(true, false);
  }

  private void OnFalseKeyBox()
  {
    // nowKey is unchanged, so the replacement comes from the same side as the last pass.
    CreateEnemy(nowKey);
    MoveEnemy(false, false);
  }


  /// <summary>
  /// Spawns on a random side, flies to pivot in 0.2 s, then hits and sends back this same enemy
  /// rather than the previous one, leaving beforeEnemyObject untouched.
  /// </summary>
  public IEnumerator SuperEnemyMove()
  {
    float tmpY = Random.Range(player.transform.position.y, Camera.main.ScreenToWorldPoint(new Vector2(0, screenHeight)).y);

    Vector3 tmpCreatePos;
    if (Random.Range(0, 2) == 0) //왼쪽
    {
      tmpCreatePos = new Vector3(leftCreatePosX, tmpY, -2.5f);
      enemyPool.TryGetNextObject(tmpCreatePos, Quaternion.identity, out nowEnemyObject);

      nowEnemyObject.transform.localScale = new Vector3(-0.8f, nowEnemyObject.transform.localScale.y, nowEnemyObject.transform.localScale.z);
      nowEnemyObject.transform.right = player.transform.position - nowEnemyObject.transform.position;
    }
    else
    {
      tmpCreatePos = new Vector3(rightCreatePosX, tmpY, -2.5f);
      enemyPool.TryGetNextObject(tmpCreatePos, Quaternion.identity, out nowEnemyObject);
      nowEnemyObject.transform.localScale = new Vector3(0.8f, nowEnemyObject.transform.localScale.y, nowEnemyObject.transform.localScale.z);

      nowEnemyObject.transform.right = -(player.transform.position - nowEnemyObject.transform.position);
    }

    nowEnemyObject.GetComponent<SpriteRenderer>().sprite = attackSprite[Random.Range(0, attackSprite.Length)];

    nowEnemyCreatePos = tmpCreatePos;
    // Kept for after the wait, since the next super hit may spawn into nowEnemyObject meanwhile.
    GameObject tmpEnemyObject = nowEnemyObject;

    nowEnemyObject.transform.DOMove(pivot.transform.position, 0.2f);

    yield return new WaitForSeconds(0.2f);

    // Hit feedback fires after the 0.2 s flight: a zoom to 4.0 and back to 6.5, the sound, and a
    // 0.5 shake.
    M_EventManager.Instance.PostNotification(EVENT_TYPE.TOUCH_EFFECT, this, 0.2f);
    M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_CAMERA_SIZE_SUPER, this, 4.0f);

    M_SoundManager.Instance.infinityHit.Play();
    M_EventManager.Instance.PostNotification(EVENT_TYPE.CAMERA_SHAKE_POSITION_SUPER, this, 0.5f);

    tmpEnemyObject.GetComponent<SpriteRenderer>().sprite = damageSprite[Random.Range(0, damageSprite.Length)];
    tmpEnemyObject.transform.DOMove(tmpCreatePos, 1);
    StartCoroutine(UnactiveEnemyObject(tmpEnemyObject, 1));


    attackEffect.gameObject.GetComponent<SpriteRenderer>().color = Color.blue;
    attackEffect.transform.position = pivot.transform.position + new Vector3(0, 1, 0);

    attackEffect.DOKill();
    attackEffect.localScale = new Vector3(0.2f, 0.2f, 0.2f);

    attackEffect.up = tmpCreatePos - pivot.transform.position;

    attackEffectObject.SetActive(true);
    attackEffect.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.1f, 10).
    OnComplete(() => attackEffectObject.SetActive(false));

  }


  private void CreateEnemy(int key)
  {
    float tmpY = Random.Range(player.transform.position.y, Camera.main.ScreenToWorldPoint(new Vector2(0, screenHeight)).y);

    Vector3 tmpCreatePos;

    // The side comes from nowKey: 0 and 1 spawn on the left, any other value on the right.
    if (nowKey == 0 || nowKey == 1)
    {
      tmpCreatePos = new Vector3(leftCreatePosX, tmpY, -2.5f);
      enemyPool.TryGetNextObject(tmpCreatePos, Quaternion.identity, out nowEnemyObject);

      // Left spawns mirror the sprite with a negative x scale and aim transform.right at the
      // player; right spawns aim it away from the player instead.
      nowEnemyObject.transform.localScale = new Vector3(-0.8f, nowEnemyObject.transform.localScale.y, nowEnemyObject.transform.localScale.z);
      nowEnemyObject.transform.right = player.transform.position - nowEnemyObject.transform.position;
    }
    else
    {
      tmpCreatePos = new Vector3(rightCreatePosX, tmpY, -2.5f);
      enemyPool.TryGetNextObject(tmpCreatePos, Quaternion.identity, out nowEnemyObject);

      nowEnemyObject.transform.localScale = new Vector3(0.8f, nowEnemyObject.transform.localScale.y, nowEnemyObject.transform.localScale.z);
      nowEnemyObject.transform.right = -(player.transform.position - nowEnemyObject.transform.position);
    }

    nowEnemyObject.GetComponent<SpriteRenderer>().sprite = attackSprite[Random.Range(0, attackSprite.Length)];

    nowEnemyCreatePos = tmpCreatePos;
  }

  /// <summary>
  /// Sends the new enemy to the player in 0.2 s and, outside fever, resolves the previous one: an
  /// answer knocks it back to its spawn over 1 s with a damage sprite, a miss sends it across in
  /// 0.2 s; either way it is deactivated when the tween ends.
  /// </summary>
  private void MoveEnemy(bool isAnswer, bool isFever)
  {
    nowEnemyObject.transform.DOMove(player.transform.position + new Vector3(0, 0, -2.5f), 0.2f);

    if (!isFever)
    {
      if (isAnswer)
      {
        if (beforeEnemyObject != null)
        {
          beforeEnemyObject.GetComponent<SpriteRenderer>().sprite = damageSprite[Random.Range(0, damageSprite.Length)];
          beforeEnemyObject.transform.DOMove(beforeEnemyCreatePos, 1);
          StartCoroutine(UnactiveEnemyObject(beforeEnemyObject, 1));
        }


        attackEffect.gameObject.GetComponent<SpriteRenderer>().color = Color.blue;

      }
      else
      {
        if (beforeEnemyObject != null)
        {
          // A miss mirrors x: an enemy that spawned at x = -7 flies on to x = 7.
          beforeEnemyObject.transform.DOMove(new Vector3(-beforeEnemyCreatePos.x, beforeEnemyCreatePos.y, beforeEnemyCreatePos.z), 0.2f);
          StartCoroutine(UnactiveEnemyObject(beforeEnemyObject, 0.2f));
        }
        attackEffect.gameObject.GetComponent<SpriteRenderer>().color = Color.red;

      }


      attackEffect.transform.position = player.transform.position + new Vector3(0, 1, 0);

      // Killing tweens and resetting the scale first makes each punch start from 0.2, even if the
      // last one had not finished.
      attackEffect.DOKill();
      attackEffect.localScale = new Vector3(0.2f, 0.2f, 0.2f);

      attackEffect.up = beforeEnemyCreatePos - player.transform.position;

      attackEffectObject.SetActive(true);
      attackEffect.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.1f, 10).
        OnComplete(() => attackEffectObject.SetActive(false));
    }

    

    beforeEnemyObject = nowEnemyObject;
    beforeEnemyCreatePos = nowEnemyCreatePos;

  }

  /// <summary>
  /// Deactivates tmpObject after tmpTime seconds, matched to the tween carrying it away.
  /// </summary>
  public IEnumerator UnactiveEnemyObject(GameObject tmpObject, float tmpTime)
  {
    yield return new WaitForSeconds(tmpTime);
    tmpObject.SetActive(false);
  }

}
