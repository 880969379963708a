/*
 * Keeps one game manager alive across scene loads, sets the frame rate and screen sleep, builds
 * the state components and drives startup and scene changes by posting events. Start registers
 * listeners and requests the title UI. It then loads user data, reposts the mute flags read from
 * that data, and loads progress. A scene change clears every listener except the re-registration
 * event and loads the scene asynchronously. It then posts that re-registration event followed by
 * the UI events for that scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using NorvelixLibrary;
using S.GameManager;

public class M_GameManager : MonoBehaviour, IEventListener, IStateObject
{
	private static M_GameManager instance = null;

	public bool isPractice;
	public bool isInfinity;
	public bool isPracticeReturn;

	public int nowFirstLevel;
	public int nowSecondLevel;
	public int nowMartial;
	public int rateCount;
	public int practiceEndCount;

	public bool isTitle = true;

	private StateManager M_gameManager;

	private State S_gameManager_Stage;
	private State S_gameManager_Title;
	private State S_gameManager_Store;

	/// <summary>
	/// Changed only by CHANGE_GAME_STATE. M_DataManager.OnDataSave reads it to decide whether a
	/// saved record replaces its in-memory copy.
	/// </summary>
	public GAME_STATE gameState;

	public M_GameManager() {}

	public static M_GameManager Instance
	{
		get
		{
			return instance;
		}
		set
		{

		}
	}

	/// <summary>
	/// DontDestroyOnLoad keeps the first instance through scene loads. A duplicate destroys its
	/// whole GameObject.
	/// </summary>
	void Awake ()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad (gameObject);
			AfterAwake ();
		}
		else
		{
			DestroyImmediate (gameObject);
			DestroyImmediate (this);
		}
	}

	private void AfterAwake()
	{
		Application.targetFrameRate = 60;
		// -1 is SleepTimeout.NeverSleep, which keeps the screen on while the game runs.
		Screen.sleepTimeout = -1;
		if(!Percent.CrossMarketingManager.DidShowed)Percent.CrossMarketingManager.Instance.show(); 
	}

	private void InitEventListener()
	{
		M_EventManager.Instance.AddListener (NorvelixLibrary.EnumList.EVENT_TYPE.INIT_GAME, OnEvent);
		M_EventManager.Instance.AddListener (NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_SCENE, OnEvent);
		M_EventManager.Instance.AddListener (NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_GAME_STATE, OnEvent);
	}

	void Start () 
	{
		M_EventManager.Instance.AddListener (NorvelixLibrary.EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
		InitEventListener ();
		InitState ();
		M_EventManager.Instance.PostNotification (NorvelixLibrary.EnumList.EVENT_TYPE.INIT_TITLE_UI, this);

		// USER_LOAD is posted before dbUser is read for the mute flags, so the posted values come
		// from the loaded file rather than the defaults.
		M_EventManager.Instance.PostNotification (NorvelixLibrary.EnumList.EVENT_TYPE.USER_LOAD, this);
		M_EventManager.Instance.PostNotification (NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, M_DataManager.Instance.dbUser.isBGMMute);
		M_EventManager.Instance.PostNotification (NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, M_DataManager.Instance.dbUser.isEffectMute);

		M_EventManager.Instance.PostNotification (NorvelixLibrary.EnumList.EVENT_TYPE.DATA_LOAD, this, null);
		M_EventManager.Instance.PostNotification (NorvelixLibrary.EnumList.EVENT_TYPE.SET_UPGRADE_FORCE, this, null);

		// isFirst has been loaded by this point, so rateCount starts from the stored value.
		rateCount = M_DataManager.Instance.dbUser.isFirst;
	}

	/// <summary>
	/// Adds the StateManager and three state components to this GameObject. Calling it again would
	/// add a second set.
	/// </summary>
	public void InitState()
	{
		M_gameManager = gameObject.AddComponent<StateManager> ();

		S_gameManager_Stage = gameObject.AddComponent<S_GameManager_Stage> ();
		S_gameManager_Title = gameObject.AddComponent<S_GameManager_Title> ();
		S_gameManager_Store = gameObject.AddComponent<S_GameManager_Store> ();

		M_gameManager.AddState (S_gameManager_Title);
		M_gameManager.AddState (S_gameManager_Stage);
		M_gameManager.AddState (S_gameManager_Store);
	}

	public void OnEvent(NorvelixLibrary.EnumList.EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType) 
		{
		case NorvelixLibrary.EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER:
			OnInitEventListenerInManager ();
			break;

		case NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_SCENE:
			OnChangeScene ((string)param);
			break;

		case NorvelixLibrary.EnumList.EVENT_TYPE.INIT_GAME:
			OnInitGame();
			break;

		case NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_GAME_STATE:
			// An unboxing cast; a null or non-GAME_STATE param throws.
			OnChangeGameState((GAME_STATE)param);
			break;
		}
	}

	private void OnInitEventListenerInManager()
	{
		InitEventListener ();
	}

	public void OnInitGame()
	{

	}

	private void OnChangeGameState(GAME_STATE param)
	{
		gameState = param;
	}

	/// <summary>
	/// Listeners registered by objects of the old scene are dropped here.
	/// INIT_EVENT_LISTENER_IN_MANAGER survives, so both managers can register again once
	/// SceneLoading posts it. "InfinityGame" maps to the store state, and any other name still
	/// loads but selects no state.
	/// </summary>
	public void OnChangeScene(string sceneName)
	{
		System.GC.Collect ();

		M_EventManager.Instance.RemoveAllExceptEvent (NorvelixLibrary.EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER);

		switch (sceneName) 
		{
		case "Title":
			OnChangeState (S_gameManager_Title);
			break;

		case "InGame":
			OnChangeState (S_gameManager_Stage);
			break;

		case "InfinityGame":
			OnChangeState (S_gameManager_Store);
			break;
		}

		StartCoroutine (SceneLoading (sceneName));
	}

	public void OnChangeState(State state)
	{
	}

	/// <summary>
	/// Yields once per frame until LoadSceneAsync reports done, so the UI events reach listeners in
	/// the new scene. Title and InGame get CHANGE_SCENE_EFFECT true and InfinityGame gets false.
	/// Any other name gets only the re-registration post.
	/// </summary>
	public IEnumerator SceneLoading(string sceneName)
	{
		AsyncOperation async = SceneManager.LoadSceneAsync (sceneName);

		while (!async.isDone) 
		{
			yield return null;
		}

		M_EventManager.Instance.PostNotification (NorvelixLibrary.EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, this, null);

		if (sceneName.Equals ("Title")) 
		{
			M_EventManager.Instance.PostNotification (NorvelixLibrary.EnumList.EVENT_TYPE.INIT_TITLE_UI, this, null);
			M_EventManager.Instance.PostNotification (NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_SCENE_EFFECT, this, true);
		} 
		else if (sceneName.Equals ("InGame"))
		{
			M_EventManager.Instance.PostNotification (NorvelixLibrary.EnumList.EVENT_TYPE.INIT_IN_GAME_UI, this, null);
			M_EventManager.Instance.PostNotification (NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_SCENE_EFFECT, this, true);
		}
		else if (sceneName.Equals ("InfinityGame"))
		{
			M_EventManager.Instance.PostNotification (NorvelixLibrary.EnumList.EVENT_TYPE.INIT_INFINITY_GAME_UI, this, null);
			M_EventManager.Instance.PostNotification (NorvelixLibrary.EnumList.EVENT_TYPE.CHANGE_SCENE_EFFECT, this, false);
		}
	}
}
