/*
 * Keeps one checker object alive across scene loads. It accepts a text reply only if every
 * character is in a fixed whitelist, then sets bonusRoomAvail from the number in the first node of
 * the XML.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Xml;
using System.Collections.Generic;

public class TextValidator
{
	public static bool isValid(string s)
	{
		// An empty string passes because the loop never runs. Any single character outside
		// letters, digits and the listed symbols rejects the whole string.
		for (int i = 0; i < s.Length; i++) 
		{
			if (s [i] >= 'a' && s [i] <= 'z')
				continue;
			if (s [i] >= 'A' && s [i] <= 'Z')
				continue;
			if (s [i] >= '0' && s [i] <= '9')
				continue;
			if (s [i] == '<' || s [i] == '>' || s [i] == '?' || s [i] == ' ' || s [i] == ':' || s [i] == '_' 
				|| s[i] == ',' || s[i] == '@' || s[i] == '"' || s[i] == '/' || s[i] == '=' || s[i] == '\n'
				|| s[i] == '\t')
				continue;
			return false;
		}
		return true;
	}
}

public class BonusRoomChecker : MonoBehaviour
{
	public static BonusRoomChecker instance;
	bool sucessfulRemoteLink = false;
	public bool bonusRoomAvail = false;
	string leapdayBonusURL = "http://www.studio.example/dev/leapday/bonus_room.xml";
	
	void Awake () 
	{
		// The first instance survives scene loads, and any later copy destroys its own GameObject.
		if (!instance)
		{
			instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			Destroy(this.gameObject);
		}
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	IEnumerator WaitForWebrequest (WWW www)
	{
	    yield return www;
	
	    // A request error or a disallowed character leaves bonusRoomAvail at its previous value.
	    if (www.error == null && TextValidator.isValid(www.text) )
	    {
			sucessfulRemoteLink = true;
	        bonusAvail(www.text);
	    }
	    else
	    {
	        Debug.Log("Version check error");
	    }
	}
	
	void bonusAvail(string data)
	{
		try
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(data);
			XmlNode node = doc.FirstChild;
			// If parsing fails, the catch keeps the previous bonusRoomAvail. Only a value of
			// exactly 1 enables the room.
			int num = int.Parse( node.InnerText );
			if(num==1)
				bonusRoomAvail = true; // set to true to activate bonus room
			else
				bonusRoomAvail = false;
			
		}
		catch (Exception)
		{
			Debug.Log ("exception loading/parsing version.xml");
		}
		
		Debug.Log("XML bonusRoomAvail:\t"+bonusRoomAvail);
	}
}
