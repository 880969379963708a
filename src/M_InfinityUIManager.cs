/*
 * Runs the infinite mode: it builds a stream of tap boxes, reacts to tap, miss and reward events
 * from the event manager, and drives the gauges, fever mode, super moves and game over. CreateKey
 * appends to three parallel lists, each indexed by nowKeyIndex: keyArray holds the lane,
 * keyIndexArray holds the kind (0 normal, 1 fever, 3 or more super), and keyBoxList holds the
 * pooled object. OnClickKeyBox scores the current box, advances nowKeyIndex and scrolls keyPanel
 * down. The first correct tap starts StartInfinityGame, which drains the main gauge each frame and
 * calls GameOverCor when it empties. A combo of hits calls Fever, whose end is handled by
 * FeverReadyEffect, while super boxes run SuperPlay. Game over adds the run's score to the saved
 * force.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using EZObjectPools;
using NorvelixLibrary.EnumList;
using NorvelixLibrary.EventManager;

/// <summary>
/// 무한모드 UI 및 흐름 관리
/// </summary>
public class M_InfinityUIManager : MonoBehaviour {

    #region Private Variable
    /// <summary>
    /// 키 오브젝트 배열
    /// </summary>
    private List<int> keyArray = new List<int>();
    /// <summary>
    /// 일반 키인지 피버 키인지 확인하는 배열
    /// </summary>
    private List<int> keyIndexArray = new List<int>();
    /// <summary>
    /// 키 리스트
    /// </summary>
    private List<GameObject> keyBoxList = new List<GameObject>();

    /// <summary>
    /// 첫번째 씬 이동 판넬 오른쪽 X값
    /// </summary>
    private float firstSceneChangeRightX;
    /// <summary>
    /// 첫번째 씬 이동 판넬 왼쪽 X값
    /// </summary>
    private float firstSceneChangeLeftX;

    /// <summary>
    /// (tmp)실패여부
    /// </summary>
    private bool isFail;
    /// <summary>
    /// 현재 키 인덱스 numerric pointer
    /// </summary>
    private int nowKeyIndex;

    /// <summary>
    /// (tmp)피버모드 진입여부
    /// </summary>
    private bool isFever;
    /// <summary>
    /// (tmp)피버모드 종료여부
    /// </summary>
    private bool isFeverEnd;
    /// <summary>
    /// 임시 랜덤키 숫자 저장용
    /// </summary>
    private int beforeKey = -1;

    /// <summary>
    /// (tmp)초식모드 진입여부
    /// </summary>
    private bool isSuper;
    /// <summary>
    /// (tmp)게이지 다는 속도
    /// </summary>
    private float gaugeReduceSpeed;
    /// <summary>
    /// (tmp)피버모드 진입하기 전까지만 게이지가 다는 여부
    /// </summary>
    private bool isFeverStart;

    /// <summary>
    /// 피버레디 오브젝트
    /// </summary>
    private GameObject feverReadyEffectObject;
    /// <summary>
    /// (tmp)피버모드 끝나는 시점 매개변수
    /// </summary>
    private int feverEndIndex;
    /// <summary>
    /// 피버레디 연출 오브젝트
    /// </summary>
    private GameObject feverEffectImageObject;
    /// <summary>
    /// 피버 콤보 수 카운트
    /// </summary>
    private int nowFeverCombo;
    /// <summary>
    /// 피버 휘휘
    /// </summary>
    private Image feverPowerImage;
    /// <summary>
    /// 피버 멍멍
    /// </summary>
    private float feverPowerScale;

    /// <summary>
    /// 화면 가로 값
    /// </summary>
    private float screenWidth;
    /// <summary>
    /// 화면 세로 값
    /// </summary>
    private float screenHeight;

    /// <summary>
    /// 첫번째 초식 이미지 오른쪽 값
    /// </summary>
    private float firstSuperMartialImageRightX;
    /// <summary>
    /// 첫번째 초식 이미지 왼쪽 값
    /// </summary>
    private float firstSuperMartialImageLeftX;

    /// <summary>
    /// 초식 발동 전환 연출 이미지
    /// </summary>
    private Image superEffectImage;
    /// <summary>
    /// 초식 발동 전환 연출 오브젝트
    /// </summary>
    private GameObject superEffectObject;
    /// <summary>
    /// 초식 이미지
    /// </summary>
    private Image superMartialImage;

    /// <summary>
    /// 일반 피버모드 체크
    /// </summary>
    private Image feverEffectImage;
    /// <summary>
    /// 피버모드 레디 이미지
    /// </summary>
    private Image feverReadyEffectImage;

    /// <summary>
    /// 사운드 매니저
    /// </summary>
    private M_SoundManager soundInstance;

    /// <summary>
    /// 숨기기 시작 인덱스
    /// </summary>
    private int hideStartIndex;

    /// <summary>
    /// 피버모드 중일 때 True, 피버 종료시 False
    /// </summary>
    private bool isFeverNow;
    /// <summary>
    /// 레벨등급 변수
    /// </summary>
    private int forceLevel;

    /// <summary>
    /// 생성된 키 배열
    /// </summary>
    private GameObject[] infinityKeyBox;

    /// <summary>
    /// 게임오버 판넬에서 기억할 점수
    /// </summary>
    private int nowTmpScore;
    /// <summary>
    /// 현재 게임포스
    /// </summary>
    private int nowGameForce;
    /// <summary>
    /// 세컨드 레벨
    /// </summary>
    private int nowSecondLevel;
    /// <summary>
    /// 현재 게임콤보
    /// </summary>
    private int nowGameCombo;

    /// <summary>
    /// 타이틀화면으로 초기 위치
    /// </summary>
    private float firstInfinityClearForceTextX;
    /// <summary>
    /// 이동해야 하는 곳
    /// </summary>
    private float moveInfinityClearForceTextX;
    /// <summary>
    /// 현재 높이의 키 판 바로 뒤로 오는 값
    /// </summary>
    private float nowHeightPosition;

    /// <summary>
    /// 피버 휘휘 겍체
    /// </summary>
    private GameObject feverPowerObject;

    /// <summary>
    /// 피격시 노출될 화면 겍체
    /// </summary>
    private GameObject damageEffectImageObject;
    /// <summary>
    /// 피격시 노출될 화면
    /// </summary>
    private Image damageEffectImage;

    /// <summary>
    /// 키 박스 생성할 개수
    /// </summary>
    private int createCount;
    /// <summary>
    /// 슈퍼분노권 획득 확률 리스트
    /// </summary>
    private List<int> clearCollectionList = new List<int>();
    #endregion

    #region Public Variable

    /// <summary>
    /// 씬 이동 피봇
    /// </summary>
    public GameObject sceneChangePivot;
    /// <summary>
    /// 허위 키박스
    /// </summary>
    public Image falseImage;
    /// <summary>
    /// 게이지 정면 늘어나는 이미지
    /// </summary>
    public Image gaugeFront;
    /// <summary>
    /// 피버 게이지 정면 늘어나는 이미지
    /// </summary>
    public Image comboGaugeFront;
    /// <summary>
    /// 입력 차단 판넬
    /// </summary>
    public GameObject gameControlPanel;
    /// <summary>
    /// 터치 이펙트 이미지 오브젝트
    /// </summary>
    public GameObject touchEffectImage;

    /// <summary>
    /// 피버 진입 이펙트 이미지들
    /// </summary>
    public Sprite feverEffectImage0, feverEffectImage1, feverEffectImage2, feverEffectImage3;
    /// <summary>
    /// 무한모드에서 나타나는 키판 새 오브젝트
    /// </summary>
    public GameObject infinityKeyPanel;
    /// <summary>
    /// 무한모드 게임오버 판넬에서 나타나는 이번판 클리어 점수
    /// </summary>
    public Text infinityClearForceText;
    /// <summary>
    /// 게임 오버 판넬 최고점수 텍스트
    /// </summary>
    public GameObject gameOverBestText;
    /// <summary>
    /// 게임 오버 판넬
    /// </summary>
    public GameObject gameOverPanel;
    /// <summary>
    /// 게임중 콤보 바
    /// </summary>
    public GameObject comboGauge;
    /// <summary>
    /// 게임중 초식 이미지
    /// </summary>
    public RectTransform superMartialObject;
    /// <summary>
    /// 게임중 콤보수
    /// </summary>
    public Text infinityInGameComboText;
    /// <summary>
    /// 일반 키박스 이미지
    /// </summary>
    public Sprite[] keyBoxSprite;
    /// <summary>
    /// 원본 초식 이미지
    /// </summary>
    public Sprite[] martialSprite;
    /// <summary>
    /// 현재 게임중 댗합 점수
    /// </summary>
    public Text infinityInGameForceText;
    /// <summary>
    /// 키들이 담길 판 오브젝트
    /// </summary>
    public GameObject keyPanel;
    /// <summary>
    /// 피버 키 박스 스프라이트
    /// </summary>
    public Sprite[] feverSprite;
    /// <summary>
    /// 키 사용할 오프젝트 풀
    /// </summary>
    public EZObjectPool keyBoxPool;

    /// <summary>
    /// 슈퍼키박스 이미지
    /// </summary>
    public Sprite[] superKeyBoxSprite;

    /// <summary>
    /// 넘어가는 연출 판넬
    /// </summary>
    public RectTransform sceneChangePanel;
    /// <summary>
    /// 끄기 판넬
    /// </summary>
    public GameObject exitPanel;
    /// <summary>
    /// 끄기 팝업예이
    /// </summary>
    public GameObject exitPopUp;
    /// <summary>
    /// 크레딧 판넬
    /// </summary>
    public GameObject creditPanel;

    /// <summary>
    /// Hidden in OnVideoReward once the reward has been granted, so it cannot be claimed twice.
    /// </summary>
    public GameObject videoButton;
    #endregion

    /// <summary>
    /// 슈퍼 확률에 현재 얻은 슈퍼 등급까지 포함하도록 하는 리스트
    /// </summary>
    private void Start() {
        //진화가 되어있는 초식들만 넣어준다.
        clearCollectionList.Clear();
        // Only martials flagged as cleared in saved data are collected. CreateKeyNum picks super
        // boxes from this list, and its Count is used as an index into SettingVar.collectionProb.
        bool[] tmpClear = M_DataManager.Instance.dbData.isClear;
        for (int i = 0; i < SettingVar.martialCount; i++)
        { 
            if (tmpClear[i])
            {
                clearCollectionList.Add(i);
            }
        
        }

        //화면 나타났을 때 커지는거..
        sceneChangePanel.DOMoveX(sceneChangePivot.transform.position.x, 0.2f);

        // Resets the counters, lists and HUD text before the first CreateKey call below fills the
        // lists again.
        KeyBoxListInit();
        soundInstance = M_SoundManager.Instance;

        // Cached once. Later tweens use screenWidth * 0.5f as the horizontal centre for DOMoveX
        // targets, and lanes are placed at screenHeight * 0.5f.
        screenHeight = Screen.height;
        screenWidth = Screen.width;

        // These two X values mirror each other around the screen centre. With an anchored x of 800
        // on a 1080 wide screen, right = 1340 and left = -260. SuperPlay snaps the martial image
        // to the right value, slides it to the centre, then slides it out to the left.
        firstSuperMartialImageRightX = superMartialObject.anchoredPosition3D.x + screenWidth * 0.5f;
        firstSuperMartialImageLeftX = -superMartialObject.anchoredPosition3D.x + screenWidth * 0.5f;

        // Remembered so GameOverPanelControl can slide the score text back here.
        // moveInfinityClearForceTextX (-screenWidth) is where it is parked off screen.
        firstInfinityClearForceTextX = infinityClearForceText.gameObject.transform.position.x;

        // GameObject.Find returns only active objects, so these effect objects must be active in
        // the scene at load. That is why they are deactivated only after their references and
        // Image components are taken.
        superEffectObject = GameObject.Find("SuperEffectImage");
        damageEffectImageObject = GameObject.Find("DamageEffectImage");
        moveInfinityClearForceTextX = -screenWidth;
        feverEffectImageObject = GameObject.Find("FeverEffectImage");
        feverReadyEffectObject = GameObject.Find("FeverReadyEffectImage");
        feverPowerObject = GameObject.Find("FeverPowerImage");

        superEffectImage = superEffectObject.GetComponent<Image>();
        superEffectObject.SetActive(false);

        feverEffectImage = feverEffectImageObject.GetComponent<Image>();
        feverReadyEffectImage = feverReadyEffectObject.GetComponent<Image>();

        damageEffectImage = damageEffectImageObject.GetComponent<Image>();

        // One object per lane, taken from the first keyBoxCount children of infinityKeyPanel.
        // These act as lane markers that are shown only for the current box's lane.
        infinityKeyBox = new GameObject[SettingVar.keyBoxCount];

        for (int i = 0; i < infinityKeyBox.Length; i++) {
            infinityKeyBox[i] = infinityKeyPanel.transform.GetChild(i).gameObject;
        }

        nowSecondLevel = 0;

        feverReadyEffectObject.SetActive(false);
        superMartialImage = superMartialObject.gameObject.GetComponent<Image>();


        // Starting drain rate of the main gauge. StartInfinityGame increases it as the run goes
        // on.
        gaugeReduceSpeed = SettingVar.firstGaugeReduceSpeed;

        feverPowerImage = feverPowerObject.GetComponent<Image>();

        // Exit Panel
        firstSceneChangeRightX = sceneChangePanel.anchoredPosition3D.x + screenWidth * 0.5f;
        // Same mirroring as the martial image values. SceneChangeEffect snaps the transition panel
        // to one of these before a slide.
        firstSceneChangeLeftX = -sceneChangePanel.anchoredPosition3D.x + screenWidth * 0.5f;

        // Routes the four subscribed event types into OnEvent.
        InitEventListener();

        isFail = false;
        // The panel's tap script stays off until the first correct tap enables it in
        // OnClickKeyBox.
        infinityKeyPanel.GetComponent<O_KeyBoxPanel>().enabled = false;
        nowKeyIndex = 0;

        gameOverPanel.SetActive(false);

        touchEffectImage.SetActive(false);
        damageEffectImageObject.SetActive(false);
        feverReadyEffectObject.SetActive(false);
        superEffectObject.SetActive(false);
        feverPowerObject.SetActive(false);
        gameControlPanel.SetActive(false);

        // Exit Panel
        exitPanel.SetActive(false);

        creditPanel.SetActive(false);

        comboGauge.SetActive(false);

        // Read once per run. It raises the gauge heal per hit by 0.001 per level and adds one
        // super hit per 10 levels in SuperPlay.
        forceLevel = M_DataManager.Instance.dbData.forceLevel;

        // Starts in the normal one-lane-per-column layout, not the fever layout.
        SetInfinitySize(false);

        // Every lane marker starts hidden. CreateKey with isFirst then shows only the marker for
        // the first box's lane.
        for (int i = 0; i < SettingVar.keyBoxCount; i++) {
            infinityKeyBox[i].SetActive(false);
        }

        // The first batch is created with isFirst = true, which forces the first box into lane 0
        // and stacks boxes from y = 0.
        CreateKey(SettingVar.infinityCreateCount, true);
    }

    /// <summary>
    /// 타이틀 씬으로 가는 버튼 누를 시
    /// </summary>
    public void ClickGoTitle() {
        // The scene change is posted only when the 0.2 s slide completes, so the transition panel
        // fully covers the screen first.
        soundInstance.click.Play();
        sceneChangePanel.DOMoveX(screenWidth * 0.5f, 0.2f).OnComplete(() => { M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, "Title"); });
    }

    /// <summary>
    /// 리스너
    /// </summary>
    /// <param name="eventType"></param>
    /// <param name="sender"></param>
    /// <param name="param"></param>
    public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null) {
        // param is unboxed per event type: bool for a key tap, Vector2 for a false touch, float
        // (duration) for a touch effect, none for a video reward. A payload of another type throws
        // InvalidCastException on the cast.
        switch (eventType) {
            case EVENT_TYPE.CLICK_KEY_BOX:
                OnClickKeyBox((bool)param);
                break;

            case EVENT_TYPE.FALSE_TOUCH_IMAGE:
                OnFalseTouchImage((Vector2)param);
                break;

            case EVENT_TYPE.TOUCH_EFFECT:
                OnTouchEffect((float)param);
                break;

            case EVENT_TYPE.VIDEO_REWARD:
                OnVideoReward();
                break;
        }
    }

    /// <summary>
    /// 비디오 보상 받는 시점
    /// </summary>
    public void OnVideoReward() {
        // GameOverCor has already added nowGameForce to the saved force and stored the same value
        // in nowTmpScore. Adding it again here doubles the run's contribution, for example 120
        // becomes 240 in total.
        videoButton.SetActive(false);
        //점수 두배 해주기(비디오 보상 전 점수를 플러스 해줌)
        M_DataManager.Instance.dbData.force += nowTmpScore;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.DATA_SAVE_IN_MANAGER, this);
        // Snaps the panel to its right-side start without a tween, so the following slide to the
        // centre starts from there.
        SceneChangeEffect(true);
        sceneChangePanel.DOMoveX(screenWidth * 0.5f, 0.2f).OnComplete(() => { M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, "Title"); });
    }

    /// <summary>
    /// 허위 키박스 나타내기
    /// </summary>
    /// <param name="param"></param>
    private void OnFalseTouchImage(Vector2 param) {
        // The event supplies the screen position where the wrong touch happened. The marker is
        // moved there before the pop animation.
        falseImage.transform.position = param;
        FalseInInfinity();
    }

    /// <summary>
    /// 비디오 버튼 누르는 이벤트
    /// </summary>
    public void ClickVideo() {
        M_ThirdPartyManager.Instance.ShowRewardAd();
    }

    /// <summary>
    /// 허위 키박스!!
    /// </summary>
    public void FalseInInfinity() {
        // DOKill stops any tweens still running from an earlier false touch, so rapid misses
        // restart the animation from scale 0.7. The punch and the scale tween then run together,
        // and after 0.3 s the scale snaps to 0, which hides the marker.
        falseImage.transform.DOKill();
        falseImage.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        falseImage.transform.DOPunchScale(Vector3.one, 0.3f, 5, 1);
        falseImage.transform.DOScale(0.7f, 0.3f).OnComplete(() => { falseImage.transform.DOScale(0, 0); });
    }

    private void InitEventListener() {
        // Listeners are added each time Start runs, and every event goes to the same OnEvent
        // dispatcher.
        M_EventManager.Instance.AddListener(EVENT_TYPE.CLICK_KEY_BOX, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.FALSE_TOUCH_IMAGE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.TOUCH_EFFECT, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.VIDEO_REWARD, OnEvent);
    }


    /// <summary>
    /// 각 키박스의 터치 시간 조정용
    /// </summary>
    /// <param name="index">index</param>
    /// <param name="tmpIsActive">조정 값</param>
    private void KeyBoxScriptControl(int index, bool tmpIsActive) {
        // For box 0 only the child O_KeyBox script is toggled; its O_KeyBoxPanel is left as it is.
        // For every other index both scripts are switched.
        if (index != 0) {
            keyBoxList[index].GetComponent<O_KeyBoxPanel>().enabled = tmpIsActive;
        }
        keyBoxList[index].transform.GetChild(0).GetComponent<O_KeyBox>().enabled = tmpIsActive;
    }

    /// <summary>
    /// 리스트 초기화
    /// </summary>
    private void KeyBoxListInit() {
        // Boxes handed out earlier are deactivated before the list is cleared, so no stale box
        // stays visible after the reset.
        foreach(GameObject key in keyBoxList) { key.SetActive(false); }
        nowKeyIndex = 0;
        createCount = 0;
        nowGameForce = 0;
        nowFeverCombo = 0;
        nowGameCombo = 0;
        infinityInGameForceText.text = nowGameForce.ToString();
        // The combo text stays hidden until TextRenew shows it on the first hit.
        infinityInGameComboText.enabled = false;
        keyBoxList.Clear();
        keyArray.Clear();
        keyIndexArray.Clear();
    }

    /// <summary>
    /// 씬 넘어가는 연출
    /// </summary>
    /// <param name="isRight">오른쪽 방향</param>
    public void SceneChangeEffect(bool isRight) {
        // Only X changes; Y and Z are kept. This is an instant snap, and callers tween from this
        // position.
        if (isRight) sceneChangePanel.anchoredPosition3D = new Vector3(firstSceneChangeRightX, sceneChangePanel.anchoredPosition3D.y, sceneChangePanel.anchoredPosition3D.z);
        else sceneChangePanel.anchoredPosition3D = new Vector3(firstSceneChangeLeftX, sceneChangePanel.anchoredPosition3D.y, sceneChangePanel.anchoredPosition3D.z);
    }

    /// <summary>
    /// 피버 게이지
    /// </summary>
    /// <returns></returns>
    public IEnumerator StartInfinityGame() {
        // Read once per run, so a change to the setting during a run is not picked up.
        float feverGaugeReduceSpeed = SettingVar.feverGaugeReduceSpeed;

        while (!isFail) {
            // The main gauge drains only in normal play, not during fever, a super move, or the
            // window from Fever until FeverReadyEffect clears isFeverEnd. The drain rate itself
            // grows by 0.003 per second of draining, so after 100 s of normal play it is 0.3 per
            // second faster.
            if (!isFever && !isSuper && !isFeverEnd) {
                gaugeFront.fillAmount -= Time.deltaTime * gaugeReduceSpeed;
                gaugeReduceSpeed += Time.deltaTime * 0.003f;
            }
            else if (isFever && isFeverStart) {
                comboGaugeFront.fillAmount -= Time.deltaTime * feverGaugeReduceSpeed;
            }

            if (gaugeFront.fillAmount <= 0)
                isFail = true;

            // FeverReadyEffect clears isFever before its first yield, so it is started only once
            // per fever even though this check runs every frame.
            if (comboGaugeFront.fillAmount <= 0 && isFever)
                StartCoroutine(FeverReadyEffect(keyArray[nowKeyIndex]));

            yield return null;
        }

        // The loop exits only when isFail is set, so reaching here always leads to the game over
        // sequence.
        if (isFail)
            StartCoroutine(GameOverCor());
    }

    /// <summary>
    /// 피버 변수 개체화급
    /// </summary>
    private void FeverEnd() {
        // Clears both fever flags and the fever combo, which lets the main gauge drain again once
        // isFeverEnd is also cleared.
        nowFeverCombo = 0;
        isFever = false;
        isFeverStart = false;
    }

    /// <summary>
    /// 피버 전 이팩트
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public IEnumerator FeverReadyEffect(int key) {
        // Restores the per-lane layout that Fever replaced with one full-width lane.
        SetInfinitySize(false);

        feverEndIndex = 0;

        feverEffectImageObject.SetActive(true);

        touchEffectImage.SetActive(false);
        gameControlPanel.SetActive(true);

        FeverEnd();
        // Passing nowKeyIndex - 1 makes hideStartIndex equal nowKeyIndex. The current box and the
        // next hideInSuperCount - 1 boxes fade out while they are rebuilt.
        KeyBoxActiveControl(false, nowKeyIndex - 1);

        // feverPowerImage shares its transform with feverPowerObject, so this DOKill also stops
        // the endless rotate and shake loops started in FeverStart.
        feverPowerImage.transform.DOKill();
        feverPowerImage.transform.DOScale(0, 0.1f);
        feverPowerScale = 0;

        feverEffectImage.DOFade(1, 0.1f);

        // Four sprites are shown 0.1 s apart as a short flip-book. The same sequence appears in
        // FeverStart and SuperPlay.
        feverReadyEffectImage.sprite = feverEffectImage0;
        feverReadyEffectObject.SetActive(true);
        feverReadyEffectImage.transform.DOScale(0, 0.1f);
        yield return new WaitForSeconds(0.1f);
        soundInstance.forceFinsish.Play();
        feverReadyEffectImage.sprite = feverEffectImage1;
        feverReadyEffectImage.transform.DOScale(1, 0);
        yield return new WaitForSeconds(0.1f);


        feverReadyEffectImage.sprite = feverEffectImage2;

        yield return new WaitForSeconds(0.1f);


        feverReadyEffectImage.sprite = feverEffectImage3;

        yield return new WaitForSeconds(0.1f);
        // WaitForSeconds uses scaled time, so at 0.4 the 0.3 s wait below lasts 0.75 s of real
        // time. timeScale returns to 1 further down.
        Time.timeScale = 0.4f;

        // Turns the boxes hidden above back into normal boxes of their own lane while they are
        // invisible.
        KeyRetryInit(nowKeyIndex);
        feverReadyEffectObject.SetActive(false);
        feverEffectImage.DOFade(0, 0);

        M_EventManager.Instance.PostNotification(EVENT_TYPE.CAMERA_MOVE_Y, this, 2f);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_CAMERA_SIZE, this, 3f);

        M_EventManager.Instance.PostNotification(EVENT_TYPE.MOVE_PLAYER, this, 7);

        feverEffectImageObject.SetActive(false);

        yield return new WaitForSeconds(0.3f);

        isFeverEnd = false;

        M_EventManager.Instance.PostNotification(EVENT_TYPE.CAMERA_SHAKE_POSITION, this, 3f);

        soundInstance.shout.Play();
        soundInstance.fly.Play();

        // key is the lane of the current box captured when the coroutine started, not read again
        // after the waits.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.FEVER_END_KEY_BOX, this, key);
        gameControlPanel.SetActive(false);

        infinityKeyPanel.GetComponent<O_KeyBoxPanel>().enabled = true;

        M_EventManager.Instance.PostNotification(EVENT_TYPE.CAMERA_MOVE_Y, this, 0f);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_CAMERA_SIZE, this, 8f);

        // The fade-in below uses hideStartIndex, so it is set to the current box before the boxes
        // are shown again.
        hideStartIndex = nowKeyIndex;
        Time.timeScale = 1f;

        KeyBoxActiveControl(true, nowKeyIndex - 1);
    }

    /// <summary>
    /// 다시하기
    /// </summary>
    /// <param name="tmpIndex"></param>
    private void KeyRetryInit(int tmpIndex) {
        // Rebuilds hideInSuperCount boxes from tmpIndex as normal boxes, including any super box
        // in that range: kind 0, lane sprite, lane width, and alpha 0 until KeyBoxActiveControl
        // fades them in. keyBoxList must hold at least tmpIndex + hideInSuperCount entries.
        for (int i = 0; i < SettingVar.hideInSuperCount; i++) {
            GameObject keyBGObject = keyBoxList[tmpIndex + i].transform.GetChild(0).gameObject;
            keyIndexArray[tmpIndex + i] = 0;
            keyBGObject.GetComponent<Image>().sprite = keyBoxSprite[keyArray[tmpIndex + i]];
            keyBGObject.GetComponent<Image>().enabled = true;
            keyBGObject.GetComponent<Image>().DOFade(0, 0);
            keyBGObject.GetComponent<RectTransform>().sizeDelta = new Vector2(SettingVar.keyBoxWidth, SettingVar.keyBoxHeightReal);
            // Lane X is keyBoxWidthGap * 0.5 * (lane * 2), which equals keyBoxWidthGap * lane.
            // With a gap of 270, lane 2 sits at x = 540.
            keyBGObject.transform.position = new Vector3(SettingVar.keyBoxWidthGap * 0.5f * ((keyArray[tmpIndex + i]) * 2), keyBGObject.transform.position.y, 0);
        }
    }

    /// <summary>
    /// 리트라이 관리
    /// </summary>
    /// <param name="isActive">기물 활성화, 비활성화</param>
    /// <param name="tmpIndex">진폐되는 인덱스</param>
    private void KeyBoxActiveControl(bool isActive, int tmpIndex) {
        // The hide branch sets hideStartIndex = tmpIndex + 1 on every iteration, to the same value
        // each time. The show branch reads the stored value, so a show must follow the matching
        // hide. SuperPlay passes nowKeyIndex before the index advances, which hides the boxes
        // after the super box.
        for (int i = 0; i < SettingVar.hideInSuperCount; i++) {
            if (isActive) {
                keyBoxList[hideStartIndex + i].transform.GetChild(0).GetComponent<Image>().DOFade(1, 0.3f);
            }
            else {
                hideStartIndex = tmpIndex + 1;
                keyBoxList[hideStartIndex + i].transform.GetChild(0).GetComponent<Image>().DOFade(0, 0.3f);
            }
        }
    }

    /// <summary>
    /// 키배치
    /// </summary>
    /// <param name="isFever"></param>
    private void SetInfinitySize(bool isFever)
    {
        // In fever layout every lane marker is centred at x = 0 and widened to keyBoxWidth *
        // keyBoxCount, forming one wide lane. Otherwise lane i goes to x = keyBoxWidthGap * i with
        // single-lane width. Y is the vertical screen centre in both layouts.
        if (isFever)
        {
            for (int i = 0; i < SettingVar.keyBoxCount; i++)
            {
                infinityKeyBox[i].transform.position = new Vector3(0, screenHeight * 0.5f, 0);
                infinityKeyBox[i].GetComponent<RectTransform>().sizeDelta = new Vector2(SettingVar.keyBoxWidth * SettingVar.keyBoxCount, infinityKeyBox[i].GetComponent<RectTransform>().sizeDelta.y);
            }
        }
        else if (!isFever)
        {
            for (int i = 0; i < SettingVar.keyBoxCount; i++)
            {
                infinityKeyBox[i].transform.position = new Vector3(SettingVar.keyBoxWidthGap * 0.5f * (i * 2), screenHeight * 0.5f, 0);
                infinityKeyBox[i].GetComponent<RectTransform>().sizeDelta = new Vector2(SettingVar.keyBoxWidth, infinityKeyBox[i].GetComponent<RectTransform>().sizeDelta.y);
            }
        }
    }

    #region Exit Panel
    /// <summary>
    /// 뒤로가기시 종료 팝업 나오게끔 해준다.
    /// </summary>
    private void Update() {
        // On Android, Unity reports the hardware back button as KeyCode.Escape, so back toggles
        // the exit popup.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (exitPanel.activeSelf) ExitPanelControl(false);
            else ExitPanelControl(true);
        }
    }

    /// <summary>
    /// 종료 팝업 연출 관리
    /// </summary>
    /// <param name="isActive"></param>
    private void ExitPanelControl(bool isActive) {
        // Showing activates the panel before the fade starts. Hiding deactivates it only when the
        // 0.1 s scale tween completes, so the fade-out is visible.
        if (isActive) {
            exitPanel.SetActive(true);
            exitPanel.GetComponent<Image>().DOFade(0.5f, 0.1f);
            exitPopUp.transform.DOScaleX(1, 0.1f);
        }
        else {
            exitPanel.GetComponent<Image>().DOFade(0, 0.1f);
           exitPopUp.transform
                .DOScaleX(0, 0.1f)
                .OnComplete(() =>
                 {
                     exitPanel.SetActive(false);
                 });
        }
    }

    /// <summary>
    /// 종료(아니요)
    /// </summary>
    public void ClickExitNo() {
        soundInstance.click.Play();
        // Application.Quit has no effect in the Editor; it closes the app only in a built player.
        Application.Quit();
    }

    /// <summary>
    /// 종료(예)
    /// </summary>
    public void ClickExitYes() {
        soundInstance.click.Play();
        // Closes the popup with the same fade and scale used when Escape is pressed while it is
        // open.
        ExitPanelControl(false);
    }
    #endregion

    /// <summary>
    /// 게임 오버 코루틴
    /// </summary>
    /// <returns></returns>
    public IEnumerator GameOverCor() {
        // Input is blocked with gameControlPanel until the game over panel is ready.
        M_GameManager.Instance.isTitle = true;
        gameControlPanel.SetActive(true);

        // Kept separately so OnVideoReward can add the same amount a second time.
        nowTmpScore = nowGameForce; 
        M_DataManager.Instance.dbData.force += nowGameForce;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.DATA_SAVE_IN_MANAGER, this);
        infinityClearForceText.text = nowGameForce.ToString();

        // Fades the current box and the three after it. keyBoxList needs at least nowKeyIndex + 4
        // entries, which CreateKey's batches keep ahead of the index.
        for (int i = 0; i < 4; i++) {
            keyBoxList[nowKeyIndex + i].transform.GetChild(0).gameObject.GetComponent<Image>().DOFade(0, 0.5f);
        }

        yield return new WaitForSeconds(0.3f);

        soundInstance.gameOver.Play();
        M_EventManager.Instance.PostNotification(EVENT_TYPE.INFINITY_DIE, this);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_CAMERA_SIZE, this, 5f);

        yield return new WaitForSeconds(0.6f);

        // Compares against the stored best. The update itself goes through an event, and the best
        // marker pops in only on a new record.
        if (M_DataManager.Instance.dbUser.bestForce < nowGameForce) {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_BEST_FORCE, this, nowGameForce);
            gameOverBestText.transform.DOScale(1, 0.3f);
        }

        // Submits the run's score to the leaderboard with the id "leaderboard_score", whether or
        // not it is a new best.
        M_ThirdPartyManager.Instance.UpdateLeaderBoard("leaderboard_score", nowGameForce);

        gameControlPanel.SetActive(false);

        GameOverPanelControl(true);

        // The banner ad is shown only if the no-ads purchase flag is not set.
        if (!M_DataManager.Instance.dbUser.isBuyNoAds) M_ThirdPartyManager.Instance.banner.Show();
    }

    /// <summary>
    /// 게임 오버 판넬 관리
    /// </summary>
    /// <param name="isActive"></param>
    private void GameOverPanelControl(bool isActive) {
        // Showing fades the panel in and slides the score text back to its original X. Hiding
        // snaps the best marker and panel alpha to 0, slides the text off to -screenWidth, and
        // deactivates the panel after that tween.
        if (isActive) {
            gameOverPanel.SetActive(true);
            gameOverPanel.GetComponent<Image>().DOFade(1, 0.2f);
            infinityClearForceText.transform.DOMoveX(firstInfinityClearForceTextX, 0.2f);
        }
        else {
            gameOverBestText.transform.DOScale(0, 0);
            gameOverPanel.GetComponent<Image>().DOFade(0, 0);
            infinityClearForceText.transform.DOMoveX(moveInfinityClearForceTextX, 0.1f)
                .OnComplete(() => {
                    gameOverPanel.SetActive(false);
                });
        }
    }

    /// <summary>
    /// 스와이프 지점에 이펙트 pop
    /// </summary>
    /// <param name="param"></param>
    private void OnTouchEffect(float param) {
        // Touch Effect

        touchEffectImage.SetActive(true);

        // Stops the previous scale tween so overlapping touches restart the timer. The effect
        // deactivates itself when a scale tween of param seconds completes.
        touchEffectImage.transform.DOKill();

        touchEffectImage.transform.DOScale(1, param).OnComplete(() => {
            touchEffectImage.SetActive(false);
        });
    }

    /// <summary>
    /// 초식 발동
    /// </summary>
    /// <param name="superNum">초식 인덱스 번호</param>
    /// <param name="nextKey">키박스 번호</param>
    /// <returns></returns>
    public IEnumerator SuperPlay(int superNum, int nextKey) {
        // superNum is the kind code plus 5, and kinds start at 3, so superNum - 8 recovers the
        // martial index. For example martial 2 is kind 5, which gives superNum 10 and index 2.
        // That index selects the animation time, sprite and sound.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CAMERA_MOVE_Y, this, 2f);

        // The combo gauge and combo text slide out to the left position while the martial image
        // plays, and return to the centre at the end.
        comboGauge.transform.DOMoveX(firstSuperMartialImageLeftX, 0.2f);
        infinityInGameComboText.transform.DOMoveX(firstSuperMartialImageLeftX, 0.2f);

        // A super refills the main gauge. isSuper also pauses its drain until the end of this
        // coroutine.
        gaugeFront.fillAmount = 1f;

        // Runs before the first yield, while nowKeyIndex still points at the super box, so the
        // boxes after it are hidden.
        KeyBoxActiveControl(false, nowKeyIndex);

        // Integer division: forceLevel 25 gives 7 + 2 = 9 hits. waitTime divides the martial's
        // animation time evenly across those hits, so the hits span the whole animation.
        int tmpAttackNum = 7 + forceLevel / 10;
        float waitTime = SettingVar.finalAnimationTime[superNum - 8] / tmpAttackNum;
        gameControlPanel.SetActive(true);

        superEffectImage.DOFade(0, 0);
        superEffectObject.SetActive(true);
        superEffectImage.DOFade(1, 0.2f);
        yield return new WaitForSeconds(0.1f);
        soundInstance.super00(superNum - 8);


        superMartialImage.gameObject.SetActive(true);
        superMartialImage.sprite = martialSprite[superNum - 8];

        // The image is snapped to the right-side X in zero time, then slides to the screen centre
        // over 0.3 s.
        superMartialObject.DOMoveX(firstSuperMartialImageRightX, 0f);
        superMartialObject.DOMoveX(screenWidth * 0.5f, 0.3f);

        yield return new WaitForSeconds(0.3f);

        feverReadyEffectImage.sprite = feverEffectImage0;
        feverReadyEffectObject.SetActive(true);
        feverReadyEffectImage.transform.DOScale(0, 0.1f);
        yield return new WaitForSeconds(0.1f);

        superMartialObject.DOMoveX(firstSuperMartialImageLeftX, 0.3f);
        yield return new WaitForSeconds(0.3f);
        superMartialImage.gameObject.SetActive(false);

        feverReadyEffectImage.sprite = feverEffectImage1;
        feverReadyEffectImage.transform.DOScale(1, 0);

        soundInstance.forceFinsish.Play();

        yield return new WaitForSeconds(0.1f);

        feverReadyEffectImage.sprite = feverEffectImage2;

        yield return new WaitForSeconds(0.1f);


        feverReadyEffectImage.sprite = feverEffectImage3;
        yield return new WaitForSeconds(0.1f);
        feverReadyEffectObject.SetActive(false);

        superEffectImage.DOFade(0, 0.2f);
        yield return new WaitForSeconds(0.2f);

        // MOVE_PLAYER receives superNum (8 or more). Normal hits send a lane number, fever hits
        // send 6 and fever end sends 7.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.MOVE_PLAYER, this, superNum);
        superEffectObject.SetActive(false);

        // Each hit posts SUPER_PASS with -1 and adds one force point. The first hit is here and
        // tmpAttackNum - 1 more follow, for tmpAttackNum points in total.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SUPER_PASS, this, -1);

        AddForce(1);

        infinityInGameForceText.transform.DOKill();
        infinityInGameForceText.transform.localScale = Vector3.one;
        infinityInGameForceText.transform.DOShakeScale(0.3f, 0.3f, 30, 90, true);

        yield return new WaitForSeconds(waitTime);

        for (int i = 0; i < tmpAttackNum - 1; i++) {
            AddForce(1);
            infinityInGameForceText.transform.DOKill();
            infinityInGameForceText.transform.localScale = Vector3.one;
            infinityInGameForceText.transform.DOShakeScale(0.3f, 0.3f, 30, 90, true);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.SUPER_PASS, this, -1);
            yield return new WaitForSeconds(waitTime);
        }

        // The final SUPER_PASS carries the next box's lane, which marks the end of the move.
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SUPER_PASS, this, nextKey);

        gameControlPanel.SetActive(false);
        KeyBoxActiveControl(true, nowKeyIndex);

        // Clearing isSuper lets StartInfinityGame resume draining the main gauge.
        isSuper = false;

        M_EventManager.Instance.PostNotification(EVENT_TYPE.CAMERA_MOVE_Y, this, 0f);

        comboGauge.transform.DOMoveX(screenWidth * 0.5f, 0.2f);
        infinityInGameComboText.gameObject.transform.DOMoveX(screenWidth * 0.5f, 0.2f);

        M_EventManager.Instance.PostNotification(EVENT_TYPE.REVIVE_BACKGROUND, this);
    }

    /// <summary>
    /// 키박스 클릭시
    /// </summary>
    /// <param name="isPass"></param>
    private void OnClickKeyBox(bool isPass) {
        // A correct tap acts on the kind of the current box: 0 is a normal box, 1 is a fever box,
        // and anything else is a super box whose kind is the martial index plus 3.
        if (isPass) {
            Transform keyTrans = keyBoxList[nowKeyIndex].transform;
            if (keyIndexArray[nowKeyIndex] == 0) {
                nowGameCombo++;
                nowFeverCombo++;
                AddForce(1);

                soundInstance.infinityHit.Play();

                M_EventManager.Instance.PostNotification(EVENT_TYPE.MOVE_PLAYER, this, keyArray[nowKeyIndex]);
                // Reads the next box's lane, so at least one box must exist beyond nowKeyIndex.
                // CreateKey's top-up keeps the list ahead.
                M_EventManager.Instance.PostNotification(EVENT_TYPE.PASS_KEY_BOX, this, keyArray[nowKeyIndex + 1]);
                keyTrans.DOScale(0, 0.2f);
                OnTouchEffect(0.2f);
                TextRenew();
            }
            else if (keyIndexArray[nowKeyIndex] == 1) {
                soundInstance.fist00(0);
                AddForce(1);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.MOVE_PLAYER, this, 6);
                feverEffectImageObject.SetActive(true);
                feverEffectImage.DOFade(feverEffectImage.color.a + 0.02f, 0.1f);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.FEVER_KEY_BOX, this, keyArray[nowKeyIndex + 1]);
                keyTrans.DOScale(0, 0.2f);

                feverPowerScale += 0.02f;
                feverPowerImage.transform.DOScale(feverPowerScale, 0.3f);

                TextRenew();
            }
            else {
                isSuper = true;
                soundInstance.shout.Play();
                M_EventManager.Instance.PostNotification(EVENT_TYPE.FINISH_ANIMATION, this, true);
                // Kind + 8 - 3 gives the superNum that SuperPlay expects. isSuper is set first so
                // the gauge stops draining at once.
                StartCoroutine(SuperPlay(keyIndexArray[nowKeyIndex] + 8 - 3, keyArray[nowKeyIndex + 1]));

                keyTrans.DOScale(0, 0.2f);
                OnTouchEffect(0.2f);
            }

            // The first correct tap on box 0 at level 0 starts the gauge loop and enables the
            // panel's tap script. Until then the gauge does not drain.
            if (nowKeyIndex == 0 && nowSecondLevel == 0) {
                StartCoroutine(StartInfinityGame());
                infinityKeyPanel.GetComponent<O_KeyBoxPanel>().enabled = true;
            }
            if (isFever) {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, true);
            }
            else {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, false);
            }

            // The passed box is dimmed to 0.2 alpha, moved to sibling 0 so it draws behind the
            // others, and has its tap scripts disabled so further touches do not hit it.
            keyTrans.DOKill();
            keyTrans.GetChild(0).GetComponent<Image>().DOFade(0.2f, 0.1f);
            keyTrans.SetSiblingIndex(0);
            keyBoxList[nowKeyIndex].GetComponent<Image>().DOFade(0, 0);
            KeyBoxScriptControl(nowKeyIndex, false);

            // Swaps the lane markers: the marker for the passed box's lane is hidden, the index
            // advances, and the new current box's lane marker is shown.
            if (nowKeyIndex <= keyBoxList.Count - 1)
                infinityKeyBox[keyArray[nowKeyIndex]].SetActive(false);

            nowKeyIndex += 1;
            infinityKeyBox[keyArray[nowKeyIndex]].SetActive(true);
            // Outside fever the combo gauge shows progress towards fever, and each hit heals the
            // main gauge by gaugeHealSpeed plus 0.001 per force level. Level 20 adds 0.02.
            // Image.fillAmount is clamped to 0..1, so overhealing stops at full.
            if (!isFever) {
                UpdateComboGauge();
                gaugeFront.fillAmount += SettingVar.gaugeHealSpeed + forceLevel * 0.001f;
            }
            // When fever combo hits reach SettingVar.feverCombo, fever starts, and the boxes are
            // converted from the already advanced index.
            if (nowFeverCombo >= SettingVar.feverCombo && !isFever) {
                Fever();
            }
            // The panel moves down by one box gap per hit so the current box stays at the same
            // screen height. DOKill makes rapid taps retarget from the panel's current position.
            nowHeightPosition -= SettingVar.keyBoxHeightGap;
            keyPanel.transform.DOKill();
            keyPanel.transform.DOMoveY(nowHeightPosition, 0.3f);
            // Appends another batch when the index modulo the batch size is 5. With a batch of 20
            // this happens at indexes 5, 25, 45 and so on. The remainder 5 is reachable only when
            // infinityCreateCount is greater than 5.
            if (nowKeyIndex % SettingVar.infinityCreateCount == 5) {
                CreateKey(SettingVar.infinityCreateCount, false);
            }
            if (isFever) {
                // Each fever hit converts the box feverChangeKeyBoxCount - 1 ahead into a wide
                // fever box, keeping a rolling window of fever boxes ahead. With a count of 10 at
                // index 30, box 39 is converted.
                feverEndIndex = nowKeyIndex + SettingVar.feverChangeKeyBoxCount;

                GameObject keyBGObject = keyBoxList[feverEndIndex - 1].transform.GetChild(0).gameObject;
                keyIndexArray[feverEndIndex - 1] = 1;
                keyBGObject.GetComponent<Image>().sprite = feverSprite[keyArray[feverEndIndex - 1]];

                keyBGObject.GetComponent<RectTransform>().sizeDelta = new Vector2(SettingVar.keyBoxWidth * SettingVar.keyBoxCount, SettingVar.keyBoxHeightReal);
                keyBGObject.transform.position = new Vector3(0, keyBGObject.transform.position.y, keyBGObject.transform.position.z);
            }
            else {
                // isFeverNow stays true until the first hit after fever ends.
                if (!isFever && isFeverNow) {
                    isFeverNow = false;
                }
            }
        }

        if (!isPass) {
            soundInstance.infinityDamage.Play();
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CAMERA_SHAKE_POSITION, this, 0.1f);

            damageEffectImageObject.SetActive(true);
            damageEffectImage.DOKill();
            // The overlay fades to 0.5 over 0.1 s, snaps back to 0, and is deactivated. DOKill
            // beforehand restarts the flash on rapid misses.
            damageEffectImage.DOFade(0.5f, 0.1f).OnStepComplete(() => { damageEffectImage.DOFade(0, 0); }).OnComplete(() => { damageEffectImageObject.SetActive(false); });

            M_EventManager.Instance.PostNotification(EVENT_TYPE.FALSE_KEY_BOX, this, keyArray[nowKeyIndex]);

            keyBoxList[nowKeyIndex].transform.DOKill();

            // A miss costs gaugeFalseSpeed of the main gauge. The combo counters are reset and the
            // combo UI is hidden. Outside fever the combo gauge also drops to 0.
            gaugeFront.fillAmount -= SettingVar.gaugeFalseSpeed;
            nowGameCombo = 0;
            nowFeverCombo = 0;

            comboGauge.SetActive(false);
            infinityInGameComboText.enabled = false;
            if (!isFever) UpdateComboGauge();
        }
    }

    /// <summary>
    /// 크레딧 판넬 온오프
    /// </summary>
    /// <param name="isActive"></param>
    public void ClickCreditActive(bool isActive)
    {
        // Toggles only the credit panel's active state.
        if (isActive) creditPanel.SetActive(true);
        else creditPanel.SetActive(false);
    }

    /// <summary>
    /// 피버 진입시
    /// </summary>
    private void Fever() {
        // isFeverEnd keeps the main gauge from draining until FeverReadyEffect clears it. The
        // gauge is also refilled to full.
        isFeverNow = true;
        SetInfinitySize(true);
        gaugeFront.fillAmount = 1f;

        isFever = true;
        isFeverEnd = true;
        nowFeverCombo = 0;
        feverEndIndex = nowKeyIndex;
        // Converts the next feverChangeKeyBoxCount boxes, starting at the new current box, into
        // kind-1 wide boxes at x = 0. feverEndIndex ends at nowKeyIndex + count, and keyBoxList
        // must already hold that many boxes.
        for (int i = 0; i < SettingVar.feverChangeKeyBoxCount; i++) {
            feverEndIndex += 1;
            GameObject keyBGObject = keyBoxList[nowKeyIndex + i].transform.GetChild(0).gameObject;
            keyBGObject.GetComponent<Image>().sprite = feverSprite[keyArray[nowKeyIndex + i]];
            keyIndexArray[nowKeyIndex + i] = 1;

            keyBGObject.GetComponent<RectTransform>().sizeDelta = new Vector2(SettingVar.keyBoxWidth * SettingVar.keyBoxCount, SettingVar.keyBoxHeightReal);
            keyBGObject.transform.position = new Vector3(0, keyBGObject.transform.position.y, keyBGObject.transform.position.z);
        }
        // The intro runs as a coroutine. The fever gauge waits for its isFeverStart flag.
        StartCoroutine(FeverStart());
    }

    /// <summary>
    /// 피버 시작시 연출
    /// </summary>
    /// <returns></returns>
    public IEnumerator FeverStart() {
        // The panel script is disabled and input is blocked for the 0.6 s intro, so no taps land
        // during the flash.
        infinityKeyPanel.GetComponent<O_KeyBoxPanel>().enabled = false;
        gameControlPanel.SetActive(true);
        superEffectImage.DOFade(0, 0);
        superEffectObject.SetActive(true);
        superEffectImage.DOFade(1, 0.1f);
        yield return new WaitForSeconds(0.1f);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.MOVE_PLAYER, this, 6);

        feverReadyEffectImage.sprite = feverEffectImage0;
        feverReadyEffectObject.SetActive(true);
        feverReadyEffectImage.transform.DOScale(0, 0.1f);

        yield return new WaitForSeconds(0.1f);

        soundInstance.forceFinsish.Play();

        feverReadyEffectImage.sprite = feverEffectImage1;
        feverReadyEffectImage.transform.DOScale(1, 0);

        yield return new WaitForSeconds(0.1f);

        feverReadyEffectImage.sprite = feverEffectImage2;

        yield return new WaitForSeconds(0.1f);


        feverReadyEffectImage.sprite = feverEffectImage3;

        yield return new WaitForSeconds(0.1f);

        feverReadyEffectObject.SetActive(false);

        touchEffectImage.SetActive(true);
        superEffectImage.DOFade(0, 0.2f);
        yield return new WaitForSeconds(0.2f);

        feverPowerObject.SetActive(true);
        // Both loops are endless (-1). They stop only when FeverReadyEffect kills tweens on the
        // same transform.
        feverPowerObject.transform.DORotate(new Vector3(0, 0, 350), 0.1f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental);
        feverPowerObject.transform.DOShakePosition(1f, 50f, 10, 90, false, true).SetLoops(-1).SetEase(Ease.Linear);
        gameControlPanel.SetActive(false);

        // From here StartInfinityGame drains the combo gauge, and fever ends when it reaches 0.
        isFeverStart = true;
    }

    /// <summary>
    /// 콤보 게이지 갯신
    /// </summary>
    private void UpdateComboGauge() {
        // The cast avoids integer division. For example 15 hits of a 30-hit threshold gives 0.5,
        // and without the cast that would be 0.
        comboGaugeFront.fillAmount = (float)nowFeverCombo / SettingVar.feverCombo;
    }

    /// <summary>
    /// 텍스트 갱신
    /// </summary>
    private void TextRenew() {
        // Both labels have their tweens killed and their scale reset before each shake, so
        // repeated shakes do not leave a drifted scale.
        comboGauge.SetActive(true);
        infinityInGameComboText.enabled = true;
        infinityInGameComboText.transform.DOKill();
        infinityInGameComboText.transform.localScale = Vector3.one;
        infinityInGameComboText.transform.DOShakeScale(0.3f, 0.3f, 30, 90, true);
        infinityInGameForceText.transform.DOKill();
        infinityInGameForceText.transform.localScale = Vector3.one;
        infinityInGameForceText.transform.DOShakeScale(0.3f, 0.3f, 30, 90, true);
    }

    /// <summary>
    /// 포스 추가
    /// </summary>
    /// <param name="force"></param>
    private void AddForce(int force) {
        // The combo label is refreshed here as well, so it also updates on fever and super hits
        // that do not change the combo.
        nowGameForce += force;
        infinityInGameForceText.text = nowGameForce.ToString();

        infinityInGameComboText.text = nowGameCombo.ToString() + " COMBO !";
    }

    /// <summary>
    /// 초식 생성 확률
    /// </summary>
    /// <returns></returns>
    private int CreateKeyNum() {

        // The probability for the current number of cleared martials is turned into per mille.
        // Random.Range(1, 1000) returns 1..999, so a probability of 0.05 gives superProb 50 and 50
        // winning rolls out of 999. A win returns a random cleared martial index; otherwise -1
        // means a normal box.
        int superProb = (int)(SettingVar.collectionProb[clearCollectionList.Count] * 1000);

        int tmpRandomValue = Random.Range(1, 1000);

        if (tmpRandomValue > superProb) return -1;
        else return clearCollectionList[Random.Range(0, clearCollectionList.Count)];
    }

    /// <summary>
    /// 키 찍어내기
    /// </summary>
    /// <param name="tmpCreateCount">new : 4</param>
    /// <param name="isFirst">로비 진입 체크</param>
    public void CreateKey(int tmpCreateCount, bool isFirst) {
        for (int i = 0; i < tmpCreateCount; i++) {
            int nowKey = Random.Range(0, SettingVar.keyBoxCount);
            // Keeps two keys in a row out of the same lane. beforeKey holds the lane picked last and
            // carries over between CreateKey calls.
            while (nowKey == beforeKey) {
                nowKey = Random.Range(0, SettingVar.keyBoxCount);
            }
            // The first box of the first batch is forced into lane 0 after the repeat check.
            if (isFirst && i == 0) {
                nowKey = 0;
            }
            beforeKey = nowKey;
            keyArray.Add(nowKey);

            GameObject key;


            // The first batch stacks from y = 0 by createCount * gap; with a gap of 300 the third
            // box sits at y 600. Later batches stack one gap above the last box in keyBoxList.
            if(isFirst) keyBoxPool.TryGetNextObject(new Vector3(screenWidth * 0.5f, createCount * SettingVar.keyBoxHeightGap, 0), Quaternion.identity, out key);
            else keyBoxPool.TryGetNextObject(new Vector3(screenWidth * 0.5f, keyBoxList[keyBoxList.Count - 1].transform.position.y + SettingVar.keyBoxHeightGap, 0), Quaternion.identity, out key);

            // Pooled boxes may come back scaled to 0 from an earlier pass, so their scale is
            // reset.
            key.transform.localScale = Vector3.one;
            // The outer object has zero width. Its child, positioned below, is the visible box
            // placed in the lane.
            key.GetComponent<RectTransform>().sizeDelta = new Vector2(0, SettingVar.keyBoxHeight);


            // Sibling index 0 draws each newer box behind the ones already created.
            key.transform.SetSiblingIndex(0);
            Transform keyBG = key.transform.GetChild(0);
            if (isFirst)
                keyBG.position = new Vector3(SettingVar.keyBoxWidthGap * 0.5f * ((nowKey) * 2), SettingVar.keyBoxHeightGap * createCount - SettingVar.keyBoxHeightToBottom, 0);
            else keyBG.position = new Vector3(SettingVar.keyBoxWidthGap * 0.5f * ((nowKey) * 2), keyBoxList[keyBoxList.Count - 1].transform.position.y + SettingVar.keyBoxHeightGap - SettingVar.keyBoxHeightToBottom, 0);

            //슈퍼 키 스프라이트를 만들어준다.
            /// -1이 리턴되면 무조건 일반{색}키 스프라이트로
            /// 그 외에는 super스프라이트로 

            int tmpSuperIndex = CreateKeyNum();
            // A placeholder is added first so the list stays the same length as keyArray, then
            // overwritten. Super kinds are the martial index plus 3, which leaves 1 free for the
            // fever kind and 0 for normal boxes.
            keyIndexArray.Add(tmpSuperIndex);

            if (tmpSuperIndex > -1)
            {
                keyBG.GetComponent<Image>().sprite = superKeyBoxSprite[tmpSuperIndex];
                keyIndexArray[keyIndexArray.Count - 1] = tmpSuperIndex + 3;
            }
            else
            {
                keyBG.GetComponent<Image>().sprite = keyBoxSprite[nowKey];
                keyIndexArray[keyIndexArray.Count - 1] = 0;
            }
            
            // The outer object's image is made transparent, so only the child box is seen.
            key.GetComponent<Image>().DOFade(0, 0);

            keyBG.transform.localScale = Vector3.one;

            keyBG.GetComponent<Image>().enabled = true;
            // Passed boxes were dimmed to 0.2 and rebuilt boxes faded to 0, so reused pool objects
            // need their alpha restored to 1 here.
            keyBG.GetComponent<Image>().DOFade(1, 0);

            keyBG.GetComponent<RectTransform>().sizeDelta = new Vector2(SettingVar.keyBoxWidth, SettingVar.keyBoxHeightReal);

            keyBoxList.Add(key);

            // createCount counts boxes made since the last KeyBoxListInit and sets the first
            // batch's height steps.
            createCount++;
        }

        if (isFirst) {
            // Only on the first batch: the first box's lane marker is shown, and the panel's
            // starting Y becomes the base that each hit lowers by one gap.
            infinityKeyBox[keyArray[nowKeyIndex]].SetActive(true);
            nowHeightPosition = keyPanel.transform.position.y;
        }
    }
}
