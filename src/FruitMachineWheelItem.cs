/*
 * Shows a fruit-machine wheel symbol by choosing a sprite set from its SelectionType and drawing
 * one frame of it on this object's SpriteRenderer and on a duplicate object's renderer. setType
 * must run before the other public methods, because it caches the renderer and the sprite set they
 * all read. blurDisplay and focusDisplay switch between frame 1 and frame 0 of that set.
 * forceNewSelection and reset swap in a temporary type and later restore the saved one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FruitMachineWheelItem : MonoBehaviour
{

    // each type will have a different set of sprites
    public GameObject duplicate;
    /// <summary>
    /// Each array is read at indexes 0 and 1, so each set needs at least two sprites.
    /// </summary>
    public Sprite[] appleSprites;
    public Sprite[] orangeSprites;
    public Sprite[] cherrySprites;
    public Sprite[] bananaSprites;
    public Sprite[] kiwiSprites;
    public Sprite[] strawberrySprites;
    public Sprite[] invincibleSprites;
    public Sprite[] magnetSprites;
    public Sprite[] helperEnemySprites;
    public Sprite[] helperSpikesSprites;
    public Sprite[] shieldSprites;
    public Sprite[] superShieldSprites;
    public Sprite[] ironSuitSprites;
    
   
    // the current set of sprites based on the itemType
    Sprite[] _curSprites;
    
    // the index for which sprite will be used
    int _spriteIndex;

    public int index = -1;

    public enum SelectionType
    {
        fruit_apple, 
        fruit_orange, 
        fruit_cherry, 
        fruit_banana, 
        fruit_kiwi, 
        fruit_strawberry, 
        invicible, 
        magnet, helper_enemies, helper_spikes, shield, superShield, ironsuit, none
    }

    public SelectionType itemType;
    
    // remember what the wheels original selection type was, so we can revert back later
    SelectionType _origonalType;

    SpriteRenderer _sr;
    
    void Start()
    {
        
    }

    /// <summary>
    /// Keeps the current _spriteIndex, so a blurred item stays blurred after its type changes. For
    /// none, no branch matches and the previous sprite set stays in use.
    /// </summary>
    public void setType(SelectionType type)
    {
        itemType = type;
        _sr = gameObject.GetComponent<SpriteRenderer>();
        if (itemType == SelectionType.fruit_apple)
        {
            _curSprites = appleSprites;
        }
        else if (itemType == SelectionType.fruit_orange)
        {
            _curSprites = orangeSprites;
        }
        else if (itemType == SelectionType.fruit_cherry)
        {
            _curSprites = cherrySprites;
        }
        else if (itemType == SelectionType.fruit_banana)
        {
            _curSprites = bananaSprites;
        }
        else if (itemType == SelectionType.fruit_kiwi)
        {
            _curSprites = kiwiSprites;
        }
        else if (itemType == SelectionType.fruit_strawberry)
        {
            _curSprites = strawberrySprites;
        }
        else if (itemType == SelectionType.invicible)
        {
            _curSprites = invincibleSprites;
        }
        else if (itemType == SelectionType.magnet)
        {
            _curSprites = magnetSprites;
        }
        else if (itemType == SelectionType.helper_enemies)
        {
            _curSprites = helperEnemySprites;
        }
        else if (itemType == SelectionType.helper_spikes)
        {
            _curSprites = helperSpikesSprites;
        }
        else if (itemType == SelectionType.shield)
        {
            _curSprites = shieldSprites;
        }
        else if (itemType == SelectionType.superShield)
        {
            _curSprites = superShieldSprites;
        }
        else if (itemType == SelectionType.ironsuit)
        {
            _curSprites = ironSuitSprites;
        }
        
        // Only this object's renderer is updated here; the duplicate updates when a caller also
        // calls resetDuplicateSprite, as forceNewSelection and reset do.
        _sr.sprite = _curSprites[_spriteIndex];
        
    }


    public void blurDisplay()
    {
        _spriteIndex = 1;
        _sr.sprite = _curSprites[_spriteIndex];
        resetDuplicateSprite();
    }
    
    public void focusDisplay()
    {
        _spriteIndex = 0;
        _sr.sprite = _curSprites[_spriteIndex];
        resetDuplicateSprite();
    }


    public void forceNewSelection(SelectionType type)
    {
        // The current type is saved before the change, so forcing twice in a row saves the first
        // forced type rather than the type before both calls.
        _origonalType = itemType;
        setType(type);
        resetDuplicateSprite();
    }

    /// <summary>
    /// Restores the type saved by the last forceNewSelection call.
    /// </summary>
    public void reset()
    {
        setType(_origonalType);
        resetDuplicateSprite();
    }

    /// <summary>
    /// Copies the current frame to the duplicate and moves it by yDif along its local y axis,
    /// adding to any earlier offset. For example, a local y of 2 with yDif -1.5 ends at 0.5.
    /// </summary>
    public void setDuplicateSprite(float yDif)
    {
        duplicate.GetComponent<SpriteRenderer>().sprite = _curSprites[_spriteIndex];
        float x = duplicate.transform.localPosition.x;
        float y = duplicate.transform.localPosition.y;
        float z = duplicate.transform.localPosition.z;

        y += yDif;

        Vector3 localPos = new Vector3(x, y, z);
        duplicate.transform.localPosition = localPos;
    }

    void resetDuplicateSprite()
    {
        duplicate.GetComponent<SpriteRenderer>().sprite = _curSprites[_spriteIndex];
    }
}
