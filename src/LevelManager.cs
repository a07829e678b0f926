/*
 * Keeps one manager alive across scene loads and owns the static LevelData. The first instance
 * loads saved values from PlayerPrefs, then clears the checkpoint and sets daylight; any later
 * duplicate destroys its own object. Update toggles pause on the Start button by setting
 * Time.timeScale to 0 or 1. KillPlayer plays the death sound, fades, and reloads scene 0.
 */
using UnityEngine;
using System;
using System.Collections;

public class LevelManager : MonoBehaviour
{
	protected static LevelData mData = new LevelData();
	public static LevelData Data
	{
		get { return mData; }
	}
	
	protected static LevelManager mInstance = null;
	public static LevelManager Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = (LevelManager) FindObjectOfType(typeof(LevelManager));
				DontDestroyOnLoad(mInstance.gameObject);
			}
			return mInstance;
		}
	}
	
	protected static bool mIsPaused = false;
	public AudioClip DeathSFX;
	
	protected void Awake()
	{
		if (mInstance == null)
		{
			DontDestroyOnLoad(this);
			mInstance = this;
			Load ();
			// These overwrite the values just loaded, so each new manager starts in daylight with
			// no checkpoint, even when PlayerPrefs held one.
			Data.HasCheckpoint = false;
			Data.IsDaylight = true;
		}
		else
		{
			if (this != mInstance)
			{
				Destroy(this.gameObject);
			}
		}
	}
	
	protected void Update()
	{
		if (InputController.GetButtonDown(InputController.Button.Start))
		{
			Pause(!IsPaused());
		}
	}
	
	public void Pause(bool pause)
	{
		Debug.Log("pause " + pause);
		mIsPaused = pause;
		
		if (mIsPaused)
		{
			Time.timeScale = 0.0f;
		}
		else
		{
			Time.timeScale = 1.0f;
		}
	}
	
	public bool IsPaused()
	{
		return mIsPaused;
	}
	
	public void Load()
	{
		// Booleans are stored as 0 or 1 ints, and a missing key reads as 0, which is false.
		Data.HasCheckpoint = Convert.ToBoolean(PlayerPrefs.GetInt("HasCheckpoint"));
		Data.CheckpointInstanceID = PlayerPrefs.GetInt("CheckpointInstanceID");
		Data.CheckpointPlayerPos = Utils.GetVector3(PlayerPrefs.GetString("CheckpointPlayerPos"));
		Data.CheckPointPlayerForward = Utils.GetVector3(PlayerPrefs.GetString("CheckPointPlayerForward"));
		Data.IsDaylight = Convert.ToBoolean(PlayerPrefs.GetInt("IsDaylight"));
	}
	
	public void Save()
	{
		PlayerPrefs.SetInt("HasCheckpoint", Convert.ToInt16(Data.HasCheckpoint));
		PlayerPrefs.SetInt("CheckpointInstanceID", Data.CheckpointInstanceID);
		// Vectors are stored as their ToString text, and Load reads them back through
		// Utils.GetVector3.
		PlayerPrefs.SetString("CheckpointPlayerPos", Data.CheckpointPlayerPos.ToString());
		PlayerPrefs.SetString("CheckPointPlayerForward", Data.CheckPointPlayerForward.ToString());
		PlayerPrefs.SetInt("IsDaylight", Convert.ToInt16(Data.IsDaylight));
	}
	
	public IEnumerator KillPlayer()
	{
		Player.Instance.IsDead = true;
		if (DeathSFX)
		{
			AudioSource.PlayClipAtPoint(DeathSFX, Camera.main.transform.position);
		}
		StartCoroutine(Fade_VFX.FadeToBlack(2.0f, false));
		yield return new WaitForSeconds(2.0f);
		Application.LoadLevel(0);
	}
}
