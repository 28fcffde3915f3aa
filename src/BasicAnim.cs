/*
 * Cycles a SpriteRenderer through the sprites array at a fixed frame rate by counting a timer down
 * each frame. When the sequence wraps it sets animComplete and, if destroyAtEnd is set and a
 * player exists, asks the player to remove this object; it also asks while the player is dying.
 */
using UnityEngine;

public class BasicAnim : MonoBehaviour
{
	private SpriteRenderer _sr;
	public Sprite[] sprites;
	
	private int _fps=15;
	private float _fGap;
	private float _t;
	private int _index;
	private bool _animate=true;
	public bool ignoreDeath;
	public bool manualStart;
	public bool animComplete=false;
	public bool destroyAtEnd=true;
	
	public bool oneShot;
	
	private Player _playerInstance;
	private bool _playerFound;
	
    // Start is called before the first frame update
    void Start()
    {
		_sr=gameObject.GetComponent<SpriteRenderer>();
		_index=0;
		// The default 15 fps gives a gap of about 0.0667 seconds per sprite.
		_fGap=1.0f/(float)_fps;
		_t=0.0f;
		_sr.sprite=sprites[_index];
		if(manualStart)
			_animate=false;
    }

	public void init()
	{
		_sr=gameObject.GetComponent<SpriteRenderer>();
	
		_index=0;
		_fGap=1.0f/(float)_fps;
		_t=0.0f;
		_sr.sprite=sprites[_index];
		if(manualStart)
			_animate=false;
	}

    // Update is called once per frame
    void Update()
    {
		// Player.instance is read only on the first Update, so if it is null then, the
		// player-based removal never happens.
		if(!_playerFound)
		{
			_playerFound=true;
			_playerInstance=Player.instance;
		}
		
		if(_animate) animateSprites();
		
		if(_playerInstance && _playerInstance.dying && !ignoreDeath)
		{
			_playerInstance.removeBasicAnim(gameObject);
		}
    }
	
	void animateSprites()
	{
		bool update=false;
        _t-=Time.smoothDeltaTime;
        // A long frame can advance several sprites. With a gap of 0.0667, _t at 0.02 and a delta
        // of 0.1, _t goes to -0.08, then -0.0133, then 0.0533, so _index rises by 2.
        while(_t<0.0f)
        {
            _t+=_fGap;
            _index++;
            update=true;
        }

        if(_index>=sprites.Length)
		{
			_index=0;
			animComplete=true;
			if(oneShot) _animate=false; 
			if(destroyAtEnd && _playerInstance)
				_playerInstance.removeBasicAnim(gameObject);
		}
           

        if(update)
        {
            _sr.sprite=sprites[_index];
        }
	}
	
    public void play(int fps=30)
    {
        _animate=true;
		animComplete=false;
		_index=0;
        _sr.sprite=sprites[_index];
		_fps=fps;
        _fGap=1.0f/(float)fps;
        // Starting _t at one full gap holds frame 0 for a whole gap before the first advance.
        _t=_fGap;
    }
	
	public void gotoLastFrame()
	{
        _index=sprites.Length-1;
        gameObject.GetComponent<SpriteRenderer>().sprite=sprites[_index];
	}
}
