/*
 * Checks game rules through public effects such as return values, PlayerPrefs keys, textures and
 * UI state. The checks cover brush shapes, pixel mapping, saved lists and settings, picture
 * numbering and replay, colour and resize maths, ad rotation, notifications, the tutorial, ad
 * colours and glyph drawing. Fake ad networks report through the shared static `shows` string.
 * Coded textures store each pixel's own coordinates so that resize results can be read back. Many
 * tests begin with the inherited Start and OpenGame and then read or overwrite PlayerPrefs keys
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RuleTests : GameTest
{
    /// <summary>
    /// Letters of the fake networks that reported a shown ad, in call order. It is static, so the
    /// ad test resets it to "" before checking the rotation.
    /// </summary>
    static string shows;

    /// <summary>
    /// Returns ok and appends name only when ok is true; a false ok short-circuits, so nothing is
    /// appended. String concatenation never yields null, so the comparison is only there to turn
    /// the append into a bool.
    /// </summary>
    static bool Shows(string name, bool ok) => ok && (shows += name) != null;

    /// <summary>
    /// Fake network whose two show calls succeed exactly when ok is set and record "U" when they
    /// do.
    /// </summary>
    class U : UnityAd
    {
        public bool ok;
        public override bool ShowInterstitial() => Shows("U", ok);
        public override bool ShowRewarded() => Shows("U", ok);
    }

    /// <summary>
    /// Same fake as U, but it records "A".
    /// </summary>
    class A : AdMob
    {
        public bool ok;
        public override bool ShowInterstitial() => Shows("A", ok);
        public override bool ShowRewarded() => Shows("A", ok);
    }

    /// <summary>
    /// Same fake as U, but it records "F".
    /// </summary>
    class F : FacebookAd
    {
        public bool ok;
        public override bool ShowInterstitial() => Shows("F", ok);
        public override bool ShowRewarded() => Shows("F", ok);
    }

    /// <summary>
    /// The fallback tells a missing key apart from a stored value; the ad colour test passes -1 and
    /// the lock checks pass 2.
    /// </summary>
    static int P(string key, int fallback = 0) => PlayerPrefs.GetInt(key, fallback);

    static Vector2Int V(int x, int y) => new Vector2Int(x, y);

    /// <summary>
    /// Returns [count, distinct count]; equal values mean the list holds no duplicates.
    /// </summary>
    static int[] Sizes(List<Vector2Int> list) => new[] { list.Count, list.Distinct().Count() };

    // Pixel (x, y) coloured (x, y, 1) /255, so a copy tells which pixel it took.
    static Texture2D Coded(int w, int h)
    {
        // Channels hold coordinate/255, so From can round them back exactly for the sizes used
        // here (at most 10).
        Texture2D t = new Texture2D(w, h);
        for (int x = 0; x < w; x++)
            for (int y = 0; y < h; y++)
                t.SetPixel(x, y, new Color(x / 255f, y / 255f, 1f));
        return t;
    }

    /// <summary>
    /// Inverts Coded: a pixel coloured (3/255, 1/255, 1) rounds back to (3, 1), the source pixel it
    /// was copied from.
    /// </summary>
    static Vector2Int From(Texture2D t, int i, int j) => V((int)Math.Round(t.GetPixel(i, j).r * 255), (int)Math.Round(t.GetPixel(i, j).g * 255));

    // The texels set around box (25, 25) of size 25; each must be black and in the box.
    static string Glyph(Action<Sprite> draw)
    {
        // A 75x75 texture leaves a 25-texel margin on every side of the box, so any stray drawing
        // outside it fails the range assertion.
        Texture2D t = new Texture2D(75, 75);
        draw(Graphic.TextureToSprite(t));
        List<string> set = new List<string>();
        for (int x = 0; x < 75; x++)
            for (int y = 0; y < 75; y++)
                if (t.GetPixel(x, y).a > 0)
                {
                    Assert.True(x >= 25 && x < 50 && y >= 25 && y < 50);
                    Assert.Equal(Color.black, t.GetPixel(x, y));
                    // Coordinates are relative to the box corner and follow the fixed x-then-y
                    // scan, so equal strings mean equal texel sets.
                    set.Add((x - 25) + "," + (y - 25));
                }
        return string.Join(" ", set);
    }

    static string Letter(char c) => Glyph(s => Number.PrintAlphabet(s, 25, 25, 25, c));

    static string Digit(int no) => Glyph(s => Number.PrintDigit(s, 25, 25, 25, no));

    /// <summary>
    /// The fifth child of colour entry k, compared against the ad-colour picks in AdMarks.
    /// </summary>
    static GameObject Mark(int k) => GameUi.o.colorContents.GetChild(k).GetChild(4).gameObject;

    static bool[] AdMarks() => Enumerable.Range(0, 5).Select(k => Mark(k).activeSelf).ToArray();

    [Fact]
    public void ShapeBrushTakesItsColourInReachAndReverseRingsTileTheSquare()
    {
        // The component is added while the object is inactive, so Unity does not run its Awake
        // here.
        GameObject go = new GameObject("Picture");
        go.SetActive(false);
        Picture.o = go.AddComponent<Picture>();
        // Every box gets number 1, so a colour-1 circle keeps every box that lies in its shape.
        int[,] box = Picture.o.boxNo = new int[30, 30];
        for (int i = 0; i < 30; i++)
            for (int j = 0; j < 30; j++)
                box[i, j] = 1;
        // Half-widths {5,5,4,4,3,1} on rows 0..5 up and down: 11 + 2 * (11 + 9 + 9 + 7 + 3).
        Assert.Equal(new[] { 89, 89 }, Sizes(Shape.Circle(15, 15, 1, 30, 30)));
        // At the corner only x, y >= 0 is left: 6 + 6 + 5 + 5 + 4 + 2.
        Assert.Equal(28, Shape.Circle(0, 0, 1, 30, 30).Count);
        // One box of another number and one negative box fall out of colour 1's reach: 89 - 2 =
        // 87. The colour-2 circle finds only the single box of number 2.
        box[16, 15] = 2;
        box[15, 20] = -1;
        Assert.Equal(87, Shape.Circle(15, 15, 1, 30, 30).Count);
        Assert.Equal(new[] { V(16, 15) }, Shape.Circle(15, 15, 2, 30, 30));
        // Ring d: the border of [x-d, x+d-1]^2, 8d-4 boxes; rings 1..4 tile the 8x8 once.
        List<Vector2Int> all = new List<Vector2Int>();
        // Ring sizes for d = 1..4 are 4, 12, 20 and 28, which add up to 64, the 8x8 square [6,
        // 13]^2 around (10, 10).
        for (int d = 1; d <= 4; d++)
        {
            List<Vector2Int> ring = Shape.SquareReverse(10, 10, 30, 30, d);
            Assert.Equal(8 * d - 4, ring.Count);
            // Doubled offsets put the ring centre between boxes; for d = 1, x = 9 gives |2(-1)+1|
            // = 1 and x = 10 gives 1, so ring 1 is [9, 10]^2.
            Assert.All(ring, v => Assert.Equal(2 * d - 1, Math.Max(Math.Abs(2 * (v.x - 10) + 1), Math.Abs(2 * (v.y - 10) + 1))));
            all.AddRange(ring);
        }
        Assert.Equal(new[] { 64, 64 }, Sizes(all));
        // Clipped at the corner: rings 1..3 around (0, 0) leave [0, 2]^2.
        Assert.Equal(new[] { 9, 9 }, Sizes(Enumerable.Range(1, 3).SelectMany(d => Shape.SquareReverse(0, 0, 30, 30, d)).ToList()));
    }

    [Fact]
    public void WorldToImagePixelInvertsImageToWorldPointAndFloorsOutside()
    {
        Vector2 pos = new Vector2(1.5f, -2f);
        // Round trips at two image sizes, with the y coordinate running opposite to x so both axes
        // are exercised.
        foreach (int n in new[] { 75, 300 })
            foreach (int i in new[] { 0, 1, n / 2, n - 1 })
                Assert.Equal(V(i, n - 1 - i), Maths.WorldToImagePixel(Maths.ImageToWorldPoint(i, n - 1 - i, pos, 6f, n), pos, 6f, n));
        // Just outside: -1 on the left (floored, not truncated to 0), n on the right.
        Assert.Equal(V(-1, 0), Maths.WorldToImagePixel(new Vector2(-1.501f, -4.999f), pos, 6f, 300));
        // The image spans 6 units centred on pos, so x runs from -1.5 to 4.5 and y from -5 to 1,
        // at 0.02 units per pixel when n is 300. (4.501 + 1.5) / 0.02 = 300.05 floors to 300, and
        // (0.999 + 5) / 0.02 = 299.95 floors to 299.
        Assert.Equal(V(300, 299), Maths.WorldToImagePixel(new Vector2(4.501f, 0.999f), pos, 6f, 300));
    }

    [Fact]
    public void DatabaseKeepsListsViewPlacesStatsAndSettings()
    {
        Start();
        Database d = Database.o;
        d.AddOrRemovePicture(0, 4, 1, true);
        d.AddOrRemovePicture(0, 5, 0, true);
        // A duplicate add or an absent remove writes nothing.
        PlayerPrefs.SetInt("0PicturesCount", 9);
        d.AddOrRemovePicture(0, 4, 1, true);
        d.AddOrRemovePicture(0, 5, 5, false);
        Assert.Equal(9, P("0PicturesCount"));
        Assert.Equal(new[] { V(4, 1), V(5, 0) }, d.categories[0].indexes);
        d.AddOrRemovePicture(0, 4, 1, false);
        // Rewritten from slot 0, count lowered; slot 1's old keys stay.
        Assert.Equal(new[] { 5, 0, 1, 1, 5 }, new[] { P("0PictureCatNo0"), P("0PicturePicNo0"), P("0PicturesCount"), d.categories[0].picsCount, P("0PictureCatNo1") });
        d.AddOrRemovePicture(2, 4, 1, true);
        d.AddOrRemovePicture(3, 4, 0, true);
        // GetPictureIndex rewrites cat and pic through ref. In the lists filled above, it returns
        // the stored entry for that slot; categories 1 and 4 get the pair back unchanged.
        Func<int, int, Vector2Int> at = (cat, pic) =>
        {
            d.GetPictureIndex(ref cat, ref pic);
            return V(cat, pic);
        };
        Assert.Equal(new[] { V(5, 0), V(4, 1), V(4, 0), V(1, 3), V(4, 2) }, new[] { at(0, 0), at(2, 0), at(3, 0), at(1, 3), at(4, 2) });

        // Only the first 6 places count (a first start lists them twice).
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, d.viewPositions.Take(6));
        // The view places end as [..., 5, 4]; keys 4ViewPosition and 5ViewPosition store the entry
        // at those places.
        d.SetViewPosition(5);
        d.SetViewPosition(3);
        Assert.Equal(new[] { 0, 1, 2, 3, 5, 4 }, d.viewPositions.Take(6));
        Assert.Equal(new[] { 5, 4 }, new[] { P("4ViewPosition"), P("5ViewPosition") });
        d.SetViewPosition(4);
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, d.viewPositions.Take(6));

        d.gameOpened = 1; d.mainOpened = 2; d.imageClicked = 3; d.imageOpened = 4; d.recapViewed = 5; d.photoImported = 6;
        d.iapClicked = 7; d.purchased = true; d.feedbacked = false; d.unityAdShown = 10; d.admobAdShown = 11; d.facebookAdShown = 12;
        PlayerPrefs.SetInt("CustomAdShown2", 3);
        PlayerPrefs.SetInt("CustomAdClicked2", 1);
        // Progress 37.9 appears as 37 in the stats string. Custom ad id 2 appears as 2-3-1, its
        // shown and clicked counts.
        PlayerPrefs.SetFloat("4-1progress", 37.9f);
        Assert.Equal("1,2,3,4,5,6,7,True,False,10,11,12#1-0-0,2-3-1,3-0-0,4-0-0#5|0#4|1|37#4|0", d.ToStatsString());

        // In each mode, pixels = size * divs: 25*3 = 75, 20*5 = 100, 25*6 = 150, 20*10 = 200,
        // 25*10 = 250, 20*15 = 300.
        int[] pixels = { 75, 100, 150, 200, 250, 300 }, size = { 25, 20, 25, 20, 25, 20 }, divs = { 3, 5, 6, 10, 10, 15 };
        for (int f = 1; f <= 6; f++)
        {
            d.SetAppResolution(f);
            Assert.Equal(new[] { pixels[f - 1], size[f - 1], divs[f - 1], f }, new[] { Picture.IMAGE_PIXELS, Picture.PORTION_SIZE, Picture.PORTION_DIVS, P("ResoultionFactor") });
            // Exactly one of the six mode labels is bold, and it is the one for the factor just
            // set.
            Assert.Equal(f - 1, Enumerable.Range(0, 6).Single(i => MainUI.o.resolutionModes.GetChild(i).GetComponent<Text>().fontStyle == FontStyle.Bold));
        }

        PlayerPrefs.SetString("Categories", "Favorites,My Photos,Coloring,Completed,Birds");
        // Locked pictures are saved as comma-separated "category-picture" pairs.
        PlayerPrefs.SetString("lockedPics", "4-1,12-3");
        d.InitializeApplication();
        Assert.Equal("Favorites,My Photos,Coloring,Completed,Birds", string.Join(",", d.categories.Select(c => c.title)));
        Assert.Equal(new[] { V(4, 1), V(12, 3) }, d.lockedPics);
    }

    [Fact]
    public void PictureNumbersColoursByFirstAppearanceAndReplaysHistory()
    {
        Start();
        OpenGame();
        Picture p = Picture.o;
        GameColor[] pal = Game.o.colors; // Red Orange Yellow Green Blue Purple Brown Black
        Color blue = pal[4].shades[0], darkBrown = pal[6].shades[1];
        // A white background and a near-white pixel both keep box number 0.
        Texture2D t = new Texture2D(300, 300);
        for (int i = 0; i < 300; i++)
            for (int j = 0; j < 300; j++)
                t.SetPixel(i, j, Color.white);
        t.SetPixel(0, 1, new Color(0.95f, 0.95f, 0.95f));
        // A 3x3 blue block plus the lone blue pixel at (200, 200) give blue its 10 boxes.
        for (int i = 0; i < 3; i++)
            for (int j = 2; j < 5; j++)
                t.SetPixel(i, j, blue);
        t.SetPixel(200, 200, blue);
        t.SetPixel(0, 10, darkBrown);
        t.SetPixel(0, 11, darkBrown);
        t.SetPixel(1, 0, new Color(0.05f, 0.6f, 0.1f)); // nearest shade: green's dark one
        Game.o.source = Graphic.TextureToSprite(t);
        Recap.o.coloringOrder = "";
        p.Load();
        // Scanned x by x: blue at (0,2), brown at (0,10), then green at (1,0).
        Assert.Equal(new[] { 4, 6, 3 }, p.numbers.Select(n => n.index));
        Assert.Equal(new[] { 10, 2, 1 }, p.numbers.Select(n => n.totalBoxes));
        Assert.Equal(new[] { blue, pal[6].shades[0], pal[3].shades[0] }, p.numbers.Select(n => n.color));
        // Numbers are 1-based in order of first appearance: blue 1, brown 2, green 3, for a total
        // of 10 + 2 + 1 = 13 boxes.
        Assert.Equal(new[] { 0, 0, 1, 2, 3, 13, 0 }, new[] { p.boxNo[0, 0], p.boxNo[0, 1], p.boxNo[2, 4], p.boxNo[0, 11], p.boxNo[1, 0], p.totalBoxes, p.filledBoxes });
        // A repeated stroke finds nothing left; one out of its colour's reach fills nothing.
        Recap.o.coloringOrder = ",1,3,1,1,3,1,0,10,3,0,12,2";
        p.Load();
        Assert.Equal(new[] { 9, 2, 0 }, p.numbers.Select(n => n.filledBoxes));
        // Filled boxes hold the negated number. The far blue box stays 1, green stays 3, and 9 + 2
        // = 11 boxes are filled.
        Assert.Equal(new[] { -1, 1, -2, 3, 11 }, new[] { p.boxNo[2, 4], p.boxNo[200, 200], p.boxNo[0, 10], p.boxNo[1, 0], p.filledBoxes });
        // 13 total minus 11 filled leaves 2.
        Assert.Equal("2", GameUi.o.remainingBoxes.text);
    }

    [Fact]
    public void GraphicGreysDifferencesAndNearestResizes()
    {
        Color c = new Color(0.2f, 0.6f, 0.4f, 0.5f);
        // Standard luma weights: 0.0598 + 0.3522 + 0.0456 = 0.4576, and alpha passes through.
        float lum = 0.299f * 0.2f + 0.587f * 0.6f + 0.114f * 0.4f;
        Color g = Graphic.ToGrayScale(c);
        Assert.Equal(new[] { lum, lum, lum, 0.5f }, new[] { g.r, g.g, g.b, g.a });
        // Light greys 0.75..1, so a black letter reads on any colour.
        Assert.Equal(0.75f, Graphic.ToGray(Color.black).r, 5);
        Assert.Equal(1f, Graphic.ToGray(Color.white).r, 5);
        // For c this gives 0.75 + 0.25 * 0.4576 = 0.8644.
        Assert.Equal(new[] { 0.75f + 0.25f * lum, 0.5f }, new[] { Graphic.ToGray(c).r, Graphic.ToGray(c).a });
        // Squared RGB distance: 0.3^2 + 0.4^2 + 0^2 = 0.09 + 0.16 = 0.25.
        Assert.Equal(0.25f, Graphic.ColorDifference2(c, new Color(0.5f, 0.2f, 0.4f, 1f)), 5); // alpha ignored

        // Scaling 3x3 up to 9x9 turns each source pixel into a 3x3 block.
        Texture2D small = Coded(3, 3), big = Graphic.ResizeTexture(small, 9);
        for (int i = 0; i < 9; i++)
            for (int j = 0; j < 9; j++)
                Assert.Equal(small.GetPixel(i / 3, j / 3), big.GetPixel(i, j));
        // The centred 4x4 of an 8x4 (columns 2..5) or a 4x8 (rows 2..5), sampled at pixel centres.
        Texture2D wide = Graphic.ResizeCropTexture(Coded(8, 4), 2, 2), tall = Graphic.ResizeCropTexture(Coded(4, 8), 2, 2);
        Assert.Equal(new[] { V(3, 1), V(5, 3) }, new[] { From(wide, 0, 0), From(wide, 1, 1) });
        Assert.Equal(new[] { V(1, 3), V(3, 5) }, new[] { From(tall, 0, 0), From(tall, 1, 1) });
        // 10x10 to 4x2: rows 2..6, 2.5 source pixels a target pixel.
        Texture2D strip = Graphic.ResizeCropTexture(Coded(10, 10), 4, 2);
        Assert.Equal(new[] { V(1, 3), V(3, 5), V(6, 3), V(8, 5) }, new[] { From(strip, 0, 0), From(strip, 1, 1), From(strip, 2, 0), From(strip, 3, 1) });
    }

    [Fact]
    public void AdManagerRotatesShowingNetworksAndFallsBackToCustomAds()
    {
        Start();
        Do("wait 2"); // the server's ad list replaces the ads, then their images reload
        Do("tap Canvas/Menu/Categories/Content/#2/Strip/#1"); // locked 5-1: a reward unlocks it
        AdManager m = AdManager.o;
        A a;
        F f;
        // Unity is disabled while AdMob and Facebook both succeed, so the calls alternate between
        // those two and give "AFA".
        m.unity = new U { enable = false, ok = true };
        m.admob = a = new A { enable = true, ok = true };
        m.facebook = f = new F { enable = true, ok = true };
        m.Initialize();
        shows = "";
        m.ShowRewarded();
        Assert.Equal(2, P("5-1lock", 2)); // a network showed: no reward
        m.ShowInterstitial();
        m.ShowInterstitial();
        Assert.Equal("AFA", shows); // disabled unity never asked
        Assert.Equal(0, P("5-1lock", 2));
        Assert.False(Active("AdManager/Panel"));

        // With both enabled networks failing, the server's custom ads take over. The rewarded call
        // shows ads[0] and unlocks 5-1 at once, and the next interstitial moves on to ads[1].
        a.ok = f.ok = false;
        PlayerPrefs.SetInt("5-1lock", 2);
        MyAd[] ads = m.customAd.ads;
        Func<int, int> shown = k => P("CustomAdShown" + ads[k].id);
        // Shown counts are read first, since earlier runs may already have stored them.
        int first = shown(0), second = shown(1);
        m.ShowRewarded();
        Assert.True(Active("AdManager/Panel"));
        Assert.Same(ads[0].landscape, Find<Image>("AdManager/Panel").sprite);
        Assert.Equal(new[] { first + 1, 0 }, new[] { shown(0), P("5-1lock", 2) });
        m.ShowInterstitial();
        Assert.Same(ads[1].landscape, Find<Image>("AdManager/Panel").sprite);
        Assert.Equal(second + 1, shown(1));
    }

    [Fact]
    public void NotificationsShowFirstInFirstOut()
    {
        Start();
        NotificationUI n = NotificationUI.o;
        const string no = "Canvas/Notification", notice = no + "/Panel/Notice/";
        // Server notices put aside unviewed (other tests still get them).
        n.notificationQueue.Clear();
        // With the notification hidden, the first add is shown at once and later adds wait in the
        // queue.
        Host.Find(no).gameObject.SetActive(false);
        Func<string> title = () => Find<Text>(notice + "Title").text + Find<Text>(notice + "Body/Message").text;
        n.AddToShowQueue(new Notification(-1, "m1", "T1"));
        n.AddToShowQueue(new Notification(0, "m2", "T2"));
        n.AddToShowQueue(new Notification(0, "m3", "T3"));
        // The first notice, id -1, shows neither the icon nor Ok; the next one, id 0, shows the
        // icon.
        Assert.Equal("T1m1", title());
        Assert.False(Active(no + "/Icon"));
        Assert.False(Active(notice + "Ok"));
        n.UI_Close();
        Assert.Equal("T2m2", title());
        Assert.True(Active(no + "/Icon"));
        // m4 is added while m2 is showing and comes out after m3.
        n.AddToShowQueue(new Notification(0, "m4", "T4"));
        foreach (string next in new[] { "T3m3", "T4m4" })
        {
            n.UI_Close();
            Assert.Equal(next, title());
        }
        n.UI_Close();
        // Closing the last notice hides the whole notification and leaves the queue empty.
        Assert.False(Active(no));
        Assert.Empty(n.notificationQueue);
    }

    [Fact]
    public void TutorialAdvancesOnlyOnItsCurrentStep()
    {
        Start();
        OpenGame();
        Tutorial t = Game.o.tutorial;
        const string box = "Canvas/Tutorial/Box/";
        Func<string> info = () => Find<Text>(box + "Info").text;
        Assert.True(Active(box + "Next"));
        // A call for a step other than the current one, 0, changes nothing and saves nothing.
        t.NextStep(1);
        Assert.Equal(new[] { 0, 0 }, new[] { Tutorial.step, P("TutorialStep") });
        t.NextStep(0);
        // The wait lets step 1 appear, and the second NextStep(0) call is then stale.
        Do("wait 1");
        // The action step hides Next, shows its pointer; a stale step 0 call does nothing.
        t.NextStep(0);
        Assert.Equal(new[] { 1, 1 }, new[] { Tutorial.step, P("TutorialStep") });
        Assert.Equal("Choose a colour", info());
        Assert.False(Active(box + "Next"));
        Assert.True(Active("Canvas/Tutorial/Pointer"));
        // Finishing the action step, followed by the wait, brings step 2 with its Next button
        // labelled "Best of Luck".
        t.NextStep(1);
        Do("wait 3");
        Assert.Equal(2, P("TutorialStep"));
        Assert.Equal("Now touch the boxes with that letter to paint them.", info());
        Assert.True(Active(box + "Next"));
        Assert.Equal("Best of Luck", Find<Text>(box + "Next/Label").text);
        t.NextStep(2);
        Do("wait 2");
        Assert.Equal(3, P("TutorialStep"));
        // After the last step, 3 is saved and the tutorial reference becomes null.
        Assert.True(Game.o.tutorial == null);
    }

    [Fact]
    public void AdColoursOnePerBandAndARewardClaimsItsBand()
    {
        Start();
        OpenGame();
        Assert.Equal(5, Picture.o.numbers.Count);
        // Bands [ceil(i*5/4), ceil((i+1)*5/4)): [0,2), [2,3), [3,4), [4,5).
        int[] pick = Enumerable.Range(0, 4).Select(i => P("4-0colorAdNo" + i, -1)).ToArray();
        Assert.InRange(pick[0], 0, 1);
        Assert.Equal(new[] { 2, 3, 4 }, pick.Skip(1));
        Assert.Equal(Enumerable.Range(0, 5).Select(k => pick.Contains(k)), AdMarks());
        // After LoadAds, -111 stays in place with no mark, while -999 is replaced by 3, the only
        // colour in band [3, 4).
        PlayerPrefs.SetInt("4-0colorAdNo0", -111);
        PlayerPrefs.SetInt("4-0colorAdNo2", -999);
        // Clearing the marks first shows that LoadAds itself sets them again.
        for (int k = 0; k < 5; k++)
            Mark(k).SetActive(false);
        Game.o.LoadAds();
        Assert.Equal(3, P("4-0colorAdNo2"));
        Assert.Equal(new[] { false, false, true, true, true }, AdMarks());
        // Colour k is in band floor(k / 1.25): 4 in band 3, 2 in band 1.
        Game.o.selectedAd = 4;
        // Each reward writes -111 into its colour's band, which then stays unmarked when LoadAds
        // runs again.
        Game.o.OnRewarded();
        Game.o.selectedAd = 2;
        Game.o.OnRewarded();
        Assert.Equal(new[] { -111, -111, 3, -111 }, Enumerable.Range(0, 4).Select(i => P("4-0colorAdNo" + i)));
        Assert.Equal(new[] { false, false, false, true, false }, AdMarks());
        Game.o.LoadAds();
        Assert.Equal(new[] { false, false, false, true, false }, AdMarks());
        // Two colours: bands [0,1), [1,1), [1,2), [2,2); an empty band gets no ad colour.
        Picture.o.numbers.RemoveRange(2, 3);
        // Every band is reset to -999, so LoadAds picks all four again.
        for (int i = 0; i < 4; i++)
            PlayerPrefs.SetInt("4-0colorAdNo" + i, -999);
        Game.o.LoadAds();
        // With 2 colours the bounds are ceil(0.5i): 0, 1, 1, 2, 2. Bands 0 and 2 get colours 0 and
        // 1, and the empty bands store -1.
        Assert.Equal(new[] { 0, -1, 1, -1 }, Enumerable.Range(0, 4).Select(i => P("4-0colorAdNo" + i)));
    }

    [Fact]
    public void GlyphsDrawInsideTheBoxOnlyForKnownCharacters()
    {
        // Each of the 21 letters a..u and 10 digits draws something, and every glyph is different.
        List<string> letters = "abcdefghijklmnopqrstu".Select(Letter).ToList(), digits = Enumerable.Range(0, 10).Select(Digit).ToList();
        Assert.DoesNotContain("", letters.Concat(digits));
        Assert.Equal(21, letters.Distinct().Count());
        Assert.Equal(10, digits.Distinct().Count());
        // Characters outside a..u (v, z, uppercase A, '1', space) and a negative digit draw
        // nothing.
        Assert.Equal("", string.Concat("vzA1 ".Select(Letter)) + Digit(-3));
        // Tens at 0.28 +- 0.14 (columns < 11), units at 0.58 +- 0.14, each as drawn alone.
        Func<int, bool, string> half = (no, left) => string.Join(" ", Digit(no).Split(' ').Where(t => int.Parse(t.Split(',')[0]) < 11 == left));
        Assert.DoesNotContain("", new[] { half(47, true), half(47, false) });
        Assert.Equal(half(42, true), half(47, true));
        Assert.Equal(half(17, false), half(47, false));
    }
}
