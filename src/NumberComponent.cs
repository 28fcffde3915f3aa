/*
 * Shows an integer as a row of digit sprites. SetNumber reuses a growing pool of digit objects and
 * hides them all. It then lays digits out leftwards from x 0, least significant first, pads with
 * zeros up to leadingZeros, and finally shifts the row to the chosen alignment. Colour and alpha
 * apply to every pooled sprite.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class NumberComponent : MonoBehaviour
{

    public enum Alignment { LEFT, RIGHT, CENTER };

    public GameObject digitPrefab;
    public Sprite[] digits;

    public bool centered;
    public int leadingZeros;

    /// <summary>
    /// Running width of the row, negative because digits are placed leftwards; reset by SetNumber.
    /// </summary>
    protected float labelSize;
    public float kerning = 1.0f;
    public Alignment alignment = Alignment.CENTER;
    public List<GameObject> sprites = new List<GameObject>();

    /// <summary>
    /// SetNumber goes first, so any digits it creates also get the colour.
    /// </summary>
    public void Init(int value, Color c)
    {
        SetNumber(value);
        setColor(c);
    }

    public void SetNumber(int value)
    {
        int digitIndex = 0;
        labelSize = 0;
        HideDigits();
        while (sprites.Count < leadingZeros)
        {
            AddDigit();
        }

        // default to having the first digit be on. If the number is zero, it will be.
        for (int i = 0; i < leadingZeros; i++)
        {
            sprites[i].GetComponent<Renderer>().enabled = true;
        }

        if (value == 0)
        {
            if (digitIndex >= sprites.Count)
            {
                AddDigit();
            }

            SetDigitSprite(0, digits[0]);
            digitIndex++;
        }
        else
        {
            // Values below zero skip this loop, so only the leading zeros are drawn.
            while (value > 0)
            {
                if (digitIndex >= sprites.Count)
                {
                    AddDigit();
                }

                // Example: 42 puts 2 at index 0 and 4 at index 1, with the 4 left of the 2.
                SetDigitSprite(digitIndex, digits[value % 10]);
                value /= 10;
                digitIndex++;
            }
        }

        for (int i = digitIndex; i < leadingZeros; i++)
        {
            SetDigitSprite(i, digits[0]);
        }

        // Example: 7 with leadingZeros 3, where w is digit width plus kerning, gives x −w, −2w,
        // −3w and labelSize −3w. CENTER adds 1.5w, giving 0.5w, −0.5w, −1.5w. LEFT adds 3w, so the
        // row runs right from 0. RIGHT leaves it ending at −w.
        if (alignment == Alignment.CENTER)
        {
            for (int i = 0; i < sprites.Count; i++)
            {
                sprites[i].transform.localPosition = new Vector3(sprites[i].transform.localPosition.x - labelSize / 2, 0 ,0);
            }
        }
        else if (alignment == Alignment.LEFT)
        {
            for (int i = 0; i < sprites.Count; i++)
            {
                sprites[i].transform.localPosition = new Vector3(sprites[i].transform.localPosition.x - labelSize, 0, 0);
            }
        }

    }

    protected void AddDigit()
    {
        GameObject label = Instantiate(digitPrefab);
        label.transform.parent = gameObject.transform;

        sprites.Add(label);
    }

    protected void HideDigits()
    {
        for (int i = 0; i < sprites.Count; i++)
        {
            sprites[i].GetComponent<Renderer>().enabled = false;
        }
    }


    /// <summary>
    /// Shows the sprite and moves the running width left by its world width plus kerning, then
    /// places the digit at that new edge.
    /// </summary>
    protected void SetDigitSprite(int index, Sprite frame)
    {
        SpriteRenderer rdr = sprites[index].GetComponent<Renderer>() as SpriteRenderer;
        rdr.sprite = frame;
        rdr.enabled = true;

        labelSize -= rdr.bounds.size.x + kerning;

        sprites[index].transform.localPosition = new Vector3(labelSize, 0, 0);

    }

    /// <summary>
    /// Keeps each sprite's colour and changes only alpha; setColor replaces alpha too.
    /// </summary>
    public void setAlpha(float a)
    {
        for (int i = 0; i < sprites.Count; i++)
        {
            Color c = sprites[i].GetComponent<SpriteRenderer>().color;
            c.a = a;
            sprites[i].GetComponent<SpriteRenderer>().color = c;
        }
    }

    public void setColor(Color c)
    {
        for (int i = 0; i < sprites.Count; i++)
        {
            sprites[i].GetComponent<SpriteRenderer>().color = c;
        }
    }


}
