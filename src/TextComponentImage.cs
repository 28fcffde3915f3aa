using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Renders a string as a row of character sprites (prices, the version), the way NumberComponent
/// renders digits. Characters the font lacks leave a gap; `text` keeps the string as given.
/// </summary>
public class TextComponentImage : MonoBehaviour
{

    public enum Alignment { LEFT, RIGHT, CENTER };

    public GameObject letterPrefab;
    // The font: characterSprites[i] draws characterSet[i]
    public string characterSet = "0123456789.,-$";
    public Sprite[] characterSprites;

    public float kerning = 1.0f;
    public float spaceWidth = 4.0f;
    public Alignment alignment = Alignment.CENTER;

    public string text = "";
    public Color color = Color.white;
    public List<GameObject> sprites = new List<GameObject>();

    public void SetText(string value)
    {
        clearChildren();
        text = value == null ? "" : value;

        // Without a letter prefab only the string is kept
        if (letterPrefab == null) return;

        // Letters are laid out left to right from local x zero, then shifted by the alignment
        float labelSize = 0;
        for (int i = 0; i < text.Length; i++)
        {
            Sprite frame = GetCharacterSprite(text[i]);
            if (frame == null)
            {
                labelSize += spaceWidth + kerning;
                continue;
            }

            GameObject letter = Instantiate(letterPrefab);
            letter.transform.parent = gameObject.transform;
            sprites.Add(letter);

            SpriteRenderer rdr = letter.GetComponent<SpriteRenderer>();
            rdr.sprite = frame;
            rdr.color = color;
            rdr.enabled = true;

            float width = rdr.bounds.size.x;
            letter.transform.localPosition = new Vector3(labelSize + width / 2, 0, 0);
            labelSize += width + kerning;
        }

        float shift = 0;
        if (alignment == Alignment.CENTER)
        {
            shift = -labelSize / 2;
        }
        else if (alignment == Alignment.RIGHT)
        {
            shift = -labelSize;
        }

        for (int i = 0; i < sprites.Count; i++)
        {
            sprites[i].transform.localPosition = new Vector3(sprites[i].transform.localPosition.x + shift, 0, 0);
        }
    }

    protected Sprite GetCharacterSprite(char c)
    {
        int index = characterSet.IndexOf(c);
        // Fonts made of capitals also draw small letters
        if (index < 0)
        {
            index = characterSet.IndexOf(char.ToUpperInvariant(c));
        }

        if (characterSprites == null || index < 0 || index >= characterSprites.Length)
        {
            return null;
        }

        return characterSprites[index];
    }

    public void clearChildren()
    {
        for (int i = 0; i < sprites.Count; i++)
        {
            Destroy(sprites[i]);
        }
        sprites.Clear();
    }

    public void setColor(Color c)
    {
        color = c;
        for (int i = 0; i < sprites.Count; i++)
        {
            sprites[i].GetComponent<SpriteRenderer>().color = c;
        }
    }
}
