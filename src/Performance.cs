/*
 * Keeps one scene-persistent instance that picks the high or low settings block from the quality
 * choice and measures frame rate. Update computes FPS from the frame time and keeps a running
 * minimum; a coroutine, every FPSUpdateFrequency seconds, publishes that minimum for the on-screen
 * label and resets it. Update also flags whether FPS beats a fraction of the GameManager target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum AbracatapraQuality
	{
	AUTO, HI, LO
	};
	
[System.Serializable]
public class AbracatapraSettings
	{
	public Material cobblestoneMaterial;
	public bool spellGemBorder = true;
	public float magicEffectRes = 1f;
	public bool magicLensFlairHighDetail = true;
	  
	// energy beam effect settings
	public int energyBeamPointCount = 20;
	public float energyBeamGlowWidthMultiplier = 1.0f;
	  
	}
	
public class Performance : SingletonPersistent<Performance>
	{
	public AbracatapraQuality quality;
	public float FPSUpdateFrequency = 0.5f;
	public bool showFPS = true;
	public AbracatapraSettings hiSettings;
	public AbracatapraSettings loSettings;
	private AbracatapraSettings curSettings;
	
	private float FPS;
	private float minFPS = 1000;
	private float lastMinFPS;
	public bool logMaterialCount;

	public float solidFrameRateFraction = 0.7f;
	private bool isSolidFrameRate;
	
	public AbracatapraSettings settings
		{
		get
			{
			// Settings read before Awake are picked on demand.
			if (curSettings == null)
				{
				UpdateSettings();
				}
				
			return curSettings;
			}
		}

	void Awake()
		{
		// Any copy that is not the registered instance destroys itself.
		if (Instance != this)
			{
			Destroy(gameObject);
			return;
			}

		instance = this;
		DontDestroyOnLoad(gameObject);

		UpdateSettings();
		}
		
	void UpdateSettings()
		{
		switch (quality)
			{
			case AbracatapraQuality.HI:
				curSettings = hiSettings;
				break;
				
			case AbracatapraQuality.LO:
				curSettings = loSettings;
				break;
			// AUTO gives desktops and handhelds the high block, and every other device type the
			// low one.
			case AbracatapraQuality.AUTO:
				switch (SystemInfo.deviceType)
					{
					case DeviceType.Desktop:
					case DeviceType.Handheld:
						curSettings = hiSettings;
						break;
					case DeviceType.Unknown:
					default:
						curSettings = loSettings;
						break;
					}
				break;
			}
			
		}

	void Start()
		{
		StartCoroutine(UpdateFPS());
		}
		
	IEnumerator UpdateFPS()
		{
		while (true)
			{
			yield return new WaitForSeconds(FPSUpdateFrequency);
			
			lastMinFPS = minFPS;
			// 1000 is a high start value, so nearly any next frame sets the new minimum.
			minFPS = 1000;
			}
		}
		
	void Update()
		{
		FPS = 1f / Time.deltaTime;
		
		if (FPS < minFPS)
			{
			minFPS = FPS;
			
			if (logMaterialCount)
				{
				Debug.Log("Material Count: " + FindObjectsOfType(typeof(Material)).Length);
				}
			}
			
		// For example, a target of 60 and a fraction of 0.7 need more than 42 FPS.
		isSolidFrameRate = (FPS > solidFrameRateFraction * Singleton<GameManager>.Instance.targetFrameRate);
		}
		
	public void OnGUI()
		{
		if (showFPS)
			{
			GUILayout.Label("FPS: " + (int)lastMinFPS + ", " + (int)FPS);
			}
		}
		
	public bool IsSolidFrameRate { get { return isSolidFrameRate; } }
	}
