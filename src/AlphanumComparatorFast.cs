/*
 * Orders Sprite objects by name so that runs of digits compare by numeric value rather than
 * character by character. Compare casts both arguments to Sprite and walks the two names in step.
 * From each name it cuts a chunk of consecutive digits or non-digits and returns at the first pair
 * of chunks that differ.
 */
using System.Collections;
using UnityEngine;

public class AlphanumComparatorFast : IComparer
{
    public int Compare(object x, object y)
    {
        Sprite spriteX = (Sprite)x;
        Sprite spriteY = (Sprite)y;

        string s1 = spriteX.name;
        if (s1 == null)
        {
            return 0;
        }
        string s2 = spriteY.name;
        if (s2 == null)
        {
            return 0;
        }

        int len1 = s1.Length;
        int len2 = s2.Length;
        int marker1 = 0;
        int marker2 = 0;

        // Compare the names chunk by chunk, a chunk being a run of digits or of non-digits
        while (marker1 < len1 && marker2 < len2)
        {
            char ch1 = s1[marker1];
            char ch2 = s2[marker2];

            // Each buffer is sized to the whole name, so no chunk can outgrow it.
            char[] space1 = new char[len1];
            int loc1 = 0;
            char[] space2 = new char[len2];
            int loc2 = 0;

            do
            {
                space1[loc1++] = ch1;
                marker1++;

                if (marker1 < len1)
                {
                    ch1 = s1[marker1];
                }
                else
                {
                    break;
                }
            } while (char.IsDigit(ch1) == char.IsDigit(space1[0]));

            do
            {
                space2[loc2++] = ch2;
                marker2++;

                if (marker2 < len2)
                {
                    ch2 = s2[marker2];
                }
                else
                {
                    break;
                }
            } while (char.IsDigit(ch2) == char.IsDigit(space2[0]));

            string chunk1 = new string(space1);
            string chunk2 = new string(space2);

            int result;

            // Chunks are parsed as integers only when both start with a digit, so runs 2 and 10
            // compare as 2 < 10, where text order would put "10" first.
            if (char.IsDigit(space1[0]) && char.IsDigit(space2[0]))
            {
                int number1 = int.Parse(chunk1);
                int number2 = int.Parse(chunk2);
                result = number1.CompareTo(number2);
            }
            else
            {
                result = chunk1.CompareTo(chunk2);
            }

            if (result != 0)
            {
                return result;
            }
        }

        // Reached when one name runs out and every compared chunk was equal; the length difference
        // then puts the shorter name first.
        return len1 - len2;
    }
}
