/*
 * Runs the title (lobby) screen. Four full-width panels (start, martial choice, level choice,
 * infinity/pantheon) slide sideways with DOTween in ClickPage, and once a panel reaches the
 * centre, ShowPage scales that page's own controls in and hides the rest. Start registers event
 * listeners and collects child buttons from named scene objects into lists. It also caches the
 * side-menu button positions and picks the first page from flags on M_GameManager. Progress is
 * read from and written to M_DataManager's dbData and dbUser. Saving, muting, purchases and scene
 * changes go out as M_EventManager notifications. The lists and caches filled in Start must exist
 * before any ClickPage, ShowPage or Init* call indexes them.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using NorvelixLibrary.EnumList;

/// <summary>
/// Holds references set in the Inspector plus lists built at Start; all page state lives in panel
/// positions, control scales and the few flags below.
/// </summary>
public class M_TitleUIManager : MonoBehaviour {
    public GameObject titleButton;
    public GameObject infinityStartButton;

    public GameObject levelNoticePanel;
    public GameObject bestNoticePanel;

    public GameObject titleText;

    public GameObject titlePracticeButton;
    public GameObject titleInfinityButton;
    public GameObject martialPanelBackButton;
    public GameObject levelPanelBackButton;
    public GameObject leaderBoardButton;
    public GameObject achievementButton;
    public GameObject facebookButton;
    public GameObject rateButton;
    public GameObject noAdsButton;
    public GameObject restoreButton;
    public GameObject shareButton;
    public GameObject muteButton; 
    public GameObject openPanel;
    public GameObject openPopUp;
    public GameObject exitPanel;
    public GameObject exitPopUp;
    public GameObject ratePanel;
    public GameObject ratePopUp;
    public GameObject startPanel;
    public GameObject levelPanel;
    public GameObject martialPanel;
    public GameObject infinityPanel;
    /// <summary>
    /// Collapse point of the side menu: the leaderboard, achievement, facebook, rate and mute
    /// buttons sit on this position with zero height while the menu is closed.
    /// </summary>
    public GameObject hamButton;
    /// <summary>
    /// Kept at scale zero until forceLevel reaches maxLevel, then pulsed by a looping scale tween
    /// that other pages pause and zero again.
    /// </summary>
    public GameObject moreTrainingImage;
    /// <summary>
    /// Slid to sceneChangePivot's x when the scene starts, and to the screen centre before a scene
    /// change is posted.
    /// </summary>
    public RectTransform sceneChangePanel;
    public GameObject sceneChangePivot;
    
    /// <summary>
    /// martialButton is indexed by martial id, collectionButton follows dbData.isClear order, and
    /// levelButton is one flat list of every level button; all are filled once in Start.
    /// </summary>
    private List<GameObject> martialButton = new List<GameObject>();
    private List<GameObject> collectionButton = new List<GameObject>();
    private List<GameObject> levelButton = new List<GameObject>();
    private List<GameObject> practiceStart = new List<GameObject>();
    
    /// <summary>
    /// Expanded positions of the side-menu buttons, captured in Start before the buttons are moved
    /// onto hamButton, and used as tween targets when the menu opens.
    /// </summary>
    private Vector3 firstMuteButtonPos;
    private Vector3 firstRateButtonPos;
    private Vector3 firstAchievementButtonPos;
    private Vector3 firstLeaderBoardButtonPos;
    private Vector3 firstFacebookButtonPos;
    
    public Text nowForceText;
    public Text selectMartialName;
    public Text upgradeNowForceText;
    public Text collectionStarText;
    public Text levelText;
    public Text martialPanelForceText;
    public Text infinityPanelBestForceText;
    public Text openForceText;
    public Text openMoneyText;

    /// <summary>
    /// Panel targets are multiples of this width: 0.5 is centred, 1.5 is off to the right and -0.5
    /// is off to the left, e.g. 540, 1620 and -540 for a 1080-pixel-wide screen.
    /// </summary>
    private float screenWidth;
    private float screenHeight;

    /// <summary>
    /// Level cap for the upgrade button, rebuilt in InitCollectionPanel from a base of 5 plus a
    /// bonus per cleared entry.
    /// </summary>
    private int maxLevel;
    public Button upgradeButton;
    public Sprite muteSprite;
    public Sprite noMuteSprite;
    public Sprite[] martialSprite;
    public Sprite[] martialSpriteTexture;

    public MartialEnum nowMartial;
    public Image collectionItemImage;
    public Image collectionItemLockImage;
    public Image openForceImage; 
    private GameObject martialButtonPanel;
    private GameObject infinityCollectionPanel;
    private GameObject allLevelPanel;
    private GameObject practiceStartPanel;
    /// <summary>
    /// One child object per first-level group, holding that group's god-clear count as text.
    /// </summary>
    private GameObject[] godLevelImageList;
    public GameObject godLevelImage;
    /// <summary>
    /// Indices of cleared collection entries, rebuilt on every InitCollectionPanel call.
    /// </summary>
    private List<int> clearCollectionList = new List<int>();
    /// <summary>
    /// Makes the banner initialise only on the first visit to page 0 or page 2.
    /// </summary>
    private bool isFirst = true;
    /// <summary>
    /// Set true on page 6 and false on page 1.
    /// </summary>
    public bool isInfinitySceneChange = false;

    /// <summary>
    /// Mirrors of the level selection that is also written to M_GameManager.
    /// </summary>
    private int nowFirstLevel = 0;
    private int nowSecondLevel = 0;

    private M_SoundManager soundInstance;
    /// <summary>
    /// Whether the side menu is expanded; pages that hide the side buttons reset it so the next
    /// menu click expands again.
    /// </summary>
    private bool isHamActive = false;

    /// <summary>
    /// Subscribes OnEvent to the two notifications this screen reacts to; called first in Start.
    /// </summary>
    void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EVENT_TYPE.NO_ADS_BUTTON_INACTIVE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.COMPLETE_MARTIAL_BUY, OnEvent);
    }

    /// <summary>
    /// Routes the two subscribed event types to their handlers; sender and param are not read and
    /// other types fall through.
    /// </summary>
    public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EVENT_TYPE.NO_ADS_BUTTON_INACTIVE:
                OnNoAdsButtonInactive();
                break;
            case EVENT_TYPE.COMPLETE_MARTIAL_BUY:
                OnCompleteMartialBuy();
                break;
        }
    }
	// Use this for initialization
	void Start () {

        // Listeners are registered before USER_LOAD is posted, and nowMartial is read from
        // M_GameManager after it.
        InitEventListener();
        M_EventManager.Instance.PostNotification(EVENT_TYPE.USER_LOAD, this, null);
        // The stored int is cast to MartialEnum and then used as an index into
        // SettingVar.martialList.
        nowMartial = (MartialEnum)M_GameManager.Instance.nowMartial;
        selectMartialName.text = SettingVar.martialList[(int)nowMartial].martialName;

        // These must be read before the buttons are moved onto hamButton further down, or the
        // expanded positions would be lost.
        firstMuteButtonPos = muteButton.transform.position;
        firstRateButtonPos = rateButton.transform.position;
        firstAchievementButtonPos = achievementButton.transform.position;
        firstLeaderBoardButtonPos = leaderBoardButton.transform.position;
        firstFacebookButtonPos = facebookButton.transform.position;
        // The transition panel slides over 0.4 s, and the rate check runs only after the slide
        // completes.
        sceneChangePanel.DOMoveX(sceneChangePivot.transform.position.x, 0.4f).OnComplete(delegate()
        {
            Rate();
        });

        soundInstance = M_SoundManager.Instance;
        // Zero scale hides the prompt until UpdateForceText or InitCollectionPanel finds the level
        // cap reached.
        moreTrainingImage.transform.localScale = Vector3.zero;

        exitPanel.SetActive(false);
        ratePanel.SetActive(false);

        screenWidth = Screen.width;
        screenHeight = Screen.height;
        openPanel.SetActive(false);

        // All children except the last are collected: with 4 children, indices 0 to 2 become
        // practiceStart entries.
        practiceStartPanel = GameObject.Find("PracticeStartPanel");
        for (int i = 0; i < practiceStartPanel.transform.childCount-1; i++)
        {
            practiceStart.Add(practiceStartPanel.transform.GetChild(i).gameObject);
        }

        allLevelPanel = GameObject.Find("AllLevelPanel");
        // Groups are appended in order, so when each group has secondLevelCount children, group i,
        // child j lands at index i * secondLevelCount + j, the layout InitAllLevelPanel indexes
        // by.
        for (int i = 0; i < (SettingVar.firstLevelCount); i++)
        {
            for (int j = 0; j < allLevelPanel.transform.GetChild(i).childCount; j++)
            {
                levelButton.Add(allLevelPanel.transform.GetChild(i).GetChild(j).gameObject);
            }
        }

        infinityCollectionPanel = GameObject.Find("InfinityCollectionPanel");
        for (int i = 0; i < infinityCollectionPanel.transform.childCount; i++)
        {
            collectionButton.Add(infinityCollectionPanel.transform.GetChild(i).gameObject);
        }

        // ShowPage and InitMartialButtonPanel index this list up to SettingVar.martialCount, so
        // the panel needs at least that many children.
        martialButtonPanel = GameObject.Find("MartialButtonPanel");
        for (int i = 0; i < martialButtonPanel.transform.childCount; i++)
        {
            martialButton.Add(martialButtonPanel.transform.GetChild(i).gameObject);
        }


        // Takes children 0 to firstLevelCount - 1 of godLevelImage, one per level group.
        godLevelImageList = new GameObject[SettingVar.firstLevelCount];
        for (int i = 0; i < godLevelImageList.Length; i++)
        {
            godLevelImageList[i] = godLevelImage.transform.GetChild(i).gameObject;
        }


        // Starts the side menu closed: every button sits on the menu button, and a zero-duration
        // DOScaleY sets its height to zero at once.
        leaderBoardButton.transform.position = hamButton.transform.position;
        achievementButton.transform.position = hamButton.transform.position;
        facebookButton.transform.position = hamButton.transform.position;
        rateButton.transform.position = hamButton.transform.position;
        muteButton.transform.position = hamButton.transform.position;

        leaderBoardButton.transform.DOScaleY(0, 0);
        achievementButton.transform.DOScaleY(0,0);
        facebookButton.transform.DOScaleY(0,0);
        rateButton.transform.DOScaleY(0,0);
        muteButton.transform.DOScaleY(0, 0);
        
        // The no-ads button is shown only when the stored user has not bought no-ads.
        if (M_DataManager.Instance.dbUser.isBuyNoAds)
        {
            noAdsButton.SetActive(false);
        }
        else
        {
            noAdsButton.SetActive(true);
        }

        // The mute button's sprite follows the stored effect-mute flag.
        if (M_DataManager.Instance.dbUser.isEffectMute)
        {
            muteButton.GetComponent<Image>().sprite = muteSprite;
        }
        else
        {
            muteButton.GetComponent<Image>().sprite = noMuteSprite;
        }

        if (M_GameManager.Instance.isPractice) //레벨 선택에서 넘어왔을때 GameManager 의 isPractice가 true일때 level selection page를 이동시켜준다
        {
            InitAllLevelPanel();
            ClickPage(5);
            // The flag is cleared so that a later load of this scene opens on the plain title page
            // unless it is set again.
            M_GameManager.Instance.isPractice = false;
        }
        else if (M_GameManager.Instance.isInfinity)
        {
            InitCollectionPanel(); //판테온 자산 초기화
            ClickPage(6);
            // As with the practice flag, clearing it makes the next title load default to page 4.
            M_GameManager.Instance.isInfinity = false;
        }
        else
        {
            ClickPage(4);
        }
	}

    /// <summary>
    /// Counts title loads, posts the new count with UPDATE_IS_FIRST, and opens the rate popup only
    /// when the count equals SettingVar.rateCount exactly; e.g. with a setting of 3, only the third
    /// load shows it.
    /// </summary>
    private void Rate() {
        M_GameManager.Instance.rateCount++;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_FIRST, this, M_GameManager.Instance.rateCount);

        if (M_GameManager.Instance.rateCount == SettingVar.rateCount) {
            RatePanelControl(true);
        }
    }

    /// <summary>
    /// Refreshes the martial buttons so a just-bought martial shows as open.
    /// </summary>
    private void OnCompleteMartialBuy()
    {
        InitMartialButtonPanel();
    }

    private void OnNoAdsButtonInactive()
    {
        noAdsButton.SetActive(false);
    }

    /// <summary>
    /// Places the four panels for a page. Cases 0–3 animate over 0.2 s and call ShowPage once the
    /// incoming panel reaches the centre. Cases 4–6 snap with zero duration and call no ShowPage,
    /// so they are used for the initial layout. Unknown numbers only refresh the best-force text.
    /// </summary>
    public void ClickPage(int pageNum)
    { 
        //페이지에 따라서 전체 UI를 움직여준다
        infinityPanelBestForceText.text = M_DataManager.Instance.dbUser.bestForce.ToString();
        switch (pageNum)
        {
            //판테온
            case 0:
                // The banner is initialised here or on page 2, whichever is visited first.
                if (isFirst) {
                    M_ThirdPartyManager.Instance.BannerInit();
                    isFirst = false;
                }
                M_SoundManager.Instance.click.Play();
                // The collection panel is rebuilt first because UpdateForceText compares
                // forceLevel with the maxLevel computed there.
                InitCollectionPanel(); //판테온 자산 초기화
                UpdateForceText();
                titleText.SetActive(true);
                titleText.transform.DOMoveX(screenWidth, 0.2f);
                startPanel.transform.DOMoveX(screenWidth * 1.5f, 0.2f);
                martialPanel.transform.DOMoveX(screenWidth * 1.5f, 0f);
                levelPanel.transform.DOMoveX(screenWidth * 1.5f, 0f);
                infinityPanel.transform.DOMoveX(screenWidth * 0.5f, 0.2f).OnComplete(delegate()
                {
                    ShowPage(0);
                });
                break;
            //title
            case 1:
                M_SoundManager.Instance.click.Play();
                M_EventManager.Instance.PostNotification(EVENT_TYPE.MOVE_PLAYER_TILTE, this, true);
                // Leaving for the title clears the flag that page 6 sets.
                isInfinitySceneChange = false;
                titleText.SetActive(true);
                titleText.transform.DOMoveX(0, 0.2f);
                startPanel.transform.DOMoveX(screenWidth * 0.5f, 0.2f).OnComplete(delegate()
                {
                    ShowPage(1);
                });
                martialPanel.transform.DOMoveX(screenWidth * 1.5f, 0.2f);
                levelPanel.transform.DOMoveX(screenWidth * 1.5f, 0f);
                infinityPanel.transform.DOMoveX(-screenWidth * 0.5f, 0.2f);
                break;
            //마션 선택
            case 2:
                // Same one-time banner initialisation as page 0.
                if (isFirst) {
                    M_ThirdPartyManager.Instance.BannerInit();
                    isFirst = false;
                }
                M_SoundManager.Instance.click.Play(); //이 로비에서 쓰는 모든 클릭음은 이파일에 있다. UI버튼을 누를 때 사운드
                M_EventManager.Instance.PostNotification(EVENT_TYPE.MOVE_PLAYER_TILTE, this, false);
                // Posts -1 to the title animation, the same event ClickAnimationTitle uses with
                // its own parameter.
                M_EventManager.Instance.PostNotification(EVENT_TYPE.PLAY_ANIMATION_TITLE, this, -1);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.ANIMATION_FINISH_CONTROL, this, true);
                InitMartialButtonPanel(); // 마션 패널에서 강함에 따른 마션 체크를 해준다
                titleText.SetActive(true);
                titleText.transform.DOMoveX(-screenWidth, 0.2f);
                startPanel.transform.DOMoveX(-screenWidth * 0.5f, 0.2f);
                martialPanel.transform.DOMoveX(screenWidth * 0.5f, 0.2f).OnComplete(delegate()
                {
                    ShowPage(2);
                });
                levelPanel.transform.DOMoveX(screenWidth * 1.5f, 0.2f);
                infinityPanel.transform.DOMoveX(-screenWidth * 0.5f, 0f);
                break;
            //여기서부터 Select Level
            case 3:
                // Moves from the martial page to the level page, so the start panel is already
                // off-screen and snaps left.
                M_SoundManager.Instance.click.Play();
                InitAllLevelPanel(); //레벨 자체 만드는곳
                startPanel.transform.DOMoveX(-screenWidth * 0.5f, 0f);
                martialPanel.transform.DOMoveX(-screenWidth * 0.5f, 0.2f);
                levelPanel.transform.DOMoveX(screenWidth * 0.5f, 0.2f).OnComplete(delegate()
                {
                    ShowPage(3);
                });
                infinityPanel.transform.DOMoveX(-screenWidth * 0.5f, 0f);
                break;
            //첫번째 타이틀 화면 보이기
            case 4:
                // Initial layout with no animation: the start panel is centred, the martial and
                // level panels wait on the right and the infinity panel on the left.
                titleText.SetActive(true);
                startPanel.transform.DOMoveX(screenWidth * 0.5f, 0f);
                martialPanel.transform.DOMoveX(screenWidth * 1.5f, 0f);
                levelPanel.transform.DOMoveX(screenWidth * 1.5f, 0f);
                infinityPanel.transform.DOMoveX(-screenWidth * 0.5f, 0f);
                break;
            //스테이지 선택 들어왔을 때
            case 5:
                // Entry straight into level selection after returning from practice; everything
                // snaps so the screen opens already on the level page.
                titleText.transform.DOMoveX(-screenWidth, 0f);
                InitAllLevelPanel();
                startPanel.transform.DOMoveX(-screenWidth * 0.5f, 0f);
                martialPanel.transform.DOMoveX(-screenWidth * 0.5f, 0f);
                levelPanel.transform.DOMoveX(screenWidth * 0.5f, 0f);
                infinityPanel.transform.DOMoveX(-screenWidth * 0.5f, 0f);
                break;
            //Pantheon
            case 6:
                // Entry into the pantheon after returning from infinity mode; the panels snap but
                // the title text still slides off right over 0.2 s.
                titleText.SetActive(true);
                titleText.transform.DOMoveX(screenWidth, 0.2f);
                isInfinitySceneChange = true;
                UpdateForceText();
                startPanel.transform.DOMoveX(screenWidth * 1.5f, 0f);
                martialPanel.transform.DOMoveX(screenWidth * 1.5f, 0f);
                levelPanel.transform.DOMoveX(screenWidth * 1.5f, 0f);
                infinityPanel.transform.DOMoveX(screenWidth * 0.5f, 0f);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.MOVE_PLAYER_TILTE, this, true);
                break;
        }
    }

    /// <summary>
    /// Scales the controls of one page in and the others out; it is called from ClickPage once the
    /// page's panel has arrived. Unknown numbers do nothing.
    /// </summary>
    public void ShowPage(int pageNum)
    {
        //전체 오브젝트 중 특정한 것만 to out애니메이션 해줌 
        switch (pageNum)
        {
            // Restores title controls with the side buttons at visible heights (0.7, mute 0.8)
            // without moving them, and shrinks the pantheon and martial controls.
            case -1:
                titleText.transform.DOScaleX(1, 0.2f);
                titlePracticeButton.transform.DOScaleX(1, 0.2f);
                titleInfinityButton.transform.DOScaleX(1, 0.2f);
                leaderBoardButton.transform.DOScaleY(0.7f, 0.2f);
                achievementButton.transform.DOScaleY(.7f, 0.2f);
                facebookButton.transform.DOScaleY(0.7f, 0.2f);
                rateButton.transform.DOScaleY(0.7f, 0.2f);
                noAdsButton.transform.DOScale(1, 0.2f);
                restoreButton.transform.DOScale(1, 0.2f);
                muteButton.transform.DOScaleY(0.8f, 0.2f);
                leaderBoardButton.GetComponent<Image>().DOFade(1, 0.2f);
                achievementButton.GetComponent<Image>().DOFade(1, 0.2f);
                facebookButton.GetComponent<Image>().DOFade(1, 0.2f);
                rateButton.GetComponent<Image>().DOFade(1, 0.2f);
                muteButton.GetComponent<Image>().DOFade(1, 0.2f);
                infinityCollectionPanel.transform.DOScale(0, 0.2f);
                titleButton.transform.DOScale(0, 0.2f);
                upgradeButton.transform.DOScaleX(0, 0.2f);
                infinityStartButton.transform.DOScaleX(0, 0.2f);
                levelNoticePanel.transform.DOScale(0, 0.2f);
                bestNoticePanel.transform.DOScale(0, 0.2f);
                nowForceText.transform.DOScale(0, 0.2f);
                shareButton.transform.DOScale(0, 0.2f);
                // The looping pulse is paused before the scale is zeroed, otherwise the running
                // tween would keep scaling the image back up.
                moreTrainingImage.transform.DOPause();
                moreTrainingImage.transform.localScale = Vector3.zero;
                martialPanelBackButton.transform.DOScale(0, 0.2f);
                martialPanelForceText.transform.DOScale(0, 0.2f);
                for (int i = 0; i < SettingVar.martialCount; i++)
                {
                    martialButton[i].transform.DOScale(0, 0.2f);
                }
                break;
            //판테온 화면
            case 0:
                titlePracticeButton.transform.DOScaleX(0, 0.2f);
                titleInfinityButton.transform.DOScaleX(0, 0.2f);
                leaderBoardButton.transform.DOScaleY(0, 0.2f);
                achievementButton.transform.DOScaleY(0, 0.2f);
                facebookButton.transform.DOScaleY(0, 0.2f);
                rateButton.transform.DOScaleY(0, 0.2f);
                noAdsButton.transform.DOScale(0, 0.2f);
                restoreButton.transform.DOScale(0, 0.2f);
                muteButton.transform.DOScaleY(0, 0.2f);
                // The side buttons shrink where they are, and the flag is reset so the next menu
                // click runs the expand branch.
                isHamActive = false;
                leaderBoardButton.GetComponent<Image>().DOFade(0, 0.2f);
                achievementButton.GetComponent<Image>().DOFade(0, 0.2f);
                facebookButton.GetComponent<Image>().DOFade(0, 0.2f);
                rateButton.GetComponent<Image>().DOFade(0, 0.2f);
                muteButton.GetComponent<Image>().DOFade(0, 0.2f);
                infinityCollectionPanel.transform.DOScale(1, 0.2f);
                titleButton.transform.DOScale(1, 0.2f);
                upgradeButton.transform.DOScaleX(1, 0.2f);
                infinityStartButton.transform.DOScaleX(1, 0.2f);
                levelNoticePanel.transform.DOScale(1, 0.2f);
                bestNoticePanel.transform.DOScale(1, 0.2f);
                nowForceText.transform.DOScale(1, 0.2f);
                shareButton.transform.DOScale(0.8f, 0.2f);
                break;
            //타이틀 화면
            case 1:
                titlePracticeButton.transform.DOScaleX(1, 0.2f);
                titleInfinityButton.transform.DOScaleX(1, 0.2f);
                noAdsButton.transform.DOScale(1, 0.2f);
                restoreButton.transform.DOScale(1, 0.2f);
                // Snaps the side buttons back onto the menu button at zero height, the same closed
                // state Start sets up.
                leaderBoardButton.transform.position = hamButton.transform.position;
                achievementButton.transform.position = hamButton.transform.position;
                facebookButton.transform.position = hamButton.transform.position;
                rateButton.transform.position = hamButton.transform.position;
                muteButton.transform.position = hamButton.transform.position;
                leaderBoardButton.transform.DOScaleY(0, 0);
                achievementButton.transform.DOScaleY(0,0);
                facebookButton.transform.DOScaleY(0,0);
                rateButton.transform.DOScaleY(0,0);
                muteButton.transform.DOScaleY(0, 0);
                isHamActive = false;
                leaderBoardButton.GetComponent<Image>().DOFade(0, 0.2f);
                achievementButton.GetComponent<Image>().DOFade(0, 0.2f);
                facebookButton.GetComponent<Image>().DOFade(0, 0.2f);
                rateButton.GetComponent<Image>().DOFade(0, 0.2f);
                muteButton.GetComponent<Image>().DOFade(0, 0.2f);
                infinityCollectionPanel.transform.DOScale(0, 0.2f);
                titleButton.transform.DOScale(0, 0.2f);
                upgradeButton.transform.DOScaleX(0, 0.2f);
                infinityStartButton.transform.DOScaleX(0, 0.2f);
                levelNoticePanel.transform.DOScale(0, 0.2f);
                bestNoticePanel.transform.DOScale(0, 0.2f);
                nowForceText.transform.DOScale(0, 0.2f);
                shareButton.transform.DOScale(0, 0.2f);
                moreTrainingImage.transform.DOPause();
                moreTrainingImage.transform.localScale = Vector3.zero;
                martialPanelBackButton.transform.DOScale(0, 0.2f);
                martialPanelForceText.transform.DOScale(0, 0.2f);
                for (int i = 0; i < SettingVar.martialCount; i++)
                {
                    martialButton[i].transform.DOScale(0, 0.2f);
                }
                break;
            //무기 화면
            case 2:
                martialPanelBackButton.transform.DOScale(1, 0.2f);
                martialPanelForceText.transform.DOScale(1, 0.2f);
                // Martial choice buttons grow in, while everything from the title and level pages,
                // including level buttons, start buttons and god images, shrinks.
                for(int i=0;i<SettingVar.martialCount;i++)
                {
                    martialButton[i].transform.DOScale(1, 0.2f);
                }
                titlePracticeButton.transform.DOScaleX(0, 0.2f);
                titleInfinityButton.transform.DOScaleX(0, 0.2f);
                leaderBoardButton.transform.DOScaleY(0, 0.2f);
                achievementButton.transform.DOScaleY(0, 0.2f);
                facebookButton.transform.DOScaleY(0, 0.2f);
                rateButton.transform.DOScaleY(0, 0.2f);
                noAdsButton.transform.DOScale(0, 0.2f);
                restoreButton.transform.DOScale(0, 0.2f);
                muteButton.transform.DOScaleY(0, 0.2f);
                leaderBoardButton.GetComponent<Image>().DOFade(0, 0.2f);
                achievementButton.GetComponent<Image>().DOFade(0, 0.2f);
                facebookButton.GetComponent<Image>().DOFade(0, 0.2f);
                rateButton.GetComponent<Image>().DOFade(0, 0.2f);
                muteButton.GetComponent<Image>().DOFade(0, 0.2f);
                isHamActive = false;
                levelPanelBackButton.transform.DOScale(0, 0.2f);
                selectMartialName.transform.DOScale(0, 0.2f);
                collectionItemImage.gameObject.transform.DOScale(0, 0.2f);
                // Level-page controls are shrunk here so stepping back from the level page hides
                // them.
                for (int i = 0; i < levelButton.Count; i++)
                {
                    levelButton[i].transform.DOScale(0, 0.2f);
                }
                for (int i = 0; i < practiceStart.Count; i++)
                {
                    practiceStart[i].transform.DOScaleX(0, 0.2f);
                }
                for (int i = 0; i < godLevelImageList.Length; i++)
                {
                    godLevelImageList[i].transform.DOScale(0, 0.2f);
                }
                break;
            //스테이지 화면
            case 3:
                levelPanelBackButton.transform.DOScale(1, 0.2f);
                selectMartialName.transform.DOScale(1, 0.2f);
                collectionItemImage.gameObject.transform.DOScale(1, 0.2f);
                for (int i = 0; i < levelButton.Count; i++)
                {
                    // Level buttons grow over 0.4 s, slower than the other 0.2 s tweens.
                    levelButton[i].transform.DOScale(1, 0.4f);
                }
                for (int i = 0; i < practiceStart.Count; i++)
                {
                    practiceStart[i].transform.DOScaleX(1, 0.2f);
                }
                for (int i = 0; i < godLevelImageList.Length; i++)
                {
                    godLevelImageList[i].transform.DOScale(1, 0.2f);
                }
                // Level page coming in hides the martial page controls it replaces.
                martialPanelBackButton.transform.DOScale(0, 0.2f);
                martialPanelForceText.transform.DOScale(0, 0.2f);
                for (int i = 0; i < SettingVar.martialCount; i++)
                {
                    martialButton[i].transform.DOScale(0, 0.2f);
                }
                break;
        }
    }

    /// <summary>
    /// Shows only the collection buttons whose isClear entry is true and rebuilds maxLevel from
    /// them. Example: with martial and non-martial bonuses of 5 and 3, clearing one of each gives 5
    /// + 5 + 3 = 13. dbData.isClear needs at least collectionButton.Count entries.
    /// </summary>
    private void InitCollectionPanel() {
        clearCollectionList.Clear();
        bool[] tmpMartialClear = M_DataManager.Instance.dbData.isClear;

        // Base cap before any cleared-entry bonus is added.
        maxLevel = 5;
        //판테온 패널에 있는 잠긴 버튼을 조절해준다
        for (int i = 0; i < collectionButton.Count; i++)
        {
            if (tmpMartialClear[i])
            {
                clearCollectionList.Add(i);
                collectionButton[i].SetActive(true);
                if (SettingVar.martialList[i].isMartial)
                {
                    maxLevel += SettingVar.martialMaxLevelUp;
                }
                else
                {
                    maxLevel += SettingVar.noMartialMaxLevelUp;
                }
            }
            else
            {
                collectionButton[i].SetActive(false);
            }            
        }

        // At the cap, the training prompt grows to 0.8 over 0.7 s, then loops a 0.2 s scale to 1
        // forever.
        if(maxLevel == M_DataManager.Instance.dbData.forceLevel)
        {
            moreTrainingImage.transform.DOPause();
            moreTrainingImage.transform.DOScale(0.8f, 0.7f).OnComplete(delegate()
            {
                moreTrainingImage.transform.DOScale(1, 0.2f).SetLoops(-1);
            });
        }
    }

    /// <summary>
    /// The next upgrade costs firstExp + plusExp * (forceLevel - 1); e.g. with 100 and 50 at level
    /// 3 that is 200. The button is enabled only when force covers that cost and forceLevel is
    /// below maxLevel. It also refreshes the cost, level and force labels.
    /// </summary>
    private void UpdateForceText() {

        if (M_DataManager.Instance.dbData.force >= SettingVar.firstExp + SettingVar.plusExp * (M_DataManager.Instance.dbData.forceLevel - 1) &&
            maxLevel > M_DataManager.Instance.dbData.forceLevel)
        {
           
            upgradeButton.interactable = true;
            // The two label children and the icon under the second child are faded together: alpha
            // 1 when enabled, 0.6 when disabled.
            upgradeButton.gameObject.transform.GetChild(0).GetComponent<Text>().DOFade(1, 0);
            upgradeButton.gameObject.transform.GetChild(1).GetComponent<Text>().DOFade(1, 0);
            upgradeButton.gameObject.transform.GetChild(1).GetChild(0).GetComponent<Image>().DOFade(1, 0);
        }
        else
        {           
            upgradeButton.interactable = false;
            upgradeButton.gameObject.transform.GetChild(0).GetComponent<Text>().DOFade(0.6f, 0);
            upgradeButton.gameObject.transform.GetChild(1).GetComponent<Text>().DOFade(0.6f, 0);
            upgradeButton.gameObject.transform.GetChild(1).GetChild(0).GetComponent<Image>().DOFade(0.6f, 0);
        }


        // Shows the same cost that enables the button and that ClickUpgrade subtracts.
        upgradeNowForceText.text = (SettingVar.firstExp + SettingVar.plusExp * (M_DataManager.Instance.dbData.forceLevel - 1)).ToString();

        // At forceLevel exactly 110 the cost label reads "max" instead of a number.
        if(M_DataManager.Instance.dbData.forceLevel == 110)
        {
            upgradeNowForceText.text = "max";
        }

        // Reads like "7 / 13": current level over the cap from InitCollectionPanel.
        levelText.text = (M_DataManager.Instance.dbData.forceLevel).ToString() + " / " + maxLevel.ToString();
        nowForceText.text = M_DataManager.Instance.dbData.force.ToString();
        if (maxLevel == M_DataManager.Instance.dbData.forceLevel)
        {
            moreTrainingImage.transform.DOPause();
            moreTrainingImage.transform.DOScale(0.8f, 0.7f).OnComplete(delegate()
            {
                // Unlike InitCollectionPanel, this pulse yoyos between 0.8 and 1 every 0.5 s after
                // the first 0.7 s growth.
                moreTrainingImage.transform.DOScale(1, 0.5f).SetLoops(-1, LoopType.Yoyo);
            });
        }
    }

    /// <summary>
    /// Styles the level page for the current martial. Flat index i maps to group i /
    /// secondLevelCount and slot i % secondLevelCount, e.g. with 5 per group, i = 7 is group 1,
    /// slot 2. Locked levels turn black at alpha 0.1, open ones white, and open levels are counted
    /// as stars. Groups with a god clear are dimmed and show their count.
    /// </summary>
    private void InitAllLevelPanel() {
        bool[, ,] tmpIsOpen = M_DataManager.Instance.dbData.isOpenLevel;
        int[,] isGod = M_DataManager.Instance.dbData.isClearGod;
        // The first group's start button is always usable; the rest start disabled with faded
        // labels and are re-enabled by the loop below.
        practiceStart[0].GetComponent<Button>().interactable = true;

        for (int l = 0; l < godLevelImageList.Length; l++)
        {
            godLevelImageList[l].SetActive(false);
        }

        //잠겨 있을때는 버튼
        for (int i = 1; i < practiceStart.Count; i++)
        {
            practiceStart[i].GetComponent<Button>().interactable = false;
            practiceStart[i].transform.GetChild(0).GetComponent<Text>().DOFade(0.4f, 0);
        }

        int nowStar = 0;

        for (int i = 0; i < SettingVar.allLevelCount; i++)
        {
            int firstLevel = i / SettingVar.secondLevelCount;
            int secondLevel = i % SettingVar.secondLevelCount;

            if (tmpIsOpen[(int)nowMartial, firstLevel, secondLevel]) {
                nowStar++;
            }
            //현재 마셜에 해당되는 버튼중에 isopen이다->color white->
            if (tmpIsOpen[(int)nowMartial, firstLevel, secondLevel] == false) {
                //잠긴 상태
                levelButton[i].GetComponent<Image>().color = Color.black;
                levelButton[i].GetComponent<Image>().DOFade(0.1f, 0);
            }
            else {
                levelButton[i].GetComponent<Image>().color = Color.white;
            }

            // An open first slot in a group unlocks the next group's start button; e.g. group 0
            // slot 0 open enables practiceStart[1]. The last group is excluded because it has no
            // next group.
            if (secondLevel == 0 && tmpIsOpen[(int)nowMartial, firstLevel, secondLevel] == true && firstLevel < SettingVar.firstLevelCount - 1) {
                //button2는 clicakble 가능하고
                practiceStart[firstLevel + 1].GetComponent<Button>().interactable = true;
                //0.4f 알파에 있던 text를 1.0f으로 풀어줌
                practiceStart[firstLevel + 1].transform.GetChild(0).GetComponent<Text>().DOFade(1f, 0);
            }
        }
        // This runs after the lock pass, so a god-cleared group's buttons all end at alpha 0.4,
        // overriding the 0.1 alpha of any locked ones.
        for (int i = 0; i < SettingVar.firstLevelCount; i++)
        {
            if (isGod[(int)nowMartial, i] > 0)
            {
                godLevelImageList[i].GetComponent<Text>().text = isGod[(int)nowMartial, i].ToString();
                godLevelImageList[i].SetActive(true);
                for (int k = 0; k < SettingVar.secondLevelCount; k++)
                {
                    //해당 버튼 ui 반투명해지는 코드
                    levelButton[(i * SettingVar.secondLevelCount) + k].GetComponent<Image>().DOFade(0.4f, 0);
                }
            }
       
        }

        // Star total over all levels, e.g. "12 / 40".
        collectionStarText.text = nowStar.ToString() + " / " + SettingVar.allLevelCount;
        collectionItemImage.sprite = martialSprite[(int)nowMartial];
        // The collection item shows unlocked at full alpha only when the current martial's isClear
        // entry is true; otherwise the lock is shown and the image dimmed to 0.3.
        if (M_DataManager.Instance.dbData.isClear[(int)nowMartial])
        {
            collectionItemLockImage.enabled = false;
            collectionItemImage.DOFade(1, 0);
        }
        else
        {
            collectionItemLockImage.enabled = true;
            collectionItemImage.DOFade(0.3f, 0);
        }
    }

    /// <summary>
    /// Each martial button has three children: child 0 is shown only when locked, child 1 only when
    /// open, and child 2 shows the openForce cost only when locked. The force label is refreshed
    /// first.
    /// </summary>
    private void InitMartialButtonPanel() {

        martialPanelForceText.text = M_DataManager.Instance.dbData.force.ToString();
        bool[] tmpIsOpen = M_DataManager.Instance.dbData.isOpen;

        for (int i = 0; i < SettingVar.martialCount; i++)
        {
            // Children 1 and 2 are hidden first; each branch then turns on the ones its state
            // needs.
            martialButton[i].transform.GetChild(1).gameObject.SetActive(false);
            martialButton[i].transform.GetChild(2).gameObject.SetActive(false);

            if (tmpIsOpen[i])
            {
                martialButton[i].GetComponent<Image>().DOFade(1, 0);
                martialButton[i].transform.GetChild(0).gameObject.SetActive(false);
                martialButton[i].transform.GetChild(1).gameObject.SetActive(true);
                martialButton[i].transform.GetChild(2).gameObject.SetActive(false);
            }
            else
            {
                martialButton[i].GetComponent<Image>().DOFade(0.3f, 0);
                martialButton[i].transform.GetChild(0).gameObject.SetActive(true);
                martialButton[i].transform.GetChild(2).GetComponent<Text>().text = SettingVar.martialList[i].openForce.ToString();
                martialButton[i].transform.GetChild(1).gameObject.SetActive(false);
                martialButton[i].transform.GetChild(2).gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Starts the purchase only; the no-ads button is hidden separately, by the
    /// NO_ADS_BUTTON_INACTIVE handler.
    /// </summary>
    public void ClickBuyNoAds()
    {
        M_ThirdPartyManager.Instance.PurchaseItem("no_ads");
    }

    public void ClickShare() {
        M_ThirdPartyManager.Instance.Share();
    }

    public void ClickRestore() {
        M_ThirdPartyManager.Instance.RestoreItem();
    }

    public void ClickLeaderBoard() {
        M_ThirdPartyManager.Instance.ShowLeaderBoard();
    }

    public void ClickAcheivement() {
        M_ThirdPartyManager.Instance.ShowAchievement();
    }

    public void ClickRate() {
        M_ThirdPartyManager.Instance.ClickRate();
    }

    public void ClickFaceBook()
    {
        M_ThirdPartyManager.Instance.ClickFacebook();
    }

    public void ClickVideo()
    {
        M_ThirdPartyManager.Instance.ShowRewardAd();
    }

    /// <summary>
    /// Does not change dbUser itself: it posts the inverted mute value for a listener to store and
    /// swaps the sprite locally to match.
    /// </summary>
    public void ClickMute() {
        M_SoundManager.Instance.click.Play();

        if (M_DataManager.Instance.dbUser.isEffectMute) {
            //on
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, false);
            muteButton.GetComponent<Image>().sprite = noMuteSprite;
        }
        else {
            //off
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, true);
            muteButton.GetComponent<Image>().sprite = muteSprite;
        }
    }

    /// <summary>
    /// The cost is subtracted before forceLevel is raised, because the cost depends on the current
    /// level; e.g. at level 3 it charges the level-3 cost, then moves to 4. No affordability check
    /// is made here; UpdateForceText keeps the button non-interactable when force or maxLevel don't
    /// allow it. The data is saved, SET_UPGRADE_FORCE is posted, then the labels refresh.
    /// </summary>
    public void ClickUpgrade()
    {
        M_SoundManager.Instance.upgrade.Play();
        M_DataManager.Instance.dbData.force -= (SettingVar.firstExp + SettingVar.plusExp * (M_DataManager.Instance.dbData.forceLevel - 1));
        M_DataManager.Instance.dbData.forceLevel += 1;
        M_DataManager.Instance.dbData.forceExp = 0;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SET_UPGRADE_FORCE, this, null);
        UpdateForceText();
    }

    /// <summary>
    /// The selection is stored on both M_GameManager and this object before the open check, so a
    /// locked choice is still the martial the unlock popup and ClickOpenMartialYes act on.
    /// </summary>
    public void ClickSelectMartial(int tmpMartial)
    {
        M_SoundManager.Instance.click.Play();
        M_GameManager.Instance.nowMartial = tmpMartial;
        nowMartial = (MartialEnum)tmpMartial;
        if (M_DataManager.Instance.dbData.isOpen[tmpMartial])
        {
            selectMartialName.text = SettingVar.martialList[(int)nowMartial].martialName;
            ClickPage(3); //잠긴게 아니면 바로 페이지 이동
        }
        else {
            OpenPanelControl(true); //잠기면 패널 해금
        }
    }

    /// <summary>
    /// The flags make Start open on the level page when the title scene loads again; CHANGE_SCENE
    /// is posted only after the panel's move to centre completes.
    /// </summary>
    public void ClickStartPractice() //이게 실질적으로 게임씬 가는 함수
    {
        M_GameManager.Instance.isTitle = false;
        M_GameManager.Instance.isPractice = true;
        M_GameManager.Instance.isInfinity = false;
        soundInstance.click.Play();
        sceneChangePanel.gameObject.SetActive(true);
        sceneChangePanel.DOMoveX(sceneChangePivot.transform.position.x, 0.2f);
        sceneChangePanel.DOMoveX(screenWidth * 0.5f, 0.2f).OnComplete(delegate ()
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, "InGame");
        });
    }

    /// <summary>
    /// Escape toggles the exit popup: closes it when open, opens it otherwise.
    /// </summary>
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape) ) {
            if (exitPanel.activeSelf) {
                ExitPanelControl(false);
            }
            else {
                ExitPanelControl(true);
            }
        }
    }

    /// <summary>
    /// Opening activates the backdrop, fades it to 0.5 and widens the popup over 0.1 s. Closing
    /// fades out and deactivates only when the shrink completes, so the popup stays visible while
    /// it animates.
    /// </summary>
    private void ExitPanelControl(bool isActive) {
        if (isActive) {
            exitPanel.SetActive(true);
            exitPanel.GetComponent<Image>().DOFade(0.5f, 0.1f);
            exitPopUp.transform.DOScaleX(1, 0.1f);
        }
        else {
            exitPanel.GetComponent<Image>().DOFade(0f, 0.1f);
            exitPopUp.transform.DOScaleX(0, 0.1f).OnComplete(delegate() {
                exitPanel.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Plays the click and quits the application.
    /// </summary>
    public void ClickExitNo() {
        soundInstance.click.Play();
        Application.Quit();
    }

    /// <summary>
    /// Plays the click and closes the exit popup.
    /// </summary>
    public void ClickExitYes() {
        soundInstance.click.Play();
        ExitPanelControl(false);
    }

    /// <summary>
    /// Same open and close pattern as ExitPanelControl, for the rate popup.
    /// </summary>
    private void RatePanelControl(bool isActive) {
        if (isActive) {
            ratePanel.SetActive(true);
            ratePanel.GetComponent<Image>().DOFade(0.5f, 0.1f);
            ratePopUp.transform.DOScaleX(1, 0.1f);
        }
        else {
            ratePanel.GetComponent<Image>().DOFade(0f, 0.1f);
            ratePopUp.transform.DOScaleX(0, 0.1f).OnComplete(delegate() {
                ratePanel.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Opens the rating through the third-party manager, then quits the application.
    /// </summary>
    public void ClickRateYes() {
        M_ThirdPartyManager.Instance.ClickRate();
        Application.Quit();
    }

    /// <summary>
    /// Closes the rate popup without rating.
    /// </summary>
    public void ClickRateNo() {
        soundInstance.click.Play();
        RatePanelControl(false);
    }

    /// <summary>
    /// The flags make Start open on the pantheon page (6) when the title scene loads again.
    /// </summary>
    public void ClickStartInfinity() {
        M_GameManager.Instance.isTitle = false;
        M_GameManager.Instance.isPractice = false;
        M_GameManager.Instance.isInfinity = true;
        soundInstance.click.Play();
        sceneChangePanel.DOMoveX(sceneChangePivot.transform.position.x, 0.2f);
        sceneChangePanel.DOMoveX(screenWidth * 0.5f, 0.2f).OnComplete(delegate ()
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, "InfinityGame");
        });
    }

    /// <summary>
    /// Toggles the side menu. Expanding moves the buttons to their cached positions, scales them to
    /// height 0.7 (mute 0.8) and fades them in; collapsing moves them back onto the menu button,
    /// shrinks them to zero height and fades them out.
    /// </summary>
    public void ClickHamButton() {
        M_SoundManager.Instance.click.Play();
        if (isHamActive == false)
        {
            leaderBoardButton.transform.DOMove(firstLeaderBoardButtonPos, 0.2f);
            achievementButton.transform.DOMove(firstAchievementButtonPos, 0.2f);
            facebookButton.transform.DOMove(firstFacebookButtonPos, 0.2f);
            rateButton.transform.DOMove(firstRateButtonPos, 0.2f);
            muteButton.transform.DOMove(firstMuteButtonPos, 0.2f);
            leaderBoardButton.transform.DOScaleY(0.7f, 0.2f);
            achievementButton.transform.DOScaleY(.7f, 0.2f);
            facebookButton.transform.DOScaleY(0.7f, 0.2f);
            rateButton.transform.DOScaleY(0.7f, 0.2f);
            muteButton.transform.DOScaleY(0.8f, 0.2f);
            leaderBoardButton.GetComponent<Image>().DOFade(1, 0.2f);
            achievementButton.GetComponent<Image>().DOFade(1, 0.2f);
            facebookButton.GetComponent<Image>().DOFade(1, 0.2f);
            rateButton.GetComponent<Image>().DOFade(1, 0.2f);
            muteButton.GetComponent<Image>().DOFade(1, 0.2f);
            isHamActive = true;
        }
        else
        {
            leaderBoardButton.transform.DOMove(hamButton.transform.position, 0.2f);
            achievementButton.transform.DOMove(hamButton.transform.position, 0.2f);
            facebookButton.transform.DOMove(hamButton.transform.position, 0.2f);
            rateButton.transform.DOMove(hamButton.transform.position, 0.2f);
            muteButton.transform.DOMove(hamButton.transform.position, 0.2f);
            leaderBoardButton.transform.DOScaleY(0, 0.2f);
            achievementButton.transform.DOScaleY(0,0.2f);
            facebookButton.transform.DOScaleY(0,0.2f);
            rateButton.transform.DOScaleY(0,0.2f);
            muteButton.transform.DOScaleY(0, 0.2f);
            leaderBoardButton.GetComponent<Image>().DOFade(0, 0.2f);
            achievementButton.GetComponent<Image>().DOFade(0, 0.2f);
            facebookButton.GetComponent<Image>().DOFade(0, 0.2f);
            rateButton.GetComponent<Image>().DOFade(0, 0.2f);
            muteButton.GetComponent<Image>().DOFade(0, 0.2f);
            isHamActive = false;
        }
    }

    /// <summary>
    /// Unlocks the current martial with force: marks it open, subtracts its openForce, saves, then
    /// refreshes the buttons and closes the popup. The popup's force button is interactable only
    /// when force covers openForce.
    /// </summary>
    public void ClickOpenMartialYes() {

        M_SoundManager.Instance.open.Play();
        M_DataManager.Instance.dbData.isOpen[(int)nowMartial] = true;
        M_DataManager.Instance.dbData.force -= SettingVar.martialList[(int)nowMartial].openForce;
        M_EventManager.Instance.PostNotification(EVENT_TYPE.DATA_SAVE_IN_MANAGER, this, null);
        martialPanelForceText.text = M_DataManager.Instance.dbData.force.ToString();
        InitMartialButtonPanel();
        OpenPanelControl(false);
    }

    /// <summary>
    /// The chosen level group is stored on M_GameManager as well as locally.
    /// </summary>
    public void ClickSelectFirstLevel(int tmpFirstLevel)
    {
        M_SoundManager.Instance.click.Play();
        M_GameManager.Instance.nowFirstLevel = tmpFirstLevel;
        nowFirstLevel = tmpFirstLevel;
    }

    /// <summary>
    /// The chosen slot within the group is stored on M_GameManager as well as locally.
    /// </summary>
    public void ClickSelectSecondLevel(int tmpSecondLevel)
    {
        M_SoundManager.Instance.click.Play();
        M_GameManager.Instance.nowSecondLevel = tmpSecondLevel;
        nowSecondLevel = tmpSecondLevel;
    }

    /// <summary>
    /// Plays the shout sound and forwards the parameter to the title animation event.
    /// </summary>
    public void ClickAnimationTitle(int param)
    {
        soundInstance.shout.Play();
        M_EventManager.Instance.PostNotification(EVENT_TYPE.PLAY_ANIMATION_TITLE, this, param);
    }

    /// <summary>
    /// Requests the purchase with a product id built from the martial index, e.g. "martial_3". The
    /// button panel is refreshed and the popup closed straight after the request.
    /// </summary>
    public void ClickOpenMartialYesInApp()
    {
        M_SoundManager.Instance.click.Play();
        M_ThirdPartyManager.Instance.PurchaseItem("martial_" + ((int)nowMartial).ToString());
        InitMartialButtonPanel();
        OpenPanelControl(false);
    }

    public void ClickOpenMartialNo() {
        M_SoundManager.Instance.click.Play();
        OpenPanelControl(false);
    }

    /// <summary>
    /// Styles the unlock popup for the current martial: white and clickable when its openForce is
    /// at most the current force, grey and disabled otherwise. It sets both cost labels on every
    /// call, then opens or closes the popup with the same fade-and-scale pattern as the other
    /// popups.
    /// </summary>
    private void OpenPanelControl(bool isActive) {
        int nowForce = M_DataManager.Instance.dbData.force;

        //강함이 충분하면
        if (SettingVar.martialList[(int)nowMartial].openForce <= nowForce)
        {
            openForceText.DOFade(1, 0f);
            openForceText.color = Color.white;
            openForceImage.DOFade(1, 0f);
            openForceImage.color = Color.white;
            openForceImage.gameObject.GetComponent<Button>().interactable = true;
        }
        else
        {
            openForceText.DOFade(0.2f, 0f);
            openForceText.color = Color.gray;
            openForceImage.DOFade(0.7f, 0f);
            openForceImage.color = Color.gray;
            openForceImage.gameObject.GetComponent<Button>().interactable = false;
        }
        openForceText.text = SettingVar.martialList[(int)nowMartial].openForce.ToString();
        openMoneyText.text = SettingVar.martialList[(int)nowMartial].openMoney.ToString();

        //true가 들어오면 연다
        if (isActive) {
            openPanel.SetActive(true);
            openPanel.GetComponent<Image>().DOFade(0.5f, 0.1f);
            openPopUp.transform.DOScaleX(1, 0.1f);
        }
        else {
            openPanel.GetComponent<Image>().DOFade(0f, 0.1f);
            openPopUp.transform.DOScaleX(0, 0.1f).OnComplete(delegate() {
                openPanel.SetActive(false);
            });
        }
    }
}
