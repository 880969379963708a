/*
 * Keeps two serializable records, user settings and game progress, and saves each one with
 * BinaryFormatter to its own file under Application.persistentDataPath (playerUser.dat and
 * playerData.dat). The first instance becomes the static Instance and subscribes OnEvent to the
 * event manager, so every load, save and setting change arrives as a posted event. OnEvent casts
 * the event's param to the type each handler expects. A load either adopts the stored object or
 * builds defaults and writes them back. Each setting handler changes one user field and then
 * rewrites the whole user file.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;


public class M_DataManager : MonoBehaviour, NorvelixLibrary.IEventListener
{
	/// <summary>
	/// Saved as one object by OnUserSave. isFirst is copied into M_GameManager.rateCount at
	/// startup. isHaveData becomes true only when OnDataLoad reads a stored progress record.
	/// </summary>
	[System.Serializable]
	public class DBUser
	{
		public bool isBuyNoAds;
		public bool isSeenAds;
		public bool isHaveData;

		public int isFirst;
		public bool isBGMMute;
		public bool isEffectMute;
		public int bestForce;
	}

	/// <summary>
	/// Progress record written to playerData.dat. isOpenLevel is indexed [martial, firstLevel,
	/// secondLevel] and isClearGod is indexed [martial, firstLevel], with sizes taken from
	/// SettingVar when defaults are built.
	/// </summary>
	[System.Serializable]
	public class DBData
	{
		public int force;
		public bool[] isOpen;
		public bool[] isClear;

		public bool[,,] isOpenLevel;
		public int[,] isClearGod;

		public int forceExp;
		/// <summary>
		/// A fresh record starts at level 1, and the default rebuilds in OnDataLoad set it to 1
		/// again.
		/// </summary>
		public int forceLevel = 1;
	}

	private static M_DataManager instance = null;

	public DBUser dbUser = new DBUser();
	public DBData dbData = new DBData();


	public M_DataManager() {}

	/// <summary>
	/// The setter ignores its value, so Instance is only assigned by Awake.
	/// </summary>
	public static M_DataManager Instance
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
	/// M_EventManager.Instance must already be set here, because AfterAwake calls it. A duplicate
	/// removes only this component, and its GameObject stays.
	/// </summary>
	void Awake ()
	{
		if (instance == null)
		{
			instance = this;
			AfterAwake ();
		}
		else
		{
			DestroyImmediate (this);
		}
	}

	private void AfterAwake()
	{
		// Registered apart from InitEventListener because OnChangeScene in M_GameManager clears
		// every listener except this type. Posting it after a scene load makes this manager
		// register the rest again.
		M_EventManager.Instance.AddListener (NorvelixLibrary.EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
		InitEventListener ();
	}

	private void InitEventListener()
	{
		M_EventManager.Instance.AddListener (NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE, OnEvent);
		M_EventManager.Instance.AddListener (NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, OnEvent);

		M_EventManager.Instance.AddListener (NorvelixLibrary.EnumList.EVENT_TYPE.DATA_SAVE, OnEvent);
		M_EventManager.Instance.AddListener (NorvelixLibrary.EnumList.EVENT_TYPE.DATA_LOAD, OnEvent);

		// USER DATA
		M_EventManager.Instance.AddListener (NorvelixLibrary.EnumList.EVENT_TYPE.USER_LOAD, OnEvent);
		M_EventManager.Instance.AddListener (NorvelixLibrary.EnumList.EVENT_TYPE.USER_SAVE, OnEvent);   
		M_EventManager.Instance.AddListener (NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_FIRST, OnEvent);
		M_EventManager.Instance.AddListener (NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_BEST_FORCE, OnEvent);
		M_EventManager.Instance.AddListener (NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_SEEN_ADS, OnEvent);

		M_EventManager.Instance.AddListener (NorvelixLibrary.EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER, OnEvent);
		M_EventManager.Instance.AddListener (NorvelixLibrary.EnumList.EVENT_TYPE.BUY_NO_ADS, OnEvent);
	}

	/// <summary>
	/// The param casts are unchecked. A value of the wrong type throws InvalidCastException, and a
	/// null param for a bool or int case throws NullReferenceException.
	/// </summary>
	public void OnEvent(NorvelixLibrary.EnumList.EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType) 
		{
		case NorvelixLibrary.EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER:
			OnInitEventListenerInManager ();
			break;

		case NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE:
			OnUpdateIsBGMMute ((bool)param);
			break;

		case NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE:
			OnUpdateIsEffectMute ((bool)param);
			break;


		case NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_IS_FIRST:
			OnUpdateIsFirst ((int)param);
			break;


		case NorvelixLibrary.EnumList.EVENT_TYPE.DATA_SAVE:
			OnDataSave ((DBData)param);
			break;
                
		case NorvelixLibrary.EnumList.EVENT_TYPE.DATA_LOAD:
			OnDataLoad ();
			break;

		case NorvelixLibrary.EnumList.EVENT_TYPE.USER_SAVE:
			OnUserSave ();
			break;

		case NorvelixLibrary.EnumList.EVENT_TYPE.USER_LOAD:
			OnUserLoad ();
			break;

		case NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_BEST_FORCE:
			OnUpdateBestScore ((int)param);
			break;

		case NorvelixLibrary.EnumList.EVENT_TYPE.UPDATE_SEEN_ADS:
			OnUpdateSeenAds ((bool)param);
			break;

		case NorvelixLibrary.EnumList.EVENT_TYPE.DATA_SAVE_IN_MANAGER:
			OnDataSaveInManager ();
			break;

		case NorvelixLibrary.EnumList.EVENT_TYPE.BUY_NO_ADS:
			OnBuyNoAds ((bool)param);
			break;
		}
	}

	void Start () 
	{
		
	}

	/// <summary>
	/// Rewrites the file from the in-memory record, for callers that have no DBData to pass.
	/// </summary>
	private void OnDataSaveInManager()
	{
		OnDataSave (dbData);
	}

	/// <summary>
	/// File.Create truncates any existing file. param is always written to disk, but it becomes the
	/// in-memory dbData only when the game state is not OVER. For example, a save posted during
	/// OVER updates the file while dbData keeps its earlier contents.
	/// </summary>
	public void OnDataSave(DBData param)
	{
		// 새롭게 데이터 파일을 만들어줍니다.
		BinaryFormatter bf=new BinaryFormatter();
		FileStream file=File.Create(Application.persistentDataPath + "/playerData.dat");

		if (M_GameManager.Instance.gameState != GAME_STATE.OVER) 
		{
			dbData = param;
		}

		bf.Serialize(file,param);
		file.Close();
	}

	public void OnDataLoad()
	{
		//파일 불러오기 초기화
		BinaryFormatter bf=new BinaryFormatter();

		//데이터 파일이 있는지 검사
		if (File.Exists (Application.persistentDataPath + "/playerData.dat")) 
		{
			FileStream fs = File.Open (Application.persistentDataPath + "/playerData.dat", FileMode.Open);

			// A damaged, cut-short or foreign file starts a new save, as an empty one does.
			DBData savedData = null;
			try { if (fs != null && fs.Length > 0) savedData = (DBData)bf.Deserialize (fs); }
			catch (System.Runtime.Serialization.SerializationException) {}
			catch (System.InvalidCastException) {}

			if (savedData != null) 
			{
				// The only place that sets isHaveData to true.
				dbUser.isHaveData = true;

				// Adopts the stored arrays at the sizes they were saved with, not resized to the
				// current SettingVar counts.
				dbData = savedData;
			} 
			else 
			{
				// Defaults for a file that is empty or unreadable. With martialCount 3, isOpen
				// becomes {true, false, false}, so only the first martial starts open. A
				// martialCount of 0 makes the isOpen[0] write throw.
				dbData.force = 0;

				dbData.isClear = new bool[SettingVar.martialCount];
				for (int i = 0; i < dbData.isClear.Length; i++) 
				{
					dbData.isClear [i] = false;
				}

				dbData.isOpen = new bool[SettingVar.martialCount];
				dbData.isOpen [0] = true;
				for (int i = 1; i < dbData.isOpen.Length; i++) 
				{
					dbData.isOpen [i] = false;
				}

				dbData.isOpenLevel = new bool[SettingVar.martialCount, SettingVar.firstLevelCount, SettingVar.secondLevelCount];
				for (int i = 0; i < SettingVar.martialCount; i++) 
				{
					for (int j = 0; j < SettingVar.firstLevelCount; j++) 
					{
						for (int k = 0; k < SettingVar.secondLevelCount; k++) 
						{
							dbData.isOpenLevel [i, j, k] = false;
						}
					}
				}

				dbData.isClearGod = new int[SettingVar.martialCount, SettingVar.firstLevelCount];
				for (int i = 0; i < SettingVar.martialCount; i++) 
				{
					for (int j = 0; j < SettingVar.firstLevelCount; j++) 
					{
						dbData.isClearGod [i, j] = 0;
					}
				}

				dbData.forceLevel = 1;
				dbData.forceExp = 0;
				dbUser.isHaveData = false;
				// File.Open holds the file with no sharing, so the stream must close before
				// OnDataSave calls File.Create on the same path.
				fs.Close ();
				OnDataSave (dbData);
			}

			fs.Close ();
		} 
		else 
		{
			// No file yet: the same defaults as an unreadable file, then written out so the next
			// load finds a file.
			dbData.force = 0;

			dbData.isClear = new bool[SettingVar.martialCount];
			for (int i = 0; i < dbData.isClear.Length; i++) 
			{
				dbData.isClear [i] = false;
			}

			dbData.isOpen = new bool[SettingVar.martialCount];
			dbData.isOpen [0] = true;
			for (int i = 1; i < dbData.isOpen.Length; i++) 
			{
				dbData.isOpen [i] = false;
			}

			dbData.isOpenLevel = new bool[SettingVar.martialCount, SettingVar.firstLevelCount, SettingVar.secondLevelCount];
			for (int i = 0; i < SettingVar.martialCount; i++) 
			{
				for (int j = 0; j < SettingVar.firstLevelCount; j++) 
				{
					for (int k = 0; k < SettingVar.secondLevelCount; k++) 
					{
						dbData.isOpenLevel [i, j, k] = false;
					}
				}
			}

			dbData.isClearGod = new int[SettingVar.martialCount, SettingVar.firstLevelCount];
			for (int i = 0; i < SettingVar.martialCount; i++) 
			{
				for (int j = 0; j < SettingVar.firstLevelCount; j++) 
				{
					dbData.isClearGod [i, j] = 0;
				}
			}

			dbData.forceLevel = 1;
			dbData.forceExp = 0;
			dbUser.isHaveData = false;
			OnDataSave (dbData);
		}
	}

	/// <summary>
	/// Runs when INIT_EVENT_LISTENER_IN_MANAGER is posted after a scene load, restoring the
	/// subscriptions that OnChangeScene removed.
	/// </summary>
	private void OnInitEventListenerInManager()
	{
		InitEventListener ();
	}

	/// <summary>
	/// Only stores and saves the flag; unlike the effect handler, it makes no sound-manager call.
	/// </summary>
	private void OnUpdateIsBGMMute(bool isMute)
	{
		dbUser.isBGMMute = isMute;
		OnUserSave ();
	}

	private void OnUpdateSeenAds(bool param)
	{
		dbUser.isSeenAds = param;
		OnUserSave ();
	}

	private void OnBuyNoAds(bool param)
	{
		dbUser.isBuyNoAds = param;
		OnUserSave ();
	}

	/// <summary>
	/// Applies the mute to M_SoundManager at once, then persists it.
	/// </summary>
	private void OnUpdateIsEffectMute(bool isMute)
	{
		M_SoundManager.Instance.MuteControl(false, isMute);

		dbUser.isEffectMute = isMute;
		OnUserSave ();
	}

	private void OnUpdateIsHaveData(bool isHaveData)
	{
		dbUser.isHaveData = isHaveData;
		OnUserSave ();
	}

	private void OnUpdateIsFirst(int param)
	{
		dbUser.isFirst = param;
		OnUserSave ();
	}

	private void OnUpdateBestScore(int param)
	{
		dbUser.bestForce = param;
		OnUserSave ();
	}

	/// <summary>
	/// Writes the whole dbUser object each time, replacing the previous file.
	/// </summary>
	private void OnUserSave()
	{
		// 새롭게 데이터 파일을 만들어줍니다.
		BinaryFormatter bf=new BinaryFormatter();
		FileStream file=File.Create(Application.persistentDataPath + "/playerUser.dat");

		bf.Serialize(file,dbUser);
		file.Close();
	}

	/// <summary>
	/// Ends in OnUserSave on every path, so the user file is rewritten even when it was just read
	/// successfully.
	/// </summary>
	private void OnUserLoad()
	{
		//파일 불러오기 초기화
		BinaryFormatter bf=new BinaryFormatter();

		//데이터 파일이 있는지 검사
		if (File.Exists (Application.persistentDataPath + "/playerUser.dat")) 
		{
			FileStream fs = File.Open (Application.persistentDataPath + "/playerUser.dat", FileMode.Open);

			// A damaged, cut-short or foreign file starts a new user save, as an empty one does.
			DBUser savedUser = null;
			try { if (fs != null && fs.Length > 0) savedUser = (DBUser)bf.Deserialize (fs); }
			catch (System.Runtime.Serialization.SerializationException) {}
			catch (System.InvalidCastException) {}

			if (savedUser != null) 
			{
				dbUser = savedUser;
			} 
			else 
			{
				// new DBUser() already yields false and 0 for every field, including isSeenAds and
				// bestForce. The explicit assignments restate those values.
				dbUser = new DBUser ();
				dbUser.isBuyNoAds = false;
				dbUser.isBGMMute = false;
				dbUser.isEffectMute = false;
				dbUser.isFirst = 0;
				dbUser.isHaveData = false;	
			}

			// Closed before the final OnUserSave, because File.Create cannot open the file while
			// this non-shared stream holds it.
			fs.Close ();
		} 
		else 
		{
			dbUser = new DBUser ();
			dbUser.isBuyNoAds = false;
			dbUser.isBGMMute = false;
			dbUser.isEffectMute = false;
			dbUser.isFirst = 0;
			dbUser.isHaveData = false;
		}

		OnUserSave ();
	}
}
