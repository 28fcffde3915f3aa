/*
 * Holds inspector-set logging switches and a layer mask on one scene-persistent object that other
 * code reaches through instance.
 */
using UnityEngine;

public class GlobalDebug : MonoBehaviour 
{

	#region SINGLETON
	
	public static GlobalDebug instance;

	void Awake()
	{
		// Later copies destroy themselves, so the first one loaded keeps its settings.
		if(!instance) 
		{
			instance = this; 
			DontDestroyOnLoad( this.gameObject );
		}
		else
		{
			Destroy( this.gameObject );
		}
	}

	#endregion


	//----------------DEBUG MESSAGES--------------------//
	public bool LOG_WIP = true;
	public bool LOG_MISC = false;
	public bool LOG_FILL_CHUNKS = false;
	public bool LOG_DATE_SEED = false;
	public bool LOG_LOAD_RESOURCES = false;

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	public LayerMask testMask;
}
