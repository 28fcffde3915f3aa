/*
 * Every frame, shows the current character's own selection sprite if it has one, otherwise frame 5
 * of its running animation.
 */
using UnityEngine;

public class CharSelectButton : MonoBehaviour
{

    public SpriteRenderer characterRenderer;
	
	// Update is called once per frame
	void Update ()
    {
        UpdateCharacter();
	}

    public void UpdateCharacter()
    {
        CharacterManager.CharacterPack pack = CharacterManager.instance.GetCurrentCharacter();

        Sprite characterSprite = pack.haveSpecificCharSelectedSprite ? pack.specificCharSelectedSprite : pack.runningAnim[5];

        characterRenderer.sprite = characterSprite;
    }
}
