using UnityEngine;

public class LayerSwap : MonoBehaviour {
	public string	m_NewLayer;			// The new layer to move this object to after the specified amount of time
	public float	m_Timer;			// Time lapse to swap layer
	public bool		m_PlayOnStart;		// Determine whether the swap will occur on start

	private bool	m_Started;			// Determine whether the timer has been activated
	private string	m_OriginalLayer;	// The original layer of the object
	private float	m_Clock;			// The internal timer
	private bool	m_Swapped;			// Determines whether the layer swap has already occured

	//-------------------------------------------
	// Reset all the values so that the timer is reset
	//-------------------------------------------
	void OnDisable(){
		this.m_Started = false;
		this.m_Clock = 0;
		// m_OriginalLayer is only set once a swap has happened, so the layer is restored
		// only when a swap has occured.
		if( this.m_Swapped == true )
			this.gameObject.layer = LayerMask.NameToLayer( this.m_OriginalLayer );
		this.m_Swapped = false;
	}
	
	//-------------------------------------------
	// Start the timer on start
	//-------------------------------------------
	void OnEnable(){
		if ( m_PlayOnStart == true )
			this.m_Started = true;
	}
	
	//-------------------------------------------
	// Update the timer and move the layer
	//-------------------------------------------
	void Update(){
		if( this.m_Started == true && this.m_Swapped == false ){
			// m_Clock is cleared in OnDisable, so after a disable and re-enable the swap
			// waits for m_Timer again.
			this.m_Clock += Time.deltaTime;
			if( this.m_Clock > this.m_Timer ){
				// The current layer is captured at swap time, not on enable, so OnDisable restores
				// whatever layer the object had just before the swap.
				this.m_OriginalLayer = LayerMask.LayerToName( this.gameObject.layer );
				this.gameObject.layer = LayerMask.NameToLayer( this.m_NewLayer );
				this.m_Swapped = true;
			}
		}
	}
	
	//-------------------------------------------
	// This is called to start the timer
	//-------------------------------------------
	public void StartTimer(){
		this.m_Started = true;
	}
}
