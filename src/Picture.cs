/*
 * Keeps the paint-by-number picture: a 300×300 grid of boxes drawn on a 15×15 grid of portion
 * sprites, each portion 20 boxes square and each box 25 texels square. A single persistent
 * instance builds the portion objects and the mask once. Load then maps each source pixel to a
 * 1-based color number in boxNo, replays the strokes saved in Recap.coloringOrder by negating the
 * boxes they cover, and refreshes the progress UI. In boxNo, 0 is a white box, a positive value an
 * unfilled box of that color and a negative value a filled one. ColorBoxes and ColorBox change
 * that state and repaint texels, SwitchColor rebuilds the selection mask, and Reset, Clear and
 * Apply redraw or upload whole portions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.SceneManagement;

public class Picture : MonoBehaviour
{
    /// <summary>
    /// Texels per box side inside a portion texture; ColorPlain and ColorWithNumber multiply box
    /// coordinates by it, so box 7 of a portion starts at texel 175.
    /// </summary>
    static public int BOX_SIZE = 25;
    /// <summary>
    /// Mask texels per box side; SwitchColor writes the mask at 300 × 4 = 1200 texels per side.
    /// </summary>
    static public int MASK_UNIT = 4;

    /// <summary>
    /// 15 portions per side, each PORTION_SIZE boxes wide; 15 × 20 equals IMAGE_PIXELS, which the
    /// box-to-portion divisions in ColorBox and ResetPortion rely on.
    /// </summary>
    static public int PORTION_DIVS = 15;
    static public int PORTION_SIZE = 20;

    /// <summary>
    /// Boxes per side of the picture, one per source pixel read through Game.o.GetPixel.
    /// </summary>
    static public int IMAGE_PIXELS = 300;
    /// <summary>
    /// World width of the picture, set to the screen width in Initialize.
    /// </summary>
    static public float IMAGE_SIZE;
    static public float IMAGE_EXTENT;

    /// <summary>
    /// World size of the camera view, measured between the screen's bottom-left and top-right
    /// corners.
    /// </summary>
    static public Vector2 SCREEN_SIZE;
    static public Vector2 SCREEN_EXTENT;

    /// <summary>
    /// Portion sprites indexed [column, row]; the coloring methods write their textures and a later
    /// texture Apply uploads them.
    /// </summary>
    static public Sprite[,] portions;

    [HideInInspector] public int totalBoxes;
    [HideInInspector] public int filledBoxes;
    /// <summary>
    /// Per-box state indexed [x, y] in box units.
    /// </summary>
    public int[,] boxNo;

    /// <summary>
    /// -999 means no color is selected; positive values are 1-based indexes into numbers.
    /// </summary>
    [HideInInspector] public int selectedColor = -999;
    public Transform content;
    public SpriteRenderer mask;
    /// <summary>
    /// One entry per distinct palette color in the picture, in order of first appearance during
    /// Load's scan; entry k has color number k + 1.
    /// </summary>
    public List<Number> numbers;
    /// <summary>
    /// The running SwitchColor coroutine, kept so Select can stop it before starting another.
    /// </summary>
    public Coroutine routineSwitchColor;

    public static Picture o;
    /// <summary>
    /// The first instance becomes the shared one, survives scene loads and stays inactive until
    /// Load turns it on; any later copy destroys itself.
    /// </summary>
    void Awake()
    {
        if (o == null)
        {
            o = this;
            Initialize();
            DontDestroyOnLoad(this.gameObject);
            this.gameObject.SetActive(false);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void Initialize()
    {
        SCREEN_SIZE = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height)) - Camera.main.ScreenToWorldPoint(Vector2.zero);
        SCREEN_EXTENT = SCREEN_SIZE / 2;

        IMAGE_SIZE = SCREEN_SIZE.x;
        IMAGE_EXTENT = IMAGE_SIZE / 2;

        portions = new Sprite[PORTION_DIVS, PORTION_DIVS];

        Create();
    }

    /// <summary>
    /// Instantiates one Portion prefab per grid cell, laid out row by row from the bottom-left,
    /// with sprites read from PNG files in the persistent data path;
    /// Database.o.CreateMaskAndPortions runs before those files are read.
    /// </summary>
    private void Create()
    {
        Database.o.CreateMaskAndPortions();
        // The world size of one portion, IMAGE_SIZE / 15.
        Vector2 PORTION_WORLD_SIZE = new Vector2(IMAGE_SIZE / PORTION_DIVS, IMAGE_SIZE / PORTION_DIVS);
        // Local scale of each portion: IMAGE_SIZE / 75, where 75 = IMAGE_PIXELS / 4.
        Vector2 PORTION_SPRITE_SIZE = Vector2.one * (IMAGE_SIZE / (IMAGE_PIXELS / 4f));
        Vector2 INIT_POSITION = new Vector2(PORTION_DIVS * PORTION_WORLD_SIZE.x, PORTION_DIVS * PORTION_WORLD_SIZE.y);
        // Centre of the bottom-left cell, which centres the grid on content: with IMAGE_SIZE 10
        // each cell is 0.667 wide and the first centre is -5 + 0.333 = -4.667.
        INIT_POSITION = -INIT_POSITION / 2 + PORTION_WORLD_SIZE / 2;
        Vector2 POSITION = INIT_POSITION;
        for (int i = 0; i < PORTION_DIVS; i++)
        {
            for (int j = 0; j < PORTION_DIVS; j++)
            {
                Transform portion = Instantiate((GameObject)Resources.Load("Prefabs/Portion")).transform;
                // The file name carries the row i first and then the column j.
                portion.GetComponent<SpriteRenderer>().sprite = Graphic.TextureToSprite(Graphic.LoadTexture(Path.Combine(Application.persistentDataPath, "Portion" + i + "," + j + ".png")));
                portion.SetParent(content);
                portion.localPosition = POSITION;
                portion.localScale = PORTION_SPRITE_SIZE;
                // Stored as [j, i], i.e. [column, row], to match the x / PORTION_SIZE, y /
                // PORTION_SIZE lookups.
                portions[j, i] = portion.GetComponent<SpriteRenderer>().sprite;
                POSITION.x += PORTION_WORLD_SIZE.x;
            }
            // Back to the first column and up one row.
            POSITION.x = INIT_POSITION.x;
            POSITION.y += PORTION_WORLD_SIZE.y;
        }

        mask.sprite = Graphic.TextureToSprite(Graphic.LoadTexture(Path.Combine(Application.persistentDataPath, "Mask.png")));
        // IMAGE_SIZE divided by 12, that is 4 × 300 / 100.
        mask.transform.localScale = new Vector2(IMAGE_SIZE, IMAGE_SIZE) / (MASK_UNIT * IMAGE_PIXELS / 100f);
    }

    /// <summary>
    /// Rebuilds all box state for the current picture. Recap.o.coloringOrder must already hold this
    /// picture's history, because its strokes are replayed here.
    /// </summary>
    public void Load()
    {
        selectedColor = -999;
        this.gameObject.SetActive(true);
        numbers.Clear();
        // Fresh grid; AssignBoxNo fills it and grows numbers and the color panel as new colors
        // appear.
        boxNo = new int[IMAGE_PIXELS, IMAGE_PIXELS];
        for (int i = 0; i < IMAGE_PIXELS; i++)
        {
            for (int j = 0; j < IMAGE_PIXELS; j++)
            {
                AssignBoxNo(Game.o.GetPixel(i, j), i, j);
            }
        }

        List<Vector2Int> shape;
        int x, y;
        // The history reads ",x,y,color,x,y,color…", so element 0 is empty and the triples start
        // at 1.
        string[] co = Recap.o.coloringOrder.Split(new char[] { ',' });
        for (int i = 1; i < co.Length; i += 3)
        {
            // Each stroke re-derives the same box set that was drawn when it was made.
            shape = Shape.Circle(int.Parse(co[i]), int.Parse(co[i + 1]), int.Parse(co[i + 2]), IMAGE_PIXELS, IMAGE_PIXELS);
            for (int k = 0; k < shape.Count; k++)
            {
                x = shape[k].x;
                y = shape[k].y;
                // Negating marks the box filled; -boxNo - 1 then gives the 0-based numbers index,
                // e.g. box 3 becomes -3 and index 2.
                boxNo[x, y] = -boxNo[x, y];
                numbers[-boxNo[x, y] - 1].filledBoxes++;
            }
        }
        mask.enabled = false; // Resets the mask when loading another picture.

        totalBoxes = 0;
        filledBoxes = 0;
        for (int i = 0; i < numbers.Count; i++)
        {
            totalBoxes += numbers[i].totalBoxes;
            filledBoxes += numbers[i].filledBoxes;
            // The percentage is truncated to an integer first, so the bar moves in whole-percent
            // steps: 7 of 30 gives 700 / 30 = 23, then 0.23.
            GameUi.o.coloredBtns[i].fillAmount = (100 * numbers[i].filledBoxes) / numbers[i].totalBoxes / 100f;
            GameUi.o.ShowColorTick(i, numbers[i].filledBoxes >= numbers[i].totalBoxes);
        }
        GameUi.o.remainingBoxes.text = (totalBoxes - filledBoxes).ToString("0");
        GameUi.o.pictureBar.fillAmount = (100 * filledBoxes) / totalBoxes / 100f;

        Debug.Log("Picture  IMAGE_PIXELS " + IMAGE_PIXELS + "  PORTION_SIZE " + PORTION_SIZE + "  PORTION_DIVS " + PORTION_DIVS);
    }

    /// <summary>
    /// Maps one source pixel to a color number. Pixels within 0.03 of white by
    /// Graphic.ColorDifference2 get 0. Any other pixel takes the palette color whose closest shade
    /// is nearest, searched across every color and shade.
    /// </summary>
    private void AssignBoxNo(Color color, int i, int j)
    {
        int colorNo = 0;
        int index = 0;
        if (Graphic.ColorDifference2(color, Color.white) > 0.03f)
        {
            float currDif, minDif = 999;
            for (int k = 0; k < Game.o.colors.Length; k++)
            {
                for (int m = 0; m < Game.o.colors[k].shades.Length; m++)
                {
                    currDif = Graphic.ColorDifference2(color, Game.o.colors[k].shades[m]);
                    if (currDif < minDif)
                    {
                        minDif = currDif;
                        index = k;
                    }
                }
            }

            // Reuses the number already given to that palette color, if any.
            for (int k = 0; k < numbers.Count; k++)
            {
                if (numbers[k].index == index)
                {
                    colorNo = k + 1;
                    break;
                }
            }

            // A new color gets the next number and a panel button. Only later boxes of a known
            // color increment totalBoxes here; the first box goes through the Number constructor.
            if (colorNo == 0)
            {
                colorNo = numbers.Count + 1;
                numbers.Add(new Number(index, Game.o.colors[index].shades[0]));
                GameUi.o.AddButtonToColorPanel(colorNo, Game.o.colors[index].shades[0]);
            }
            else
            {
                numbers[colorNo - 1].totalBoxes++;
            }
        }
        boxNo[i, j] = colorNo;
    }

    /// <summary>
    /// Applies one stroke: Shape.Circle gives the boxes, ColorBox updates each one, and only the
    /// portions touched are uploaded. State 1 fills, state 2 unfills and state 3 only redraws for
    /// the recap. Returns the number of boxes in the shape.
    /// </summary>
    public int ColorBoxes(int x, int y, int colorNo, int state)
    {
        // The sign of the third argument follows state: fills pass colorNo, every other state
        // passes -colorNo.
        List<Vector2Int> shape = Shape.Circle(x, y, state == 1 ? colorNo : -colorNo, IMAGE_PIXELS, IMAGE_PIXELS);
        // Each touched texture is applied once after all SetPixel calls, since Apply uploads the
        // whole texture.
        List<Vector2Int> touchedPortions = new List<Vector2Int>(); // Track touched portions to apply the changes at the end.

        for (int i = 0; i < shape.Count; i++)
        {
            ColorBox(shape[i].x, shape[i].y, colorNo, state);
            // The portion holding a box, e.g. box (47, 5) lies in portion (2, 0).
            Vector2Int port = new Vector2Int(shape[i].x / PORTION_SIZE, shape[i].y / PORTION_SIZE);
            if (!touchedPortions.Contains(port))
            {
                touchedPortions.Add(port);
            }
        }

        for (int i = 0; i < touchedPortions.Count; i++)
        {
            portions[touchedPortions[i].x, touchedPortions[i].y].texture.Apply();
        }

        // Do not save interactions of recap.
        if (state < 3 && shape.Count > 0) // Let's add some spice and audio/visual/progressive effects.
        {
            // Only fills (state 1) with a non-empty shape enter the history, so an undo does not
            // put back the stroke it removed and replays never append to it.
            if (state == 1)
                Recap.o.coloringOrder += "," + x + "," + y + "," + colorNo;
            // Pushes Audio.time 0.1 s ahead of the current time.
            Audio.time = Time.time + 0.1f;

            // Refreshes the picture bar and colorNo's button; the remaining counter shows the
            // selected color's remainder when one is selected, and the picture's otherwise.
            GameUi.o.pictureBar.fillAmount = (100 * filledBoxes) / totalBoxes / 100f;
            GameUi.o.ShowColorTick(colorNo - 1, numbers[colorNo - 1].filledBoxes >= numbers[colorNo - 1].totalBoxes);
            GameUi.o.coloredBtns[colorNo - 1].fillAmount = (100 * numbers[colorNo - 1].filledBoxes) / numbers[colorNo - 1].totalBoxes / 100f;

            GameUi.o.remainingBoxes.text = (selectedColor > 0 ? (numbers[selectedColor - 1].totalBoxes - numbers[selectedColor - 1].filledBoxes).ToString() : (totalBoxes - filledBoxes).ToString());
        }

        return shape.Count;
    }

    /// <summary>
    /// For states 1 and 2, moves the box between filled (-colorNo) and unfilled (+colorNo), adjusts
    /// both counters and spawns a pixel effect. State 2 then redraws the box gray with its letter,
    /// and every other state draws the source color.
    /// </summary>
    public void ColorBox(int x, int y, int colorNo, int state)
    {
        Color pixelColor = Game.o.GetPixel(x, y);

        // If it's just a recap update, skip updating box and pixel states.
        if (state < 3)
        {
            int dir = state == 1 ? 1 : -1;      // If dir=1 it's fill else unfill
            filledBoxes += dir;
            // A fill stores -colorNo and an unfill stores +colorNo, which restores the unfilled
            // value.
            boxNo[x, y] = -colorNo * dir;
            numbers[colorNo - 1].filledBoxes += dir;
            PixelAnimation(x, y, pixelColor);
        }

        if (state == 2)
        {
            pixelColor = Graphic.ToGray(pixelColor);
            // x % PORTION_SIZE is the box inside its portion: x = 47 gives portion 2, box 7.
            ColorWithNumber(portions[x / PORTION_SIZE, y / PORTION_SIZE], pixelColor, boxNo[x, y], x % PORTION_SIZE, y % PORTION_SIZE);
        }
        else
        {
            ColorPlain(portions[x / PORTION_SIZE, y / PORTION_SIZE], pixelColor, x % PORTION_SIZE, y % PORTION_SIZE);
        }
    }

    /// <summary>
    /// Handles a color button press. If the button's fifth child is active, an interstitial ad is
    /// shown and nothing else happens. Pressing the selected color again, or a finished one, turns
    /// into -999 and clears the selection.
    /// </summary>
    public void Select(int boxNumber)
    {
        if (GameUi.o.colorContents.GetChild(boxNumber - 1).GetChild(4).gameObject.activeSelf)
        {
            Game.o.selectedAd = boxNumber - 1;
            AdManager.o.ShowInterstitial();
            return;
        }
        boxNumber = boxNumber == selectedColor || numbers[boxNumber - 1].filledBoxes >= numbers[boxNumber - 1].totalBoxes ? -999 : boxNumber;

        GameUi.o.moveIcon.gameObject.SetActive(boxNumber <= 0);
        GameUi.o.selectedColor.gameObject.SetActive(boxNumber > 0);

        GameUi.o.remainingBoxes.text = boxNumber > 0 ? (numbers[boxNumber - 1].totalBoxes - numbers[boxNumber - 1].filledBoxes).ToString() : (totalBoxes - filledBoxes).ToString();
        if (boxNumber > 0)
        {
            GameUi.o.selectedColor.color = numbers[boxNumber - 1].color;
        }

        if (routineSwitchColor != null)
        {
            StopCoroutine(routineSwitchColor);
        }
        // Only one mask rebuild runs at a time.
        routineSwitchColor = StartCoroutine(SwitchColor(boxNumber));

        if (Game.o.tutorial) Game.o.tutorial.NextStep(1);
    }

    /// <summary>
    /// Rebuilds the mask so boxes of the chosen color and all filled boxes are clear and every
    /// other box is dimmed at 0.7 alpha; with no selection the mask is hidden. selectedColor
    /// changes only at the end, so ButtonPressEffect still sees the previous selection.
    /// </summary>
    IEnumerator SwitchColor(int boxNumber)
    {
        ButtonPressEffect(boxNumber);

        // Waits for the frame's end before the 300 × 300 × 16 texel pass.
        yield return new WaitForEndOfFrame();

        mask.enabled = boxNumber > 0 ? true : false;
        for (int i = 0; i < IMAGE_PIXELS; i++)
        {
            for (int j = 0; j < IMAGE_PIXELS; j++)
            {
                for (int m = 0; m < MASK_UNIT; m++)
                {
                    for (int n = 0; n < MASK_UNIT; n++)
                    {
                        mask.sprite.texture.SetPixel(i * MASK_UNIT + m, j * MASK_UNIT + n, (boxNo[i, j] == boxNumber || boxNo[i, j] < 0) ? new Color(255, 255, 255, 0) : new Color(255, 255, 255, 0.7f));
                    }
                }
            }
        }

        // With fewer than 50 boxes left, every remaining box of the color gets a pixel effect to
        // make it easy to find.
        if (boxNumber > 0 && numbers[boxNumber - 1].totalBoxes - numbers[boxNumber - 1].filledBoxes < 50)
        {
            for (int m = 0; m < PORTION_DIVS; m++)
            {
                for (int n = 0; n < PORTION_DIVS; n++)
                {
                    for (int p = 0; p < PORTION_SIZE; p++)
                    {
                        for (int q = 0; q < PORTION_SIZE; q++)
                        {
                            // Box coordinates from portion index and offset, e.g. portion 2,
                            // offset 7 gives box 47.
                            int i = m * PORTION_SIZE + p;
                            int j = n * PORTION_SIZE + q;
                            if (boxNo[i, j] == boxNumber)
                            {
                                PixelAnimation(i, j, Game.o.GetPixel(i, j));
                            }
                        }
                    }
                }
            }
        }

        mask.sprite.texture.Apply();
        selectedColor = boxNumber;
    }

    /// <summary>
    /// With highlight set, it only plays the click and restarts "Pressed". Otherwise the previous
    /// selection's button is set back and the new one pressed.
    /// </summary>
    public void ButtonPressEffect(int boxNumber, bool highlight = false)
    {
        if (highlight)
        {
            AudioSource.PlayClipAtPoint(Resources.Load<AudioClip>("Sounds/Click"), Vector3.zero);
            Animator anim = GameUi.o.colorContents.GetChild(boxNumber - 1).GetComponent<Animator>();
            anim.Rebind();
            anim.Play("Pressed");

            return;
        }

        // When called from SwitchColor, selectedColor still holds the old selection, so that
        // button is released before the new one is pressed; child 0 is an Image and child 2 the
        // label Text.
        if (selectedColor > 0)
        {
            Effects currBtn = GameUi.o.colorContents.GetChild(selectedColor - 1).GetComponent<Effects>();
            currBtn.ButtonSpriteUnpressed(currBtn.transform.GetComponent<Image>());
            currBtn.ButtonSpriteUnpressed(currBtn.transform.GetChild(0).GetComponent<Image>());
            currBtn.ButtonFontRegular(currBtn.transform.GetChild(2).GetComponent<Text>());

        }
        if (boxNumber > 0)
        {
            Effects newBtn = GameUi.o.colorContents.GetChild(boxNumber - 1).GetComponent<Effects>();
            newBtn.ButtonSpritePressed(newBtn.transform.GetComponent<Image>());
            newBtn.ButtonSpritePressed(newBtn.transform.GetChild(0).GetComponent<Image>());
            newBtn.ButtonFontBold(newBtn.transform.GetChild(2).GetComponent<Text>());

        }
    }

    /// <summary>
    /// Fills one box's 25×25 texel block. m and n are box coordinates inside the portion (0–19), so
    /// box 7 covers texels 175–199. Nothing is uploaded until a later texture Apply.
    /// </summary>
    private void ColorPlain(Sprite sprite, Color color, int m, int n) // m,n = 0 .. PORTION_SIZE ASUMING CORE PORTION
    {
        m *= BOX_SIZE;
        n *= BOX_SIZE;

        for (int x = 0; x < BOX_SIZE; x++)
        {
            for (int y = 0; y < BOX_SIZE; y++)
            {
                sprite.texture.SetPixel(m + x, n + y, color);
            }
        }
    }

    /// <summary>
    /// Draws an unfilled box: a one-texel black border, the interior in color, then the letter for
    /// boxNumber.
    /// </summary>
    private void ColorWithNumber(Sprite sprite, Color color, int boxNumber, int m, int n)
    {
        m *= BOX_SIZE;
        n *= BOX_SIZE;

        // Draw a borders
        for (int i = 0; i < BOX_SIZE; i++)
        {
            sprite.texture.SetPixel(m + i, n, Color.black);
        }

        for (int i = 0; i < BOX_SIZE; i++)
        {
            sprite.texture.SetPixel(m + i, n + BOX_SIZE - 1, Color.black);
        }

        for (int i = 0; i < BOX_SIZE; i++)
        {
            sprite.texture.SetPixel(m, n + i, Color.black);
        }

        for (int i = 0; i < BOX_SIZE; i++)
        {
            sprite.texture.SetPixel(m + BOX_SIZE - 1, n + i, Color.black);
        }

        int height = 3;
        int width = 3;
        // The interior leaves out the border row and column on each side, texels 1 to 23.
        for (int i = 1; i < BOX_SIZE - 1; i++)
        {
            height = 3;
            for (int j = 1; j < BOX_SIZE - 1; j++)
            {
                sprite.texture.SetPixel(m + i, n + j, (height > 4 && width > 4) ? Color.black : color);
            }
        }

        // 97 is 'a', so color 1 prints 'a' and color 2 prints 'b'.
        Number.PrintAlphabet(sprite, BOX_SIZE, m, n, (char)(97 + (boxNumber - 1)));
    }

    /// <summary>
    /// Redraws every portion from boxNo; resetAll makes each portion upload even when nothing in it
    /// changed.
    /// </summary>
    public void Reset(bool resetAll = false)
    {
        for (int i = 0; i < PORTION_DIVS; i++)
        {
            for (int j = 0; j < PORTION_DIVS; j++)
            {
                ResetPortion(i, j, resetAll);
            }
        }
    }

    /// <summary>
    /// Redraws one portion from boxNo: unfilled boxes gray with their letter, filled boxes in
    /// source color, white boxes in white. Apply runs when a box was drawn gray or colored, or when
    /// dirty was passed as true; repainting white boxes alone does not set it.
    /// </summary>
    public void ResetPortion(int x, int y, bool dirty = false)
    {
        Color pixelColor = Color.white;
        for (int i = 0; i < PORTION_SIZE; i++)
        {
            for (int j = 0; j < PORTION_SIZE; j++)
            {
                int m = x * PORTION_SIZE + i;
                int n = y * PORTION_SIZE + j;
                if (boxNo[m, n] > 0)
                {
                    pixelColor = Graphic.ToGray(Game.o.GetPixel(m, n));
                    ColorWithNumber(portions[x, y], pixelColor, boxNo[m, n], i % PORTION_SIZE, j % PORTION_SIZE);
                    dirty = true;
                }
                else if (boxNo[m, n] < 0)
                {
                    int x1 = i % PORTION_SIZE;
                    int y1 = j % PORTION_SIZE;
                    pixelColor = Game.o.GetPixel(m, n);
                    // Compares only the box's bottom-left texel with the source color.
                    if (portions[x, y].texture.GetPixel(x1 * BOX_SIZE, y1 * BOX_SIZE) != pixelColor) // Don't colorize already colored pixel 
                    {
                        ColorPlain(portions[x, y], pixelColor, x1, y1);
                        dirty = true;
                    }
                }
                else
                {
                    ColorPlain(portions[x, y], Color.white, i % PORTION_SIZE, j % PORTION_SIZE);
                }
            }
        }

        if (dirty)
        {
            portions[x, y].texture.Apply();
        }
    }

    /// <summary>
    /// Turns every non-white box white across the picture; white boxes are not touched.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < PORTION_DIVS; i++)
        {
            for (int j = 0; j < PORTION_DIVS; j++)
            {
                ClearPortion(i, j);
            }
        }
    }

    /// <summary>
    /// Whitens the non-white boxes of one portion and uploads it only if any were repainted.
    /// </summary>
    public void ClearPortion(int x, int y)
    {
        bool dirty = false;
        for (int i = 0; i < PORTION_SIZE; i++)
        {
            for (int j = 0; j < PORTION_SIZE; j++)
            {
                if (boxNo[x * PORTION_SIZE + i, y * PORTION_SIZE + j] != 0)
                {
                    ColorPlain(portions[x, y], Color.white, i % PORTION_SIZE, j % PORTION_SIZE);
                    dirty = true;
                }
            }
        }

        if (dirty)
        {
            portions[x, y].texture.Apply();
        }

    }

    /// <summary>
    /// Sets Clamp wrapping, so sampling at an edge does not pull texels from the opposite edge, and
    /// uploads every portion.
    /// </summary>
    public void Apply()
    {
        for (int i = 0; i < PORTION_DIVS; i++)
        {
            for (int j = 0; j < PORTION_DIVS; j++)
            {
                portions[i, j].texture.wrapMode = TextureWrapMode.Clamp;
                portions[i, j].texture.Apply();
            }
        }
    }

    /// <summary>
    /// Spawns a Pixel prefab at the box's world point, tinted with pixelColor and scaled to 3/300
    /// of the picture's scale, i.e. three boxes wide.
    /// </summary>
    public void PixelAnimation(int boxNo_X, int boxNo_Y, Color pixelColor)
    {
        Vector2 pos = Maths.ImageToWorldPoint(boxNo_X, boxNo_Y, transform.position, SCREEN_SIZE.x * transform.localScale.x, Picture.IMAGE_PIXELS);
        Transform pixelObj = ((GameObject)Instantiate(Resources.Load("Prefabs/Pixel"), pos, Quaternion.identity)).transform;
        pixelObj.GetComponent<SpriteRenderer>().color = pixelColor;
        pixelObj.localScale = transform.localScale / Picture.IMAGE_PIXELS * 3f;
    }

    /// <summary>
    /// Debug dump: one line per x with the boxNo values joined without separators, signs included,
    /// then the category, picture and IMAGE_SIZE.
    /// </summary>
    public override string ToString()
    {
        string content = string.Empty;
        for (int i = 0; i < IMAGE_PIXELS; i++)
        {
            for (int j = 0; j < IMAGE_PIXELS; j++)
            {
                content += boxNo[i, j];
            }
            content += "\n";
        }

        content += "\n" + Game.categoryNo + "," + Game.pictureNo + " Image Size " + IMAGE_SIZE;

        return content;
    }
}
