using UnityEngine;


/// <summary>
/// Platform that is solid for one colour state and see-through for the other; pinkElement flips
/// which Player.isABSolid value makes it solid.
/// </summary>
public class ABElement : MonoBehaviour {
	
	public bool pinkElement;	
	public BoxCollider2D triggerBox;	
	public BoxCollider2D collisionBox;
	
	public Sprite[] solidToTransparentSprites;
	protected FrameAnimation solidToTransparent = new FrameAnimation();
	public int solidToTransparentFPS;
	
	public Sprite[] transparentToSolidSprites;
	protected FrameAnimation transparentToSolid = new FrameAnimation();
	public int transparentToSolidFPS;

	//Collider stuff
	private bool pendingStateSwap = false;
    
    private SpriteRenderer sr;
    private bool currentlySolid = false;

    /// <summary>
    /// State is read once here; afterwards FixedUpdate follows the player's flag every physics
    /// step.
    /// </summary>
    void Start () {
        sr = GetComponent<SpriteRenderer>();
		
		solidToTransparent.Init(solidToTransparentSprites, (float)solidToTransparentFPS, false);
		transparentToSolid.Init(transparentToSolidSprites, (float)transparentToSolidFPS, false);
		
		//It must check only once at the beginning. The player will call it every time it changes parity.
		if(!pinkElement) currentlySolid = Player.instance.isABSolid;
		else currentlySolid = !Player.instance.isABSolid;
		
		if(!pinkElement) collisionBox.enabled = Player.instance.isABSolid;
		else collisionBox.enabled = !Player.instance.isABSolid;

		EnableTrigger(!currentlySolid);
    }
	void FixedUpdate () {
		
		// Retries a solidify that was held back because the player was still overlapping.
		if(pendingStateSwap) {
			enableCollider();
		}
		
		if(pinkElement)
		{
			// Solid-to-transparent is instant: collision off and trigger on in the same step, so
			// the player can never be caught inside.
			if(Player.instance.isABSolid) {//blue to pink
				if(currentlySolid) {
					currentlySolid = false;
					solidToTransparent.Reset();
					collisionBox.enabled = false;
					EnableTrigger(true);
				}
				solidToTransparent.UpdateAnimation(sr);
			}
			else { //pink to blue
				if(!currentlySolid) {
					currentlySolid = true;
					transparentToSolid.Reset();
				}
				// Called every step while solid, since the collider may be waiting for the player
				// to leave.
				enableCollider();
				transparentToSolid.UpdateAnimation(sr);
			}
		}
		else//this is a blue element
		{
			if(!Player.instance.isABSolid) { //pink to blue
			if(!currentlySolid) {
					currentlySolid = true;
					solidToTransparent.Reset();
					collisionBox.enabled = false;
					EnableTrigger(true);
				}
				solidToTransparent.UpdateAnimation(sr);
			}
			else { //blue to pink
				if(currentlySolid) {
					currentlySolid = false;
					transparentToSolid.Reset();
				}
				enableCollider();
				transparentToSolid.UpdateAnimation(sr);
			}
		}
	}

	private void EnableTrigger(bool enable) {

		triggerBox.enabled = enable;
		
		if (enable)
		{
			// The Trigger has to be enabled first...
			gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
			pendingStateSwap = false;
		}
		else
		{
			// ...then you can disable it
			gameObject.layer = LayerMask.NameToLayer("CloudPlatform");
		}
	}

	private void enableCollider()
	{
		// Solidifying is deferred while the player overlaps this colour, otherwise the player
		// would be embedded in the collider.
		if(!collisionBox.enabled)
		{
			//do not enable collider if the player is in or too close
			if ((Player.instance.OverlappingPink == 0 && pinkElement) || (Player.instance.OverlappingBlue == 0 && !pinkElement))
			{
				collisionBox.enabled = true;
				EnableTrigger(false);
				pendingStateSwap = false;
			}
			else
			{
				pendingStateSwap = true;
			}
		}
	}
}
