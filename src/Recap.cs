/*
 * Replays a picture's stroke history as an animation. Load reads the ",x,y,color" history from
 * PlayerPrefs, and Picture.ColorBoxes appends to it as the user fills. UI_Open blanks the picture
 * portion by portion and then Play starts Update, which redraws strokes with state 3 at a rate set
 * by the audio level. UI_Close stops playback and restores the current progress through
 * ResetPortion.
 */
using UnityEngine;
using UnityEngine.UI;

public class Recap : MonoBehaviour
{
    /// <summary>
    /// Comma-separated x, y, color triples with a leading comma.
    /// </summary>
    public string coloringOrder;
    [SerializeField] GameObject recapPanel;

    /// <summary>
    /// 0 idle, 1 replays every stroke, 2 skips strokes off screen.
    /// </summary>
    private int state;
    /// <summary>
    /// Index in co of the next stroke's x.
    /// </summary>
    private int i = 1;
    private string[] co;

    private Transform picture;
    private Vector2 SCREEN_EXTENT;

    public static Recap o;

    void Awake()
    {
        o = this;
    }

    public void Load()
    {
        coloringOrder = PlayerPrefs.GetString(Game.categoryNo + "-" + Game.pictureNo + "coloringorder", string.Empty);
        picture = Picture.o.transform;
        // Half the view, enlarged by 10% so strokes just past the edge still play.
        SCREEN_EXTENT = new Vector2(Picture.SCREEN_SIZE.x, Picture.SCREEN_SIZE.y) / 2 * 1.1f;
    }

    public void Update()
    {
        if (state > 0)
        {
            int k = i;
            // The per-frame budget follows loudness in steps of 3 entries, one stroke each: an
            // output of 0.35 gives 12, four strokes; mute gives two; below 0.03 none.
            k += Game.mute ? 6 : (Audio.output >= 0.53f ? 18 : (Audio.output >= 0.43f ? 15 : (Audio.output >= 0.33f ? 12 : (Audio.output >= 0.23f ? 9 : (Audio.output >= 0.13f ? 6 : (Audio.output >= 0.03f ? 3 : 0))))));

            while (i < k && i + 1 < co.Length)
            {
                if (state == 2)
                {
                    Vector2 containerPosition = Maths.ImageToWorldPoint(int.Parse(co[i]), int.Parse(co[i + 1]), picture.position, Picture.SCREEN_SIZE.x * picture.localScale.x, Picture.IMAGE_PIXELS);
                    // Skipped off-screen strokes also raise k, so they do not use up the frame's
                    // budget.
                    while (Mathf.Abs(containerPosition.x) >= SCREEN_EXTENT.x || Mathf.Abs(containerPosition.y) >= SCREEN_EXTENT.y)
                    {
                        i += 3;
                        k += 3;

                        if (i >= co.Length)
                        {
                            break;
                        }
                        else
                        {
                            containerPosition = Maths.ImageToWorldPoint(int.Parse(co[i]), int.Parse(co[i + 1]), picture.position, Picture.SCREEN_SIZE.x * picture.localScale.x, Picture.IMAGE_PIXELS);
                        }
                    }

                    if (i >= co.Length)
                    {
                        break;
                    }
                }

                // State 3 only redraws: no counters change and nothing is added to the history.
                Picture.o.ColorBoxes(int.Parse(co[i]), int.Parse(co[i + 1]), int.Parse(co[i + 2]), 3);
                i += 3;
            }

            // Once the history is used up, playback stops and the audio fades out.
            if (i >= co.Length)
            {
                state = 0;
                Game.o.FadeAudio(0f);
            }
        }
    }

    public void UI_Open()
    {
        Game.o.FadeAudio(0.2f);
        Inpute.o.enabled = false;
        Picture.o.enabled = false;
        GameUi.o.GetComponent<GraphicRaycaster>().enabled = false;

        // Clears the portions in random order, then the completion callback starts playback and
        // shows the recap panel.
        StartCoroutine(Transitions.BoxRandom((int x, int y) => { Picture.o.ClearPortion(x, y); }, (bool flag) =>
        {
            Play();
            recapPanel.SetActive(true);
            GameUi.o.gamePlayPanel.SetActive(false);
            GameUi.o.GetComponent<GraphicRaycaster>().enabled = true;
        }));
        NotificationUI.o.FeedbackCounterCheckPoint();
        Database.o.recapViewed++;
    }

    void Play()
    {
        i = 1;
        this.enabled = true;
        Game.o.FadeAudio(1f);

        co = this.coloringOrder.Split(new char[] { ',' });
        // Near minimum zoom the whole picture is visible, so every stroke plays (state 1);
        // otherwise off-screen strokes are skipped (state 2).
        state = Picture.o.transform.localScale.x < Inpute.o.minZoom + 0.1f ? 1 : 2;
    }

    public void UI_Close()
    {
        this.enabled = false;
        Game.o.FadeAudio(0.2f);
        Inpute.o.enabled = true;
        Picture.o.enabled = true;
        recapPanel.SetActive(false);
        GameUi.o.gamePlayPanel.SetActive(true);
        GameUi.o.GetComponent<GraphicRaycaster>().enabled = false;

        // Redraws each portion from boxNo to bring back the current progress.
        StartCoroutine(Transitions.BoxRandom((int x, int y) => { Picture.o.ResetPortion(x, y); }, (bool flag) =>
        {
            Game.o.FadeAudio(0f);
            GameUi.o.GetComponent<GraphicRaycaster>().enabled = true;
        }));
    }
}
