/*
 * Persistent singleton that chooses a cross-promotion ad. Awake keeps the first instance across
 * scenes and counts sessions in PlayerPrefs. LoadCrossPromotionParameters reads an XML config,
 * where root attributes override the display frequency, starting session and reset period. Each
 * slot with an image and a url becomes an AdUnit unless its game is installed or it is this game's
 * own package. SelectCurrentSlot then rotates through those units with a persisted rolling counter
 * and loads the chosen one into popupAd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class CrossPromotion : MonoBehaviour
{
	/// <summary>
	/// Session number read before the stored count is incremented, so the first launch is session
	/// 0.
	/// </summary>
	protected int currentSession;

	protected int rollingCounter;

	protected bool crossPromotionDisplayed;

	public bool crossPromotionCurrentlyDisplayed;

	public AdUnit popupAd;

	public static CrossPromotion instance;

	/// <summary>
	/// Appended to the package prefix to keep this game's own slot out of the rotation.
	/// </summary>
	protected string gameIdentifier = "leapday";

	protected string crossPromotionConfigFileURL = "http://www.gamestudio.example/interchange/crosspromotion/xml/";

	protected string moreRalnozoURL = "http://www.gamestudio.example/";

	/// <summary>
	/// Defaults used when the config lacks the matching attribute; resetPeriod is in hours.
	/// </summary>
	protected int frequency = 1;

	protected int startSessionThreshold = 1;

	protected int resetPeriod = 24;

	/// <summary>
	/// -1 means no slot was chosen, so popupAd is left unset.
	/// </summary>
	protected int currentSlotId = -1;

	public List<AdUnit> units = new List<AdUnit>();

	private void Awake()
	{
		if (!instance)
		{
			Init();
			instance = this;
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void Init()
	{
		currentSession = PlayerPrefs.GetInt("crossPromotionSessionNumber", 0);
		PlayerPrefs.SetInt("crossPromotionSessionNumber", currentSession + 1);
		PlayerPrefs.Save();
		if (Application.platform == RuntimePlatform.Android)
		{
			moreRalnozoURL = "https://play.google.com/store/apps/developer?id=Ralnozo";
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			moreRalnozoURL = "https://itunes.apple.com/developer/ralnozo/id568079484";
		}
	}

	/// <summary>
	/// Parses the response only when the request has no error and its text passes TextValidator.
	/// </summary>
	private IEnumerator WaitForXMLFileRequest(WWW www)
	{
		yield return www;
		if (www.error == null && TextValidator.isValid(www.text))
		{
			LoadCrossPromotionParameters(www.text);
		}
	}

	private void LoadCrossPromotionParameters(string data)
	{
		XmlDocument xmlDocument = new XmlDocument();
		// A null resolver stops the parser from fetching external DTDs or entities named in the
		// config.
		xmlDocument.XmlResolver = null;
		xmlDocument.LoadXml(data);
		XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("crossPromotion");
		XmlNode xmlNode = null;
		if (elementsByTagName.Count > 0)
		{
			xmlNode = elementsByTagName.Item(0);
		}
		if (xmlNode.Attributes.GetNamedItem("frequency") != null)
		{
			frequency = int.Parse(xmlNode.Attributes.GetNamedItem("frequency").Value);
		}
		if (xmlNode.Attributes.GetNamedItem("start") != null)
		{
			startSessionThreshold = int.Parse(xmlNode.Attributes.GetNamedItem("start").Value);
		}
		if (xmlNode.Attributes.GetNamedItem("reset") != null)
		{
			resetPeriod = int.Parse(xmlNode.Attributes.GetNamedItem("reset").Value);
		}
		XmlNodeList elementsByTagName2 = xmlDocument.GetElementsByTagName("slot");
		foreach (XmlNode item in elementsByTagName2)
		{
			if (item.Attributes.GetNamedItem("image") != null && item.Attributes.GetNamedItem("url") != null)
			{
				AdUnit adUnit = base.gameObject.AddComponent<AdUnit>();
				adUnit.Init(item.Attributes.GetNamedItem("url").Value, item.Attributes.GetNamedItem("image").Value);
				if (item.Attributes.GetNamedItem("urlScheme") != null)
				{
					adUnit.urlScheme = item.Attributes.GetNamedItem("urlScheme").Value;
				}
				if (item.Attributes.GetNamedItem("packageName") != null)
				{
					adUnit.packageName = item.Attributes.GetNamedItem("packageName").Value;
				}
				if (!IsGameInstalled(adUnit.urlScheme, adUnit.packageName) && !(adUnit.packageName == "com.ralnozo." + gameIdentifier))
				{
					adUnit.Load();
					units.Add(adUnit);
				}
			}
		}
		SelectCurrentSlot();
	}

	private void SelectCurrentSlot()
	{
		// Stored and current times are whole seconds from the same fixed reference instant, so
		// their difference is elapsed seconds.
		int @int = PlayerPrefs.GetInt("crossPromotionLastSessionTime", 0);
		DateTime d = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
		int num = (int)(DateTime.UtcNow - d).TotalSeconds;
		int num2 = num - @int;
		// Only eligible sessions pick a slot: with start 2 and frequency 3, these are sessions 2,
		// 5, 8 and so on.
		if (frequency > 0 && (currentSession - startSessionThreshold) % frequency == 0 && currentSession >= startSessionThreshold)
		{
			// After resetPeriod hours the counter restarts at 0 and the time is stored; otherwise
			// it increments the stored value, which gives 0 when none is stored.
			if (num2 >= resetPeriod * 3600)
			{
				PlayerPrefs.SetInt("crossPromotionLastSessionTime", num);
				rollingCounter = 0;
			}
			else
			{
				rollingCounter = PlayerPrefs.GetInt("crossPromotionRollingCounter", -1) + 1;
			}
			PlayerPrefs.SetInt("crossPromotionRollingCounter", rollingCounter);
			if (units.Count > 0)
			{
				// A counter of 5 with 3 units selects slot 2.
				currentSlotId = rollingCounter % units.Count;
			}
		}
		if (currentSlotId >= 0)
		{
			popupAd = units[currentSlotId];
			popupAd.Load();
		}
		PlayerPrefs.Save();
	}

	public void SetCrossPromotionDisplayed(bool value)
	{
		crossPromotionDisplayed = value;
	}

	public bool GetCrossPromotionDisplayed()
	{
		return crossPromotionDisplayed;
	}

	/// <summary>
	/// Checks by package name on Android and by URL scheme on iPhone; other platforms report false,
	/// so every slot is kept.
	/// </summary>
	public bool IsGameInstalled(string urlScheme, string packageName)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			return GameServices.IsAppInstalled(packageName);
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return GameServices.IsAppInstalled(urlScheme);
		}
		return false;
	}

	public void OpenMoreRalnozo()
	{
		if (moreRalnozoURL != null)
		{
			Application.OpenURL(moreRalnozoURL);
		}
	}
}
