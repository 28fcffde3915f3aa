/*
 * Drives a collectible on a level path. Start adds it to the player's total count and hides it if
 * its chunk is beyond the unlocked checkpoint. Each physics step it does one of three things: it
 * pulls itself toward the player, toward a given transform, or follows its OnPath position.
 * Pulling toward the player takes priority, and magnetiseFruitToTransform is ignored once that
 * pull has begun.
 */
using UnityEngine;

public class FruitOnPath : MonoBehaviour
{
    public bool pickedUp;
    public int fruitID;
    bool _magnetiseToPlayer;
    bool _magnetiseToTransform;
    Transform _targetTransform;
    float _journeyFraction;
    SpriteRenderer sr;

	// Use this for initialization
	void Start () {
        sr = GetComponent<SpriteRenderer>();

        if (gameObject.tag == "Gem")
        {
            // Counting happens before the chunk check below, so a fruit that gets deactivated
            // still adds to the total.
            Player.instance.fruitsTotalCount++;
        }
        else if (gameObject.tag == "LargeGem")
        {
            Player.instance.fruitsTotalCount+=5;
        }

        //---disable fruit if the chunk is greater than the checkpoint reached
        TileMap _tilemap = GetComponentInParent<TileMap>();
        if(_tilemap != null)
        {
            if (_tilemap.chunkNumber > Globals.unlockedCheckpointNumber)
            {
                gameObject.SetActive(false);
            }
        }

        pickedUp = false;
        _magnetiseToPlayer = false;
        _magnetiseToTransform = false;
    }
	
	void FixedUpdate () 
    {
        if (_magnetiseToPlayer)
        {
            // If the player is dying, the pull is dropped and this step falls through to path
            // following.
            if (Player.instance.dying)
            {
                _magnetiseToPlayer = false;
            }
            else
            {
                Vector3 start = transform.position;
                Vector3 dest = Player.instance.transform.position;
                dest.x -= 8;

                // The fraction grows each step and is applied to the current position, so the
                // fruit closes in faster over time. After 10 steps it is 0.05, and the fruit
                // covers 5 percent of the remaining gap.
                _journeyFraction += 0.005f;
                // With the iron suit, the target is raised 16 units and the fraction grows twice
                // as fast, clamped at 1.
                if(Player.instance.getCurPower() == Player.Power.ironsuit)
                {
                    dest.y += 16;
                    _journeyFraction += 0.005f;
                    if(_journeyFraction > 1.0f)
                        _journeyFraction = 1.0f;
                }

                start.x = start.x * (1 - _journeyFraction) + dest.x * _journeyFraction;
                start.y = start.y * (1 - _journeyFraction) + dest.y * _journeyFraction;

                transform.position = start;
                return;
            }
        }
        else if (_magnetiseToTransform && _targetTransform != null)
        {
            Vector3 start = transform.position;
            // Subtracting (5.5, -6.5) puts the target 5.5 units left of and 6.5 units above the
            // transform.
            Vector3 dest = _targetTransform.position-new Vector3(5.5f,-6.5f);//edit this to move it a bit to the target

            // The pull starts slowly. After 50 steps the fraction reaches 0.01, and from the next
            // step it grows by a further 0.008 each step until clamped at 1.
            _journeyFraction += 0.0002f;
            if (_journeyFraction > 0.01f)
                _journeyFraction += 0.008f;
            if (_journeyFraction > 1.0f)
                _journeyFraction = 1.0f;

            start.x = start.x * (1 - _journeyFraction) + dest.x * _journeyFraction;
            start.y = start.y * (1 - _journeyFraction) + dest.y * _journeyFraction;

            transform.position = start;
            return;
        }

        OnPath onpath = GetComponent<OnPath>();
        if (onpath != null && onpath.path != null && onpath.path.speed != 0)
        {
            Vector3 outPos = new Vector3(onpath.path.getPosition().x, onpath.path.getPosition().y, 0);
            // A NaN value is never equal to itself, so these checks replace a NaN x with -1000 and
            // a NaN y with 0.
            if (outPos.x != outPos.x)
                outPos.x = -1000;
            if (outPos.y != outPos.y)
                outPos.y = 0;

            transform.localPosition = outPos;
        }
    }

    public void magnetiseFruit()
    {
        // The fraction is only reset when the pull starts, so repeated calls keep the current
        // progress.
        if (!_magnetiseToPlayer)
        {
            _journeyFraction = 0;
        }
        _magnetiseToTransform = false;
        _magnetiseToPlayer = true;
        
    }

    public void magnetiseFruitToTransform(Transform t)
    {
        if (!_magnetiseToPlayer)
        {
            if(!_magnetiseToTransform)
                _journeyFraction = 0;
            _magnetiseToTransform = true;
            _targetTransform = t;
            // The fruit is raised to sorting order 1 while it is pulled toward the transform.
            sr.sortingOrder = 1;
        }
    }
}
