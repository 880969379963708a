/*
 * Runs a practice session in which key boxes scroll past and must be tapped in order. Start reads
 * the martial and first-level numbers from M_GameManager and builds the first set of boxes with
 * CreateKey; scrolling begins on the first correct tap. Taps, wrong touches and late notices
 * arrive through M_EventManager at OnEvent, which either advances nowKeyIndex or ends the run
 * through FalseInPractice or LateFalse. StartDown watches each stage and, when the last box is
 * deactivated, hands over to MiddleStage, which saves progress, plays the stage effect and calls
 * MiddleStart to rebuild the same keys at the next speed. After the third stage GameClear plays
 * the finish animation, and the stages then go on without end, with nowMedalLevel counting the
 * extra clears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using NorvelixLibrary.EnumList;
using NorvelixLibrary.StringLibrary;
using EZObjectPools;
using NorvelixLibrary.EventManager;

public class M_PracticeUIManager : MonoBehaviour
{
    // 키박스 관련
    public Sprite[] keyBoxSprite;
    /// <summary>
    /// Box objects of the current stage in creation order; index i is the box for keyArray[i], and
    /// nowKeyIndex points into this list.
    /// </summary>
    private List<GameObject> keyBoxList = new List<GameObject>();
    private int nowCreateKeyIndex;                  // 지금 생성된 키의 인덱스
    private float scrollSpeed = 500f;
    /// <summary>
    /// Stage within the flag level: 0 to 2 are the three star stages, 3 shows the infinity image,
    /// and 4 and above are endless medal stages. MiddleStage branches on it and MiddleStart uses it
    /// to pick the speed.
    /// </summary>
    private int nowSecondLevel;                     // 깃발관 중첩 단계
    private int nowFirstLevel = 0;                  // 깃발관 진행도
    private List<int> keyIndexArray = new List<int>();
    /// <summary>
    /// Key values of the current stage, kept parallel to keyBoxList. A value picks the sprite, the
    /// box column and the sound (1 or 2 play a fist, 0 or 3 a kick).
    /// </summary>
    private List<int> keyArray = new List<int>();
    private int nowMartial = 0;                     // 깃발관 번호
    /// <summary>
    /// Set by either failure path; it is what ends the StartDown loop, and StartPractice clears it
    /// again.
    /// </summary>
    private bool isFail;                            // 이 시도가 실패했는가
    private int nowKeyIndex;                        // 지금 입력해야하는 키의 인덱스입니다
    /// <summary>
    /// Set only by OnPracticeLate, together with isFail; StartDown reads it to choose LateFalse.
    /// </summary>
    private bool isLate;                            // 너무 늦었으면 안됩니다.
    private List<GameObject> firstKeyList = new List<GameObject>(); // 첫단계 스테이지 관리
    public EZObjectPool keyBoxPool;                 // 키박스 풀
    private GameObject currentKeyTransform;         // 플레이어 키 위치 잡으려고
    public GameObject gameControlPanel;             // 씬 넘어갈때 아무것도 클릭 못하게
    /// <summary>
    /// Captured once in Start, so box positions and panel slides use the resolution at scene start.
    /// </summary>
    private float screenWidth;                      // 해상도 비율 맞춰주려고
    private float screenHeight;                     //''
    private bool isDown = true;                     // 키박스 움직이냐아니냐
    private M_SoundManager soundInstance;           // 사운드 매니저 인스턴스
    public GameObject exitPopUp;                    // 나갈때 물어볼 팝업

    // 이펙트 관련
    public Image falseImage;                        // 실패한 이미지
    public RectTransform sceneChangePanel;          // 씬 전환 이펙트
    public GameObject keyPanel;                     // 패널
    private float firstSceneChangeRightX;           // 씬 전환 이펙트 위치
    private float firstSceneChangeLeftX;            // 씬 전환 이펙트 위치

    // 인게임 점수 관련
    private int nowGameForce;                       // 현재 내 판정 점수
    private int createCount;                        // 내가 박스를 몇개까지 만들었는지
    private int nowGameCombo;                       // 판정 콤보
    private int nowFeverCombo;                      // 피버 콤보. 점수 계산
    /// <summary>
    /// Starts at 1 in Start. Each endless stage shows it and then adds one; it also scales the
    /// endless speed in MiddleStart and is stored as the clear value in MiddleStage.
    /// </summary>
    private int nowMedalLevel;                      // 메달 레벨&&지금까지 클리어한 횟수

    // UI 관련
    public GameObject practiceInfinityImage;        // 무한 표시
    public Text medalText;                          // 메달 텍스트
    public GameObject starPanel;                    // 1~2층 스타카토 연습
    public GameObject starPanel2;                   // 1층 노래박자 연습
    public GameObject exitPanel;                    // 종료팝업
    public GameObject sceneChangePivot;             // 씬체인지 윈속같은 경우 피벗이 중심이 아니라서 이거 있어야함 ㅠㅠ

    private int practiceEndCount;

    // 씬 전환 패널을 좌우 시작 위치로 옮기는 함수
    public void SceneChangeEffect(bool isRight)
    {
        // Snaps instantly rather than tweening, keeping y and z, to one of the two X values
        // computed in Start.
        if (isRight)
        {
            sceneChangePanel.anchoredPosition3D = new Vector3(firstSceneChangeRightX, sceneChangePanel.anchoredPosition3D.y, sceneChangePanel.anchoredPosition3D.z);
        }
        else
        {
            sceneChangePanel.anchoredPosition3D = new Vector3(firstSceneChangeLeftX, sceneChangePanel.anchoredPosition3D.y, sceneChangePanel.anchoredPosition3D.z);
        }
    }

    // 시작시 초기화
    private void Start()
    {
        nowMedalLevel = 1;
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        // 씬체인지이펙트 초기값
        firstSceneChangeRightX = sceneChangePanel.anchoredPosition3D.x + (screenWidth * 0.5f);
        firstSceneChangeLeftX = -sceneChangePanel.anchoredPosition3D.x + (screenWidth * 0.5f);


        soundInstance = M_SoundManager.Instance;

        InitEventListener();                        // 필요한 일 전달

        nowCreateKeyIndex = 0;                      // 지금만든 키 초기화
        nowKeyIndex = 0;                            // 지금 입력해야할 키 번호 초기화

        exitPanel.SetActive(false);                 // 나갈때 물어보는 판넬 끄기

        // nowFirstLevel and nowMartial pick the key list in SettingVar.keyLevelList for the whole
        // session.
        nowFirstLevel = M_GameManager.Instance.nowFirstLevel;           // 매니저에서 필요한 정보 받아옴
        nowSecondLevel = 0;
        nowMartial = M_GameManager.Instance.nowMartial;                 // 매니저에서 필요한 정보 받아옴
        // Fills keyArray here, but KeyBoxListInit below clears it again before CreateKey adds the
        // same keys.
        for (int i = 0; i < SettingVar.keyLevelList[nowMartial][nowFirstLevel].Length; i++)
        {
            keyArray.Add(SettingVar.keyLevelList[nowMartial][nowFirstLevel][i]);
        }
        gameControlPanel.SetActive(false);
        // 왔다갔다 씬전환 이펙트 시작 쨔쟌~!
        sceneChangePanel.transform.DOMoveX(sceneChangePivot.transform.position.x, 0.2f);

        KeyBoxListInit();                           // 어쨌든 시작할땐 판정 없을 거 아니에요. 초기화 해줍시다.

        // The boxes are built with isFirstLevelZero true, so they start on screen and stand still
        // until the first correct tap calls StartPractice.
        CreateKey(SettingVar.keyLevelList[nowMartial][nowFirstLevel], SettingVar.levelSpeed[nowSecondLevel], true);                 // 지금 있어야하는 키 정보를 전달합니다.
    }

    // 전달해야할거 리스트
    private void InitEventListener()
    {
        // All three event types go to the one OnEvent handler, which switches on the type.
        M_EventManager.Instance.AddListener(EVENT_TYPE.CLICK_KEY_BOX, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.FALSE_TOUCH_IMAGE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.PRACTICE_LATE, OnEvent);
    }
    // 전달받음
    public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
    {
        // The param cast must match the event: CLICK_KEY_BOX carries a bool and FALSE_TOUCH_IMAGE
        // a Vector2, or the unboxing throws InvalidCastException. Other event types are ignored.
        switch (eventType)
        {
            // 키박스클릭
            case EVENT_TYPE.CLICK_KEY_BOX:
                OnClickKeyBox((bool)param);
                break;

            case EVENT_TYPE.FALSE_TOUCH_IMAGE:
                OnFalseTouchImage((Vector2)param);
                break;

            case EVENT_TYPE.PRACTICE_LATE:
                OnPracticeLate();
                break;


        }
    }
    private void OnFalseTouchImage(Vector2 param)
    {
        // The failure image is placed at the touched point before FalseInPractice scales it in and
        // blinks it.
        falseImage.transform.position = param;
        StartCoroutine(FalseInPractice());
    }

    private void OnClickKeyBox(bool isPass)
    {
        // A false value changes nothing here; only a passed tap advances the stage.
        if (isPass)
        {
            // nowKeyIndex must still be inside keyBoxList, because the box is read before the
            // index moves on.
            Transform keyTrans = keyBoxList[nowKeyIndex].transform;

            keyBoxList[nowKeyIndex].GetComponent<O_KeyBoxLate>().enabled = false;                       // 이 키 박스는 이제 안밀려납니다.

            keyBoxList[nowKeyIndex].transform.DOScale(0, 0.2f);                                         // 이펙트
            if (keyArray[nowKeyIndex] == 1 || keyArray[nowKeyIndex] == 2)
            {
                soundInstance.fist00(nowMartial);
            }
            else if (keyArray[nowKeyIndex] == 0 || keyArray[nowKeyIndex] == 3)
            {
                soundInstance.kick00(nowMartial);
            }
            M_EventManager.Instance.PostNotification(EVENT_TYPE.MOVE_PLAYER, this, keyArray[nowKeyIndex]);
            // 이펙트
            if (nowKeyIndex == 0 && nowSecondLevel == 0)
            {
                StartPractice();
            }
            M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, false);

            // Stopping the box's tweens, dimming its sprite and moving it behind its siblings
            // leaves the tapped box faint at the back.
            keyTrans.DOKill();
            keyTrans.GetChild(0).GetComponent<Image>().DOFade(0.2f, 0.1f);
            keyTrans.SetSiblingIndex(0);
            keyTrans.gameObject.GetComponent<Image>().DOFade(0, 0);

            // Judgment moves with the index: the tapped box's scripts are turned off and the next
            // box's turned on. The guard keeps the last tap from indexing past the list.
            KeyBoxScriptControl(nowKeyIndex, false);
            nowKeyIndex++;                                                                              // 이제 다음 박스를 지적합니다.
            if (nowKeyIndex <= keyBoxList.Count - 1)
            {
                KeyBoxScriptControl(nowKeyIndex, true);
            }
            // 리소스 절약: 다음에 보여줄 박스만 켜기
            if (keyArray.Count - 1 >= nowKeyIndex + SettingVar.firstShowKeyBoxCountPractice - 1)
            {
                keyBoxList[nowKeyIndex + SettingVar.firstShowKeyBoxCountPractice - 1].transform.GetChild(0).GetComponent<Image>().enabled = true;
            }

        }
    }
    private void KeyBoxScriptControl(int tmpIndex, bool tmpIsActive)
    {
        // Box 0 never has its O_KeyBoxPanel toggled; only its child O_KeyBox is switched.
        if (tmpIndex != 0)
        {
            keyBoxList[tmpIndex].GetComponent<O_KeyBoxPanel>().enabled = tmpIsActive;
        }
        keyBoxList[tmpIndex].transform.GetChild(0).GetComponent<O_KeyBox>().enabled = tmpIsActive;
    }

    // 나갈때 물어보는 것
    private void Update()
    {
        // Escape toggles the exit panel, opening it if hidden and closing it if shown.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (exitPanel.activeSelf)
            {
                ExitPanelControl(false);
            }
            else
            {
                ExitPanelControl(true);
            }
        }
    }
    private void ExitPanelControl(bool isActive)
    {
        // The panel is activated before the fade so the tweens play on a visible object.
        if (isActive)
        {
            exitPanel.SetActive(true);
            exitPanel.GetComponent<Image>().DOFade(0.5f, 0.1f);
            exitPopUp.transform.DOScaleX(1, 0.1f);
        }
        else
        {
            exitPanel.GetComponent<Image>().DOFade(0, 0.1f);
            // The panel is deactivated only when the 0.1 second shrink finishes, so the fade and
            // the shrink stay visible.
            exitPopUp.transform.DOScaleX(0, 0.1f).OnComplete(OnComplete);
            void OnComplete()
            {
                exitPanel.SetActive(false);
            }
        }
    }
    public void ClickExitNo()
    {
        soundInstance.click.Play();
        Application.Quit();
    }
    public void ClickExitYes()
    {
        soundInstance.click.Play();
        ExitPanelControl(false);
    }

    // 게임실패
    public IEnumerator FalseInPractice()
    {
        // The M_GameManager flags are set first; the boxes are then frozen and isFail is set,
        // which ends the StartDown loop on its next check.
        M_GameManager.Instance.isPracticeReturn = true;

        gameControlPanel.SetActive(true);                                  //씬체인지 전 조작 막기

        M_GameManager.Instance.isTitle = true;

        foreach (GameObject key in keyBoxList)                //키박스 멈추기
        {
            key.GetComponent<O_KeyBoxMoveScript>().isMove = false;
        }
        soundInstance.gameOver.Play();                                     // 음 남발은 안된다, 잘못 사용하면 실패한다.
        isFail = true;
        gameControlPanel.SetActive(true);
        // 여기서 이펙트
        falseImage.transform.DOScale(0.7f, 0.1f);
        yield return new WaitForSeconds(0.2f);
        falseImage.DOFade(0, 0);
        yield return new WaitForSeconds(0.2f);
        falseImage.DOFade(1, 0);
        yield return new WaitForSeconds(0.2f);
        falseImage.DOFade(0, 0);
        yield return new WaitForSeconds(0.2f);
        falseImage.DOFade(1, 0);
        yield return new WaitForSeconds(0.2f);
        falseImage.transform.DOScale(0, 0);

        //광고 띄우는 코드
        M_GameManager.Instance.practiceEndCount++;
        if (M_GameManager.Instance.practiceEndCount >= SettingVar.seeAdCount && !M_DataManager.Instance.dbUser.isBuyNoAds)
        {
            M_ThirdPartyManager.Instance.ShowInterstitialAd();
            M_GameManager.Instance.practiceEndCount = 0;
        }

        // The scene change panel slides to the screen centre over 0.2 seconds, and only then is
        // the Title scene requested.
        sceneChangePanel.DOMoveX(screenWidth * 0.5f, 0.2f).OnComplete(OnComplete);
        void OnComplete()
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, "Title");
        }
    }

    // 스테이지 만들때 키 만드는 함수
    public void CreateKey(int[] keyArr, float tmpSpeed, bool isFirstLevelZero)
    {
        // keyArr is appended to keyArray, not copied over it, so the caller must clear keyArray
        // first through KeyBoxListInit to keep its indexes matching keyBoxList. keyArr must hold
        // at least one key, since box 0 is used after the loop.
        for (int i = 0; i < keyArr.Length; i++)
        {
            keyArray.Add(keyArr[i]);
        }

        for (int i = 0; i < keyArr.Length; i++)
        {
            GameObject key;
            // The first build places box i at keyBoxHeightGap times i. Later builds add
            // screenHeight, so those boxes start one screen higher.
            if (isFirstLevelZero)
            {
                // TryGetNextObject's result is ignored; an empty pool leaves key null and the
                // next line throws.
                keyBoxPool.TryGetNextObject(new Vector3(screenWidth * 0.5f, SettingVar.keyBoxHeightGap * i, 0), Quaternion.identity, out key);
            }
            else
            {
                keyBoxPool.TryGetNextObject(new Vector3(screenWidth * 0.5f, SettingVar.keyBoxHeightGap * i + screenHeight, 0), Quaternion.identity, out key);
            }
            key.GetComponent<O_KeyBoxLate>().enabled = true;       //박스는 다시 밀려나는 선천집인 특징을 가지고있습니다.
            key.transform.localScale = Vector3.one;
            key.GetComponent<O_KeyBoxMoveScript>().isMove = false;
            // Speed grows ten percent per first level: with tmpSpeed 500 and nowFirstLevel 3 it is
            // 500 + 0.3 x 500 = 650.
            key.GetComponent<O_KeyBoxMoveScript>().scrollSpeed = tmpSpeed + ((0.1f * nowFirstLevel) * tmpSpeed);
            // From martial 9 upward, the speed is replaced by a flat 1.4 times tmpSpeed (700 for
            // 500), whatever the first level.
            if (nowMartial >= 9)
            {
                key.GetComponent<O_KeyBoxMoveScript>().scrollSpeed = tmpSpeed + ((0.4f) * tmpSpeed);
            }
            key.GetComponent<RectTransform>().sizeDelta = new Vector2(0, SettingVar.keyBoxHeight);
            key.transform.SetSiblingIndex(0);      //최대한으로 보이지 않게 하기 심지어 panel보다 앞쪽에 있으면 보인다.
            Transform keyBG = key.transform.GetChild(0);
            if (isFirstLevelZero)
            {
                // The sprite's x is keyBoxWidthGap times the key value, so key 2 with a gap of 200
                // sits at 400. Its y sits keyBoxHeightToBottom below the box's own row.
                keyBG.position = new Vector3((SettingVar.keyBoxWidthGap * 0.5f) * (keyArr[i] * 2), SettingVar.keyBoxHeightGap * i - SettingVar.keyBoxHeightToBottom, 0);
            }
            else
            {
                keyBG.position = new Vector3((SettingVar.keyBoxWidthGap * 0.5f) * (keyArr[i] * 2), SettingVar.keyBoxHeightGap * i - SettingVar.keyBoxHeightToBottom + screenHeight, 0);
            }

            // The key value indexes keyBoxSprite, so the array needs an entry for every key value
            // used.
            keyBG.GetComponent<Image>().sprite = keyBoxSprite[keyArr[i]];

            // The box image is made fully transparent at once and the sprite fully opaque,
            // resetting the fades that OnClickKeyBox applies.
            key.GetComponent<Image>().DOFade(0, 0);
            keyBG.GetComponent<Image>().DOFade(1, 0);
            keyBG.GetComponent<RectTransform>().sizeDelta = new Vector2(SettingVar.keyBoxWidth, SettingVar.keyBoxHeightReal);
            keyBoxList.Add(key);

            keyBG.GetComponent<Image>().enabled = true;         // 보여주는 스프라이트 순서

            // 퍼포먼스 이슈
            if (i >= SettingVar.firstShowKeyBoxCountPractice)
            {
                keyBG.GetComponent<Image>().enabled = false;
            }
        }
        // Only the first box starts with judgment on; OnClickKeyBox passes it along one box at a
        // time.
        KeyBoxScriptControl(0, true);  //첫박스 판정가능함


        // Only the first build moves keyPanel up by a quarter of the screen, and it does so at
        // once, since the duration is 0.
        if (isFirstLevelZero)
        {
            keyPanel.transform.DOMoveY(keyPanel.transform.position.y + screenHeight * 0.25f, 0f);
        }
        scrollSpeed = tmpSpeed;
    }

    // 연습 시작: 판정 코루틴을 돌리고 키박스를 흘려보냄
    public void StartPractice()
    {
        // Called on the first tap of stage 0 and by MiddleStart for every later stage. It clears
        // the failure flags and starts a fresh StartDown before setting every box moving.
        isFail = false;

        nowKeyIndex = 0;                                  // 지금 내가 클릭해야할 키
        isLate = false;                                 // 너무늦었음?
        isDown = true;
        StartCoroutine(StartDown());                    // 실제 판정이 있는 코루틴

        foreach (GameObject key in keyBoxList)            // 키박스 흐르기
        {
            key.GetComponent<O_KeyBoxMoveScript>().isMove = true;
        }
    }
    // 여기가 실제 판정입니다.
    public IEnumerator StartDown()
    {
        // One frame is skipped before the checks begin.
        yield return null;
        while (isFail != true)                                  // 아직 끝나지 않았으면
        {
            // A stage ends when the last box of keyBoxList is no longer active; MiddleStage is
            // then started and this loop stops.
            if (!keyBoxList[keyBoxList.Count - 1].activeSelf)    // 모든 판정이 끝났는지 검사. 모든키가 끝나면 다음 스테이지!
            {
                StartCoroutine(MiddleStage());
                break;
            }

            yield return null;
            // OnPracticeLate sets isLate and isFail together, so LateFalse is started once and the
            // while condition then ends the loop.
            if (isLate)            // 너무 늦게 클릭하면 실패!
            {
                StartCoroutine(LateFalse());
            }
        }
    }
    private void OnPracticeLate()
    {
        // Both flags are needed: isFail ends the StartDown loop, and isLate makes it run LateFalse
        // first.
        isFail = true;
        isLate = true;
    }
    // 지각하면 발생하는 실패 상황
    public IEnumerator LateFalse()
    {
        M_GameManager.Instance.isPracticeReturn = true;

        M_GameManager.Instance.isTitle = true;
        foreach (GameObject key in keyBoxList)                    // 키박스 멈추기
        {
            key.GetComponent<O_KeyBoxMoveScript>().isMove = false;
        }
        soundInstance.gameOver.Play();
        gameControlPanel.SetActive(true);                          //씬체인지 전 조작 막기

        // The whole key panel is lifted by one row gap over 0.5 seconds. The missed box, still at
        // nowKeyIndex, then blinks twice in 0.2 second steps.
        RectTransform keyTrans = this.keyPanel.transform as RectTransform;
        keyTrans.DOMoveY(keyTrans.position.y + SettingVar.keyBoxHeightGap, 0.5f);

        // 여기서 이펙트
        yield return new WaitForSeconds(0.5f);
        keyBoxList[nowKeyIndex].transform.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        yield return new WaitForSeconds(0.2f);
        keyBoxList[nowKeyIndex].transform.GetChild(0).GetComponent<Image>().DOFade(1, 0);
        yield return new WaitForSeconds(0.2f);
        keyBoxList[nowKeyIndex].transform.GetChild(0).GetComponent<Image>().DOFade(0, 0);
        yield return new WaitForSeconds(0.2f);
        keyBoxList[nowKeyIndex].transform.GetChild(0).GetComponent<Image>().DOFade(1, 0);
        yield return new WaitForSeconds(0.2f);

        //광고 띄우는 코드
        M_GameManager.Instance.practiceEndCount++;
        if (M_GameManager.Instance.practiceEndCount >= SettingVar.seeAdCount && !M_DataManager.Instance.dbUser.isBuyNoAds)
        {
            M_ThirdPartyManager.Instance.ShowInterstitialAd();
            M_GameManager.Instance.practiceEndCount = 0;
        }
        sceneChangePanel.DOMoveX(screenWidth * 0.5f, 0.2f).OnComplete(OnComplete);

        void OnComplete()
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, "Title");
        }
    }

    // 스테일 단계가 클리어되었을 때 일어나는 상황.
    public IEnumerator MiddleStage()
    {
        // Progress is saved before the effect. Below secondLevelCount the cleared stage is marked
        // open; above it the current medal level is stored as the clear value; at exactly
        // secondLevelCount nothing is written.
        if (nowSecondLevel < SettingVar.secondLevelCount)
        {
            M_DataManager.Instance.dbData.isOpenLevel[nowMartial, nowFirstLevel, nowSecondLevel] = true;
        }
        else if (nowSecondLevel > SettingVar.secondLevelCount)
        {
            M_DataManager.Instance.dbData.isClearGod[nowMartial, nowFirstLevel] = nowMedalLevel;
        }
        M_EventManager.Instance.PostNotification(EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
        // Clearing here leaves keyBoxList and keyArray empty for the next CreateKey.
        KeyBoxListInit();                                    // 이제 다시 생성하니까 지금까지 만든거 지우기.
        yield return new WaitForSeconds(0.1f);
        // Each branch plays its own star or medal effect, moves nowSecondLevel on by one and
        // starts the next stage. Stage 2 instead goes through GameClear, which calls MiddleStage
        // again with the value 3.
        if (nowSecondLevel == 0)
        {
            // Stage 0 pops the second star to 1.2 and back, holds for one second, then shrinks it
            // away.
            starPanel.transform.GetChild(1).DOScale(1.2f, 0.2f).OnComplete(OnFirst);

            void OnFirst()
            {
                starPanel.transform.GetChild(1).DOScale(1, 0.2f);
            }

            yield return new WaitForSeconds(1f);
            starPanel.transform.GetChild(1).DOScale(0, 0.2f);

            nowSecondLevel += 1;                        // 다음 스테이지
            MiddleStart();                              // 키 만들고 코루틴 돌리기
        }
        else if (nowSecondLevel == 1)
        {
            starPanel2.transform.GetChild(0).DOScale(1.2f, 0.2f).OnComplete(OnFirst);

            void OnFirst()
            {
                starPanel2.transform.GetChild(0).DOScale(1, 0.2f);
            }
            yield return new WaitForSeconds(0.4f);
            starPanel2.transform.GetChild(1).DOScale(1.2f, 0.2f).OnComplete(OnFirst2);

            void OnFirst2()
            {
                starPanel2.transform.GetChild(1).DOScale(1, 0.2f);
            }
            yield return new WaitForSeconds(1.4f);
            starPanel2.transform.GetChild(0).DOScale(0, 0.2f);
            starPanel2.transform.GetChild(1).DOScale(0, 0.2f);

            nowSecondLevel += 1;                        // 다음 스테이지
            MiddleStart();                              // 키 만들고 코루틴 돌리기
        }
        else if (nowSecondLevel == 2)
        {
            starPanel.transform.GetChild(0).DOScale(1.2f, 0.2f).OnComplete(OnFirst);

            void OnFirst()
            {
                starPanel.transform.GetChild(0).DOScale(1, 0.2f);
            }
            yield return new WaitForSeconds(0.4f);
            starPanel.transform.GetChild(1).DOScale(1.2f, 0.2f).OnComplete(OnFirst2);

            void OnFirst2()
            {
                starPanel.transform.GetChild(1).DOScale(1, 0.2f);
            }
            yield return new WaitForSeconds(0.4f);
            starPanel.transform.GetChild(2).DOScale(1.2f, 0.2f).OnComplete(OnFirst3);

            void OnFirst3()
            {
                starPanel.transform.GetChild(2).DOScale(1.0f, 0.2f);
            }
            yield return new WaitForSeconds(1.8f);
            starPanel.transform.GetChild(0).DOScale(0, 0.2f);
            starPanel.transform.GetChild(1).DOScale(0, 0.2f);
            starPanel.transform.GetChild(2).DOScale(0, 0.2f);

            // 재시작할때 깃발이 안열린 상태라면 다시 그 깃발을 다 클리어했을때 업적 메달이 뜨는데 그 현상을 방지하기 위해 필요
            bool tmpClear = true;
            // The martial counts as cleared only if the last stage is marked open for every first
            // level; one unopened level leaves tmpClear false.
            for (int i = 0; i < SettingVar.firstLevelCount; i++)
            {
                if (!(M_DataManager.Instance.dbData.isOpenLevel[nowMartial, i, SettingVar.secondLevelCount - 1] == true))
                {
                    tmpClear = false;
                    break;
                }
            }
            // 실제로 이 부분이 있어야 깃발관을 클리어할 수 있다.
            if (tmpClear)
            {
                M_DataManager.Instance.dbData.isClear[nowMartial] = true;
                // The achievement id ends in the martial number, for example achievement_martial_3
                // for martial 3.
                M_ThirdPartyManager.Instance.UpdateAchievement("achievement_martial_" + nowMartial);
            }

            // Saved again so the clear flag is stored before the clear animation runs.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
            nowSecondLevel++;                        // 다음 스테이지
            StartCoroutine(GameClear());                //단계 종료 이펙트 코루틴을 가동함.
        }
        else if (nowSecondLevel == 3)
        {
            practiceInfinityImage.transform.DOScale(0, 0);
            practiceInfinityImage.SetActive(true);
            practiceInfinityImage.transform.DOScale(1, 0.2f);
            yield return new WaitForSeconds(0.7f);
            practiceInfinityImage.transform.DOScale(0, 0.2f);
            yield return new WaitForSeconds(0.2f);

            nowSecondLevel += 1;                        // 다음 스테이지
            MiddleStart();                              // 키 만들고 코루틴 돌리기
        }
        else
        {
            // Endless stages show the current medal level and then add one to it, so the speed
            // MiddleStart picks for the next stage is higher.
            medalText.text = nowMedalLevel.ToString();
            medalText.gameObject.SetActive(true);
            medalText.gameObject.transform.DOScale(1, 0.2f);
            yield return new WaitForSeconds(0.8f);
            medalText.gameObject.transform.DOScale(0, 0.2f);
            yield return new WaitForSeconds(0.2f);
            medalText.gameObject.SetActive(false);

            nowSecondLevel++;                        // 다음 스테이지
            nowMedalLevel++;
            MiddleStart();                              // 키 만들고 코루틴 돌리기
        }
    }

    // 다시 키박스 리스트를 준비하는 초기화 함수
    private void KeyBoxListInit()
    {
        // Boxes are deactivated, the lists emptied and the score counters zeroed. keyArray and
        // keyBoxList are cleared together so their indexes keep matching.
        foreach (GameObject key in keyBoxList)
        {
            key.SetActive(false);
        }
        nowKeyIndex = 0;
        createCount = 0;
        nowGameForce = 0;
        nowFeverCombo = 0;
        nowGameCombo = 0;
        keyBoxList.Clear();
        keyArray.Clear();
        keyIndexArray.Clear();
    }

    // 다음스테이지로 넘어갈때!
    public void MiddleStart()
    {
        // Later stages are built off screen by CreateKey with isFirstLevelZero false and set
        // moving at once. Below secondLevelCount the speed is levelSpeed[nowSecondLevel]. From
        // there on it is the last stage speed plus levelSpeed[secondLevelCount] per medal level,
        // for example 800 + 50 x 2 = 900, so levelSpeed needs secondLevelCount + 1 entries.
        if (nowSecondLevel < SettingVar.secondLevelCount)
        {
            CreateKey(SettingVar.keyLevelList[nowMartial][nowFirstLevel], SettingVar.levelSpeed[nowSecondLevel], false);
            StartPractice();
        }
        else
        {
            CreateKey(SettingVar.keyLevelList[nowMartial][nowFirstLevel], SettingVar.levelSpeed[SettingVar.secondLevelCount - 1] + (SettingVar.levelSpeed[SettingVar.secondLevelCount] * nowMedalLevel), false);
            StartPractice();
        }
    }

    // 클리어했을 때 일어나는 상황.
    public IEnumerator GameClear()
    {
        // The box sprites fade over 0.5 seconds; then the player is resized and sent move 4 for
        // the finish animation.
        M_GameManager.Instance.isTitle = true;


        soundInstance.open.Play();                           // 여기도 이펙트

        M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_POSITION, this, 1f);
        foreach (GameObject key in keyBoxList)
        {
            key.transform.GetChild(0).GetComponent<Image>().DOFade(0, 0.5f);
        }
        yield return new WaitForSeconds(0.5f);
        soundInstance.super00(nowMartial);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.DO_SIZE, this, SettingVar.firstPlayerSize);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.FINISH_ANIMATION, this, true);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.MOVE_PLAYER, this, 4);
        // The wait length is per martial, so finalAnimationTime needs an entry for every martial
        // number. Afterwards progress is saved, the player size goes back to 1 and MiddleStage
        // continues with the next stage.
        yield return new WaitForSeconds(SettingVar.finalAnimationTime[nowMartial]);

        M_EventManager.Instance.PostNotification(EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.ANIMATION_FINISH_CONTROL, this, true);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.DO_SIZE, this, 1f);
        // 여기도 이펙트
        StartCoroutine(MiddleStage());
    }
}
