/*
 * Holds per-entry data (an index, a color and two box counts) along with static helpers that draw
 * small black digits and lowercase letters onto a sprite's texture. The letter and digit methods
 * pick a glyph and break it into straight strokes. Each stroke is given as fractions of a square
 * box BOX_SIZE pixels wide, whose lower-left corner is at texture pixel (m, n). PrintHorizontal
 * and PrintVertical turn those fractions into pixel coordinates and write one-pixel-wide lines
 * with SetPixel. None of the helpers calls Apply on the texture, so Unity does not show the drawn
 * pixels until the caller applies the texture.
 */
using UnityEngine;

/// <summary>
/// Marked serializable so Unity can store the public fields when an instance is held by a
/// serialized object.
/// </summary>
[System.Serializable]
public class Number  {

    /// <summary>
    /// Copied from the constructor's first argument; nothing in this class reads it afterwards.
    /// </summary>
    public int index;
    /// <summary>
    /// Kept as data only: the drawing helpers ignore it and always paint opaque black.
    /// </summary>
    public Color color;
    /// <summary>
    /// Starts at 1 in the constructor; no method here changes it.
    /// </summary>
    public int totalBoxes;
    /// <summary>
    /// Starts at 0 in the constructor; no method here changes it.
    /// </summary>
    public int filledBoxes;

    /// <summary>
    /// Stores the index and color and sets the counts to one total and zero filled.
    /// </summary>
    public Number(int i, Color c)
    {
        index = i;
        color = c;
        totalBoxes = 1;
        filledBoxes = 0;
    }

    /// <summary>
    /// Draws a single letter centred at 0.48 of the box width, the same centre a one-digit number
    /// uses.
    /// </summary>
    public static void PrintAlphabet(Sprite sprite, int BOX_SIZE, int m, int n, char alphabet)
    {
        PrintAlphabet(sprite, BOX_SIZE, m, n, alphabet, 0.48f);
    }
    /// <summary>
    /// Picks the horizontal centre from the digit count. A value of 0–9 is centred at 0.48. For 27,
    /// the 2 goes at 0.28 and the 7 at 0.58. Strokes reach ±0.14 from the centre, so the tens digit
    /// spans 0.14–0.42 and the units digit spans 0.44–0.72, leaving a 0.02 gap between them. A
    /// negative value takes the first branch and matches no case, so nothing is drawn. For 100 or
    /// more, the quotient is above 9 and that half draws nothing.
    /// </summary>
    public static void PrintDigit(Sprite sprite, int BOX_SIZE, int m, int n, int no)
    {
        if (no < 10)
        {
            PrintDigit(sprite, BOX_SIZE, m, n, no, 0.48f);
        }
        else
        {
            PrintDigit(sprite, BOX_SIZE, m, n, no / 10, 0.28f);
            PrintDigit(sprite, BOX_SIZE, m, n, no % 10, 0.58f);
        }
    }

    /// <summary>
    /// Only lowercase 'a' to 'u' have cases; any other character, including uppercase, falls
    /// through the switch and draws nothing. Horizontal offsets are relative to _x. Heights are
    /// fractions of the box measured up from its bottom edge. Most letters sit between 0.25 and
    /// 0.55, tall strokes reach 0.75, and the strokes of g, j, p and q drop to 0.15.
    /// </summary>
    public static void PrintAlphabet(Sprite sprite, int BOX_SIZE, int m, int n, char alphabet, float _x)
    {
        switch (alphabet)
        {
            case 'a':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.55f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.22f, 0.25f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.25f, 0.55f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.25f, 0.55f);
                    break;
                }
            case 'b':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.5f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.25f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.25f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.25f, 0.5f);
                    break;
                }
            case 'c':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.18f, 0.55f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.25f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.25f, 0.55f);
                    break;
                }
            case 'd':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.25f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.5f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.25f, 0.5f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.25f, 0.75f);
                    break;
                }
            case 'e':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.25f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.4f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.55f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.25f, 0.55f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.4f, 0.55f);
                    break;
                }
            case 'f':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.18f, 0.5f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, 0, 0.14f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0f, 0.25f, 0.75f);
                    break;
                }
            case 'g':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.18f, 0.5f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.3f);
                    // The bottom bar of 'g' starts at -0.1, so it stays clear of the left stem's
                    // column.
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.1f, 0.14f, 0.15f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.15f, 0.5f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.3f, 0.5f);
                    break;
                }
            case 'h':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.5f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.25f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.25f, 0.5f);
                    break;
                }
            case 'i':
                {
                    // The dot is a short vertical from 0.71 to 0.75, about four pixels tall when
                    // BOX_SIZE is 100, separated from the stem that ends at 0.5.
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0f, 0.71f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0f, 0.25f, 0.5f);
                    break;
                }
            case 'j':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0f, 0.15f);
                    // Uses the same dot as 'i'; its stem drops to 0.15 and ends in a bar running
                    // left to the -0.14 column.
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0f, 0.71f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0f, 0.15f, 0.5f);
                    break;
                }
            case 'k':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.18f, 0.4f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0f, 0.35f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, 0f, 0.14f, 0.25f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.25f, 0.75f);
                    // A short centre stub from 0.25 to 0.35 joins the bars at 0.25 and 0.35,
                    // standing in for the diagonal leg of 'k'.
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0, 0.25f, 0.35f);
                    break;
                }
            case 'l':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, 0f, 0.14f, 0.25f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0f, 0.25f, 0.75f);
                    break;
                }
            case 'm':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.18f, 0.14f, 0.55f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.25f, 0.55f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0, 0.25f, 0.55f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.25f, 0.55f);
                    break;
                }
            case 'n':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.1f, 0.14f, 0.55f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.1f, 0.25f, 0.55f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.1f, 0.25f, 0.55f);
                    break;
                }
            case 'o':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.55f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.25f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.25f, 0.55f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.25f, 0.55f);
                    break;
                }
            case 'p':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.55f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.25f);
                    // The left stem runs down to 0.15 while the bowl stays at 0.25–0.55, giving
                    // 'p' its descender.
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.15f, 0.55f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.25f, 0.55f);
                    break;
                }
            case 'q':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.55f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.25f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.25f, 0.55f);
                    // Mirrors 'p': here the right stem carries the descender to 0.15.
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.15f, 0.55f);
                    break;
                }
            case 'r':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.5f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.25f, 0.55f);
                    break;
                }
            case 's':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.25f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.4f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.55f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.4f, 0.55f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.25f, 0.4f);
                    break;
                }
            case 't':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.18f, 0.5f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, 0f, 0.14f, 0.25f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0f, 0.25f, 0.75f);
                    break;
                }
            case 'u':
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.18f, 0.25f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.1f, 0.25f, 0.55f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.1f, 0.25f, 0.55f);
                    break;
                }

        }
    }
    /// <summary>
    /// Builds digits like a seven-segment display. The bars sit at heights 0.25, 0.5 and 0.75, and
    /// the side strokes sit at ±0.14 from _x. A digit is chosen by which of these are drawn. Values
    /// outside 0–9 match no case and draw nothing.
    /// </summary>
    public static void PrintDigit(Sprite sprite, int BOX_SIZE, int m, int n, int no, float _x)
    {
        switch (no)
        {
            case 0:
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.25f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.25f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.25f, 0.75f);
                    break;
                }
            case 1:
                {
                    // The digit 1 is one centred stroke, so it is narrower than every other digit.
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0f, 0.25f, 0.75f);
                    break;
                }
            case 2:
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.25f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.5f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.25f, 0.5f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.5f, 0.75f);
                    break;
                }
            case 3:
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.25f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.5f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.25f, 0.75f);
                    break;
                }
            case 4:
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.5f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.25f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.5f, 0.75f);
                    break;
                }
            case 5:
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.25f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.5f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.25f, 0.5f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.5f, 0.75f);
                    break;
                }
            case 6:
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.25f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.5f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.25f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.25f, 0.5f);
                    break;
                }
            case 7:
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.25f, 0.75f);
                    break;
                }
            case 8:
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.25f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.5f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.25f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.25f, 0.75f);
                    break;
                }
            case 9:
                {
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.25f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.5f);
                    PrintHorizontal(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.14f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, 0.14f, 0.25f, 0.75f);
                    PrintVertical(sprite, BOX_SIZE, m, n, _x, -0.14f, 0.5f, 0.75f);
                    break;
                }

        }
    }

    /// <summary>
    /// Draws one row of pixels at height y across the box, from _x+x1 up to but not including
    /// _x+x2. The arguments are fractions of BOX_SIZE. If x2 is not greater than x1, the loop never
    /// runs.
    /// </summary>
    public static void PrintHorizontal(Sprite sprite, int BOX_SIZE, int m, int n, float _x, float x1, float x2, float y)
    {
        // Turns the fractional height into pixels. The row is taken later by truncating to int, so
        // 0.25 of a 50-pixel box (12.5) lands on row n+12.
        y = BOX_SIZE * y;
        // Steps one pixel at a time from the scaled start to the scaled end, with the end
        // excluded. With BOX_SIZE 100, _x 0.48 and x1/x2 of ∓0.14, a runs from about 34 to just
        // under 62, which gives roughly 28 pixels.
        for (float a = BOX_SIZE * (_x + x1); a < BOX_SIZE * (_x + x2); a++)
        {
            // Adds the box origin after truncating, so (m, n) is the box's lower-left pixel.
            // Unity's texture y axis points up from the bottom, so larger y values draw higher.
            sprite.texture.SetPixel(m + (int)a, n + (int)y, new Color(0,0,0));
        }
    }
    /// <summary>
    /// Draws one column of pixels at horizontal offset x from _x, from height y1 up to but not
    /// including y2. Both heights are fractions of BOX_SIZE.
    /// </summary>
    public static void PrintVertical(Sprite sprite, int BOX_SIZE, int m, int n, float _x, float x, float y1, float y2)
    {
        // Converts the column to pixels once, before the loop. With BOX_SIZE 100, _x 0.48 and x
        // 0.14, the column is 62, which is where a bar ending just before 62 stops.
        x = BOX_SIZE * (_x + x);
        // Excludes the top row. A bar drawn at the same y2 height fills the corner where the two
        // strokes meet.
        for (float a = BOX_SIZE * y1; a < BOX_SIZE * y2; a++)
        {
            sprite.texture.SetPixel(m + (int)x, n + (int)a, new Color(0, 0, 0));
        }
    }
    
}
