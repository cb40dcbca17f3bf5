using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests : GameTest
{
    // Black (colour 1, tile #0) boxes: the two eyes of the cat.
    const int Ax = 104, Bx = 194, Ey = 140;

    /// <summary>
    /// Side of the picture in boxes; boxNo is N by N and indexed [column, row].
    /// </summary>
    static int N => Picture.IMAGE_PIXELS;

    /// <summary>
    /// Screen point of the centre of box (i, j) in the 1080-wide reference frame, with y offset by
    /// 420. With N = 150, box (60, 102) lies at 435.6, 1158.
    /// </summary>
    static string At(int i, int j)
    {
        // Invariant keeps a decimal point, since the touch command separates x and y by a comma.
        return FormattableString.Invariant($"{(i + 0.5f) * 1080 / N},{420 + (j + 0.5f) * 1080 / N}");
    }

    static string Tile(int k)
    {
        return "Canvas/GamePlay/Colors/Content/#" + k;
    }

    static string Remaining => Find<Text>("Canvas/GamePlay/Remaining").text;

    /// <summary>
    /// The history is a run of ",column,row,colour" triples, one per touch.
    /// </summary>
    static string History => Recap.o.coloringOrder;

    static int Triples(string history)
    {
        // The leading comma adds an empty first piece, which the integer division drops:
        // ",5,5,1,6,5,1" gives 7 pieces, and 7 / 3 = 2.
        return history.Split(',').Length / 3;
    }

    // Boxes within the shape's reach (11 x 11) of (x, y) whose number is v.
    static int Near(int x, int y, int v)
    {
        int n = 0;
        // Indexes are not bounds-checked, so x and y must lie at least 5 boxes inside the picture.
        for (int i = x - 5; i <= x + 5; i++)
            for (int j = y - 5; j <= y + 5; j++)
                n += Picture.o.boxNo[i, j] == v ? 1 : 0;
        return n;
    }

    static int Count(Func<int, bool> match)
    {
        // Cast flattens the 2D array. A positive number is a box still to paint, and a negative
        // one is painted with that colour. Zero is never counted as a colour.
        return Picture.o.boxNo.Cast<int>().Count(match);
    }

    static bool Close(Color a, Color b)
    {
        // Alpha is ignored, so only the summed RGB difference decides.
        return Math.Abs(a.r - b.r) + Math.Abs(a.g - b.g) + Math.Abs(a.b - b.b) < 0.02f;
    }

    // Free: the user bought everything, so no colour needs an ad.
    void Open(bool free = false)
    {
        Start();
        if (free)
            Do("call Database.purchased true");
        OpenGame();
    }

    // Black selected, then one-frame strokes on eye A and eye B.
    void TwoStrokes()
    {
        Open();
        Do("tap " + Tile(0));
        // Each touch is its own stroke, so two triples are left in the history.
        Do("touch " + At(Ax, Ey));
        Do("touch " + At(Bx, Ey));
    }

    // A saved history with a fill on every box, then the picture opened in a new session.
    void ReopenFinished()
    {
        StringBuilder h = new StringBuilder();
        for (int i = 0; i < N; i++)
            for (int j = 0; j < N; j++)
                if (Picture.o.boxNo[i, j] != 0)
                    h.Append(FormattableString.Invariant($",{i},{j},{Math.Abs(Picture.o.boxNo[i, j])}"));
        // This is the key that UndoneStrokeStaysUndoneAfterReopen reads back after OpenGame.
        PlayerPrefs.SetString("4-0coloringorder", h.ToString());
        // Restart drops the live picture, so the next OpenGame rebuilds it from this key.
        Restart();
        OpenGame();
    }

    [Fact]
    public void LoadPicture()
    {
        Start();
        Do("tap Canvas/Menu/Categories/Content/#1/Strip/#0");
        Do("tap Canvas/Picture/Start");
        Do("wait 3");
        Assert.True(Game.o.audio.isPlaying && Game.o.audio.volume > 0);
        Assert.Same(Game.o.clips[Game.o.clipNo], Game.o.audio.clip);
        Do("wait 5");
        Picture p = Picture.o;
        Assert.Equal(5, p.numbers.Count);
        for (int k = 0; k < 5; k++)
        {
            // Tile k holds colour k + 1 and carries the letters a to e.
            Assert.Equal(((char)('a' + k)).ToString(), Find<Text>(Tile(k) + "/Letter").text);
            Assert.Equal(p.numbers[k].totalBoxes, Count(v => v == k + 1));
        }
        // With nothing selected, Remaining counts every unpainted box.
        Assert.Equal(Count(v => v > 0).ToString(), Remaining);
        Assert.True(Active("Canvas/Tutorial") && Inpute.o.enabled);
        Assert.False(Active("Canvas/Recap"));

        ReopenFinished();
        Assert.Equal(0, Count(v => v > 0));
        Assert.Equal("0", Remaining);
        Assert.Equal(1f, Find<Image>("Canvas/GamePlay/Bar/Fill").fillAmount);
        Assert.All(Enumerable.Range(0, 5), k => Assert.True(Host.Find(Tile(k) + "/Tick").gameObject.activeSelf));
        Assert.True(Active("Canvas/Recap"));
        Assert.False(Active("Canvas/GamePlay"));
        // The recap opens after the opening transition, so its replay goes on, with input off.
        string at = Do("call Recap.i");
        Do("wait 1");
        Assert.NotEqual(at, Do("call Recap.i"));
        Assert.False(Inpute.o.enabled);
    }

    [Fact]
    public void SelectColour()
    {
        Open(true);
        Func<int> pixels = () => Engine.Roots.Count(g => g.name == "Pixel(Clone)");
        Do("tap " + Tile(0));
        // selectedColor is 1-based: tile 0 selects colour 1.
        Assert.Equal(1, Picture.o.selectedColor);
        Assert.Equal(Picture.o.numbers[0].totalBoxes.ToString(), Remaining);
        Assert.Equal("RoundBtnPress2", Find<Image>(Tile(0) + "/Fill").sprite.name);
        Assert.True(Picture.o.mask.enabled && Active("Canvas/GamePlay/Selected"));
        Texture2D mask = Picture.o.mask.sprite.texture;
        // The mask has 4 texels per box. Boxes of the selected colour are clear, and the others
        // are dimmed to alpha 0.7.
        Assert.Equal(0f, mask.GetPixel(Ax * 4, Ey * 4).a);
        Assert.Equal(0.7f, mask.GetPixel(152 * 4, 97 * 4).a, 2);
        Assert.Equal(0, pixels());

        // Touching an unpainted box of another colour switches the selection to that colour. It
        // adds one Pixel clone per box of that colour.
        Do("touch " + At(152, 97));
        Assert.Equal(5, Picture.o.selectedColor);
        Assert.Equal(Picture.o.numbers[4].totalBoxes.ToString(), Remaining);
        Assert.Equal(Count(v => v == 5), pixels());
        Assert.Equal("RoundBtnPress2", Find<Image>(Tile(4)).sprite.name);
        Assert.Equal("RoundBtn", Find<Image>(Tile(0)).sprite.name);

        // Tapping the selected tile again clears the selection, so Remaining goes back to all
        // unpainted boxes.
        Do("tap " + Tile(4));
        Assert.True(Picture.o.selectedColor <= 0 && !Picture.o.mask.enabled && Active("Canvas/GamePlay/Move"));
        Assert.Equal(Count(v => v > 0).ToString(), Remaining);
    }

    [Fact]
    public void Paint()
    {
        Open(true);
        Do("tap " + Tile(2));
        int total = Picture.o.totalBoxes, orange = Picture.o.numbers[2].totalBoxes;
        // One command with six points leaves six triples.
        Do("touch " + string.Join(" ", new[] { 60, 75, 90, 105, 120, 135 }.Select(i => At(i, 102))));
        int filled = Count(v => v == -3);
        Assert.True(Picture.o.boxNo[60, 102] < 0 && filled > 421);
        Assert.Equal(filled, Picture.o.filledBoxes);
        Assert.Equal((orange - filled).ToString(), Remaining);
        // The percentage is truncated first: 450 filled of 9000 gives 45000 / 9000 = 5, so 0.05.
        Assert.Equal((100 * filled) / total / 100f, Find<Image>("Canvas/GamePlay/Bar/Fill").fillAmount);
        Assert.Equal((100 * filled) / orange / 100f, Find<Image>(Tile(2) + "/Fill").fillAmount);
        Assert.Equal(6, Triples(History));
        Assert.False(Active(Tile(2) + "/Tick"));

        Do("tap " + Tile(4));
        // One touch on colour 5 paints all of it. The last triple keeps the positive colour
        // number.
        Do("touch " + At(152, 97));
        Assert.Equal(0, Count(v => v == 5));
        Assert.Equal("0", Remaining);
        Assert.True(Active(Tile(4) + "/Tick") && !Active(Tile(4) + "/Letter"));
        Assert.EndsWith(",152,97,5", History);
    }

    [Fact]
    public void MoveAndZoom()
    {
        Open();
        Transform picture = Picture.o.transform;
        // unit turns 1080-wide reference pixels into world units, so the 200-pixel drag moves the
        // picture 200 units.
        float unit = Picture.SCREEN_SIZE.x / 1080;
        Do("touch 500,960 600,960 700,960");
        Do("wait 1");
        Assert.Equal(200 * unit, picture.position.x, 3);
        Assert.Equal(0f, picture.position.y, 3);

        // This is the farthest x the picture may rest at. It grows with the image extent at the
        // current scale, less 10% of the screen.
        float Bound() => Picture.SCREEN_EXTENT.x - Picture.SCREEN_SIZE.x * 0.1f + Picture.IMAGE_EXTENT * picture.localScale.x;
        // The 1000-pixel drag overshoots, and after a second the picture springs back to Bound.
        Do("touch 40,960 1040,960 1040,961");
        Do("wait 1");
        Assert.Equal(Bound(), picture.position.x, 3);

        // One finger stays at 540,1000 while the other closes from 1040,1900 to 560,1000. The
        // scale dips under 1, then returns to 1.
        Do("touch 540,1000;1040,1900 540,1000;560,1000");
        Assert.True(picture.localScale.x < 1);
        Do("wait 2");
        Assert.InRange(picture.localScale.x, 0.999f, 1.001f);

        // 45 pinches out push the scale past 9 and the picture beyond Bound. Both settle back
        // within 3 s, so 9 is the largest resting scale.
        for (int k = 0; k < 45; k++)
            Do("touch 540,960;560,960 540,960;1080,1920");
        Assert.True(picture.localScale.x > 9 && picture.position.x > Bound());
        Do("wait 3");
        Assert.InRange(picture.localScale.x, 9f, 9.001f);
        Assert.InRange(picture.position.x, 0, Bound());
    }

    [Fact]
    public void Undo()
    {
        TwoStrokes();
        int a = Near(Ax, Ey, -1), b = Near(Bx, Ey, -1), left = Near(Bx, Ey, 1);
        Do("tap Canvas/GamePlay/Undo");
        Assert.Equal(0, Near(Bx, Ey, -1));
        // Undo turns B's painted boxes back into unpainted colour 1 and leaves A alone.
        Assert.Equal(left + b, Near(Bx, Ey, 1));
        Assert.Equal(a, Near(Ax, Ey, -1));
        Assert.Equal((Picture.o.numbers[0].totalBoxes - a).ToString(), Remaining);
        Assert.Equal($",{Ax},{Ey},1", History);
    }

    [Fact]
    public void UndoneStrokeStaysUndoneAfterReopen()
    {
        TwoStrokes();
        int before = Triples(History), a = Near(Ax, Ey, -1);
        Do("tap Canvas/GamePlay/Undo");
        // Back saves on the way to the menu. The 7 s wait lets scene 0 load before reopening.
        Do("tap Canvas/GamePlay/Back");
        Do("wait 7");
        OpenGame();
        Assert.Equal(0, Near(Bx, Ey, -1));
        Assert.Equal(a, Near(Ax, Ey, -1));
        // The saved history holds one triple fewer, so undo is written back and not only shown.
        Assert.Equal(before - 1, Triples(PlayerPrefs.GetString("4-0coloringorder")));
    }

    [Fact]
    public void AdColours()
    {
        Open();
        int n = Picture.o.numbers.Count;
        int[] ads = Enumerable.Range(0, 4).Select(i => PlayerPrefs.GetInt("4-0colorAdNo" + i)).ToArray();
        // Ad colour i lies in quarter i of the colour list. With n = 5 the ranges are [0,1],
        // [2,2], [3,3] and [4,4].
        for (int i = 0; i < 4; i++)
            Assert.InRange(ads[i], (int)Math.Ceiling(i * n / 4.0), (int)Math.Ceiling((i + 1) * n / 4.0) - 1);
        for (int k = 0; k < n; k++)
            Assert.Equal(ads.Contains(k), Active(Tile(k) + "/AdMark"));

        // Colour 5 is an ad colour, so touching its box selects nothing.
        Do("touch " + At(152, 97));
        Assert.True(Picture.o.selectedColor <= 0);
        Func<int> shown = () => AdManager.o.customAd.ads.Sum(ad => PlayerPrefs.GetInt("CustomAdShown" + ad.id));
        int before = shown();
        // The first tap shows a custom ad and unlocks the colour. Only a second tap, after the ad
        // is closed, selects it.
        Do("tap " + Tile(4));
        Assert.True(Active("AdManager/Panel"));
        Assert.Equal(before + 1, shown());
        Assert.Equal(-111, PlayerPrefs.GetInt("4-0colorAdNo3"));
        Assert.False(Active(Tile(4) + "/AdMark"));
        Assert.True(Picture.o.selectedColor <= 0);
        Do("tap AdManager/Panel/Close");
        Do("tap " + Tile(4));
        Assert.Equal(5, Picture.o.selectedColor);
    }

    [Fact]
    public void MusicAndSound()
    {
        Open();
        const string list = "Canvas/MusicList/Scroll/Content/Music";
        // k is the next of three tracks, never the current one.
        int old = Game.o.clipNo, k = (old + 1) % 3;
        Do("tap Canvas/GamePlay/Music");
        Assert.True(Active("Canvas/MusicList"));
        Do("tap " + list + k);
        Assert.False(Active("Canvas/MusicList"));
        Assert.True(Host.Find(list + k + "/On").gameObject.activeSelf && !Host.Find(list + old + "/On").gameObject.activeSelf);
        // The choice is stored per picture under 4-0audio and survives the restart below.
        Assert.Equal(k, PlayerPrefs.GetInt("4-0audio"));
        Assert.Same(Game.o.clips[k], Game.o.audio.clip);

        Do("call Game.FadeAudio 0.6");
        Do("wait 1");
        // After 1 s the volume is at most 0.05 above the fade target.
        Assert.InRange(Game.o.audio.volume, 0.6f, 0.65f);
        Assert.True(Audio.GetRMS() > 0 && Audio.output > 0);
        Do("tap Canvas/GamePlay/Sound");
        // Mute brings the output RMS to 0 and turns both icons off. Unmute turns the music icon
        // back on.
        Assert.True(Game.mute && Game.o.audio.mute);
        Assert.Equal(0f, Audio.GetRMS());
        Assert.Equal("MusicOff", Find<Image>("Canvas/GamePlay/Music").sprite.name);
        Assert.Equal("SoundOff", Find<Image>("Canvas/GamePlay/Sound").sprite.name);
        Do("tap Canvas/GamePlay/Sound");
        Assert.Equal("MusicOn", Find<Image>("Canvas/GamePlay/Music").sprite.name);

        Restart();
        OpenGame();
        Assert.Equal(k, Game.o.clipNo);
        Assert.True(Host.Find(list + k + "/On").gameObject.activeSelf);
    }

    static Color Texel(int i, int j)
    {
        int s = Picture.PORTION_SIZE, b = Picture.BOX_SIZE;
        // Each portion is s boxes per side, and each box is b texels. The +2 samples inside the
        // box, away from its edge. With s = 25, box 60 is in portion 2 at texel 10 * b + 2.
        return Picture.portions[i / s, j / s].texture.GetPixel(i % s * b + 2, j % s * b + 2);
    }

    [Fact]
    public void RecapReplaysHistory()
    {
        TwoStrokes();
        Do("call Recap.UI_Open");
        // The recap turns input off at once and hides the game once it is open.
        Assert.False(Inpute.o.enabled);
        Do("wait 4");
        Assert.True(Active("Canvas/Recap") && !Active("Canvas/GamePlay"));
        Assert.Equal("0", Do("call Recap.state").Trim());
        Assert.True(Close(Game.o.GetPixel(Ax, Ey), Texel(Ax, Ey)) && Close(Game.o.GetPixel(Bx, Ey), Texel(Bx, Ey)));
        // While the recap is open, unpainted boxes in the portions are white.
        Assert.Equal(Color.white, Texel(60, 102));
        Do("tap Canvas/Recap/Close");
        Do("wait 3");
        Assert.True(Inpute.o.enabled && !Active("Canvas/Recap") && Active("Canvas/GamePlay"));
        // After closing, unpainted boxes are grey copies of the colour picture again, and painted
        // ones keep their colour.
        Assert.True(Close(Graphic.ToGray(Game.o.GetPixel(60, 102)), Texel(60, 102)));
        Assert.True(Close(Game.o.GetPixel(Ax, Ey), Texel(Ax, Ey)));
    }

    [Fact]
    public void SaveProgress()
    {
        Open(true);
        Do("tap " + Tile(2));
        Do("touch " + At(60, 102));
        // Pausing saves the picture file, progress, history and the Coloring list.
        Do("pause");
        // Orange boxes: (60, 102) filled, (90, 102) not.
        Texture2D working = Graphic.LoadTexture(DataFile("4-0.png"));
        Assert.True(Close(Game.o.GetPixel(60, 102), working.GetPixel(60, 102)));
        // The saved file keeps painted boxes in colour and the rest in grey.
        Assert.True(Close(Graphic.ToGrayScale(Game.o.GetPixel(90, 102)), working.GetPixel(90, 102)));
        Assert.False(Close(Game.o.GetPixel(90, 102), working.GetPixel(90, 102)));
        // Progress is a percentage of all boxes, not a fraction.
        Assert.Equal(100f * Picture.o.filledBoxes / Picture.o.totalBoxes, PlayerPrefs.GetFloat("4-0progress"));
        Assert.Equal(History, PlayerPrefs.GetString("4-0coloringorder"));
        // categories[2] is the Coloring list and categories[3] is Completed, matching the library
        // rows in MenuTests.
        Assert.Contains(new Vector2Int(4, 0), Database.o.categories[2].indexes);
        Assert.Equal(1, PlayerPrefs.GetInt("2PicturesCount"));

        ReopenFinished();
        Do("pause");
        Assert.Equal(100f, PlayerPrefs.GetFloat("4-0progress"));
        Assert.DoesNotContain(new Vector2Int(4, 0), Database.o.categories[2].indexes);
        Assert.Contains(new Vector2Int(4, 0), Database.o.categories[3].indexes);
    }

    [Fact]
    public void BackToMenu()
    {
        Open();
        Do("tap " + Tile(0));
        Do("touch " + At(Ax, Ey));
        string history = History;
        Do("tap Canvas/GamePlay/Back");
        // Back hides the game at once, and scene 0 is loaded within 7 s.
        Assert.False(Active("Canvas/GamePlay"));
        Do("wait 7");
        Assert.Equal(0, Application.loadedLevel);
        Assert.Equal(history, PlayerPrefs.GetString("4-0coloringorder"));
        Assert.Equal("Animals", Find<Text>("Canvas/Menu/Categories/Content/#1/Title").text);
        Do("tap Canvas/Menu/TopBar/Library");
        Do("wait 2");
        Assert.Equal("Coloring", Find<Text>("Canvas/Menu/Categories/Content/#3/Title").text);
        Assert.True(Active("Canvas/Menu/Categories/Content/#3/Strip/#0"));
    }

    [Fact]
    public void Tutorial()
    {
        Open();
        const string info = "Canvas/Tutorial/Box/Info", next = "Canvas/Tutorial/Box/Next";
        Assert.StartsWith("Welcome", Find<Text>(info).text);
        Do("tap " + next);
        Do("wait 1");
        Assert.Equal("Choose a colour", Find<Text>(info).text);
        Assert.True(Active("Canvas/Tutorial/Pointer") && !Active(next));
        // Each tutorial step is saved under TutorialStep. Once it reaches 3, the next start
        // creates no Tutorial object.
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialStep"));
        Do("tap " + Tile(0));
        Do("wait 3");
        Assert.StartsWith("Now touch", Find<Text>(info).text);
        Assert.Equal("Best of Luck", Find<Text>(next + "/Label").text);
        Assert.False(Active("Canvas/Tutorial/Pointer"));
        Do("tap " + next);
        Assert.Equal(3, PlayerPrefs.GetInt("TutorialStep"));
        Restart();
        OpenGame();
        Transform canvas = Host.Find("Canvas");
        Assert.DoesNotContain("Tutorial", Enumerable.Range(0, canvas.childCount).Select(k => canvas.GetChild(k).name));
    }

    [Fact]
    public void LogConsole()
    {
        Start();
        Debug.Log("note one");
        Debug.LogWarning("note two");
        Do("wait 0.2");
        string ui = Do("call Log.logText");
        // Each entry reads "o - message, , type" after a newline.
        Assert.Contains("\no - note one, , Log", ui);
        Assert.Contains("\no - note two, , Warning", ui);
        Assert.Equal(Color.black, GUI.color);
        // The touch at 75,1895 clears the log, and the one at 175,1895 switches the GUI colour
        // from black to white.
        Do("touch 75,1895");
        Assert.DoesNotContain("note one", Do("call Log.logText"));
        Do("touch 175,1895");
        Assert.Equal(Color.white, GUI.color);
    }

    [Fact]
    public void Spinner()
    {
        Open();
        Do("tap Canvas/GamePlay/Back");
        for (int k = 0; k < 100 && !Active("Canvas/Loading"); k++)
            Do("wait 0.1");
        Transform icon = Host.Find("Canvas/Loading/Icon");
        // For a turn about z only, the angle is 2 atan2(z, w), here in degrees.
        Func<double> angle = () => 2 * Math.Atan2(icon.localRotation.z, icon.localRotation.w) * 180 / Math.PI;
        double a0 = angle();
        Do("wait 0.5");
        // IEEERemainder wraps the difference into -180..180, so the icon turns -90 degrees every
        // half second.
        Assert.Equal(-90, Math.IEEERemainder(angle() - a0, 360), 1);
    }

    [Fact]
    public void WebCalls()
    {
        Start();
        int id = Database.o.id;
        Assert.True(Server.Devices.ContainsKey(id));
        string players = Do("call Web.GetData");
        Assert.StartsWith("callback [", players);
        Assert.EndsWith("], True", players.Trim());
        // An id in both server tables counts as one player.
        Assert.Equal(Server.Devices.Keys.Union(Server.Stats.Keys).Count(), players.Split("{id=").Length - 1);
        Assert.Contains($"{{id={id}, position=", players);
        Assert.Contains("countryCode=ie}", players);
        Do("call Web.DeleteInfo");
        Do("wait 0.5");
        Assert.False(Server.Devices.ContainsKey(id));
        // No players: the callback still answers, with an empty list.
        Server.Stats.Clear();
        Server.Devices.Clear();
        Assert.Equal("callback [], True", Do("call Web.GetData").Trim());
        Sprite image = null;
        MainUI.o.StartCoroutine(Web.DownloadImage(Web.ImagesFolder + "4-2.jpg", sprite => image = sprite));
        Do("wait 0.1");
        // The downloaded sprite is as wide as the server's file.
        Assert.Equal(Graphic.LoadTexture(Path.Combine(Server.DataFolder, "projects", "colorbynumber", "pictures", "4-2.jpg")).width, image.texture.width);
    }
}
