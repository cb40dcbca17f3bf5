using System;
using System.IO;
using System.Linq;
using System.Threading;
using LitJson;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu, scene 0, as a user runs it.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Rows and Grid end in "#", so an index completes them: Rows + "1/Title" becomes
    /// "Canvas/Menu/Categories/Content/#1/Title". In the grid, child #0 holds the title, Trash and
    /// Favorites controls, and child #1 holds the picture slots.
    /// </summary>
    const string Rows = "Canvas/Menu/Categories/Content/#", Grid = "Canvas/Menu/Pictures/Content/#", Note = "Canvas/Notification/Panel/";

    /// <summary>
    /// Each reader resolves its path again on every call, so it always sees the object currently at
    /// that path.
    /// </summary>
    static string Txt(string path) => Find<Text>(path).text;
    static Sprite Spr(string path) => Find<Image>(path).sprite;
    /// <summary>
    /// Reads the named file from the app's persistent data folder, which is where the app writes
    /// its pictures, mask and portions.
    /// </summary>
    static Texture2D Tex(string file) => Graphic.LoadTexture(DataFile(file));
    /// <summary>
    /// Builds the exact label, rich-text size tag included: SeeMore(3) gives "see more
    /// &lt;size=22&gt;(3)&lt;/size&gt;".
    /// </summary>
    static string SeeMore(int n) => "see more <size=22>(" + n + ")</size>";
    /// <summary>
    /// The index into this array is a category number. Home rows show categories 4 and 5, and
    /// library rows 1 to 4 show categories 0 to 3.
    /// </summary>
    static string[] Titles => ServerStandIn.Categories.Split(',');
    /// <summary>
    /// A property rather than a constant, because the box count changes when the resolution does
    /// (150 after the resolution test applies factor 3).
    /// </summary>
    static int N => Picture.IMAGE_PIXELS;

    // The data file holds exactly the pixels of t.
    static void Same(string file, Texture2D t) => Assert.Equal(Tex(file).EncodeToPNG(), t.EncodeToPNG());

    // Requests the game sends without waiting reach the server a little later.
    static void Until(Func<bool> done) => Assert.True(SpinWait.SpinUntil(done, 5000));

    static string ServerFile(params string[] path) => Path.Combine(Server.DataFolder, "projects", Path.Combine(path));

    /// <summary>
    /// Resource names without their extension, such as "4-0". The part before the dash is the
    /// category, which is why counts filter on StartsWith("4-").
    /// </summary>
    static string[] BuiltIn => Directory.GetFiles(Path.Combine(Engine.ResourcesRoot, "Pictures")).Select(Path.GetFileNameWithoutExtension).ToArray();

    // A photo of 90x30: green sides around a centred square of four quadrants (black, red / blue, white from the bottom left).
    static Color Quadrants(int x, int y) => x < 30 || x >= 60 ? new Color(0, 1, 0, 1) : y < 15 ? (x < 45 ? Color.black : Color.red) : (x < 45 ? Color.blue : Color.white);

    /// <summary>
    /// Paints a w×h photo, saves it as a temporary PNG and names that file in GALLERY_IMAGE, then
    /// presses the picker as the UI button would. The photo lands in the My Photos category as the
    /// next picture.
    /// </summary>
    void Import(int w, int h, Func<int, int, Color> paint)
    {
        // Texture origin is bottom-left, so paint receives y counted upward; Quadrants relies on
        // this to put black and red at the bottom.
        Texture2D photo = new Texture2D(w, h);
        for (int x = 0; x < w; x++)
            for (int y = 0; y < h; y++)
                photo.SetPixel(x, y, paint(x, y));
        // A GUID name in "N" format (32 hex digits) keeps two imports in one test from overwriting
        // each other's file.
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllBytes(file, photo.EncodeToPNG());
        Environment.SetEnvironmentVariable("GALLERY_IMAGE", file);
        try
        {
            Do("call PickerController.OnPressShowPicker");
            // Gives the picker time to crop, scale and save the photo before the caller checks the
            // files.
            Do("wait 0.5");
        }
        finally
        {
            // The finally clears the variable and deletes the photo even when a Do above fails the
            // test, so a later import never picks up a stale path.
            Environment.SetEnvironmentVariable("GALLERY_IMAGE", null);
            File.Delete(file);
        }
    }

    /// <summary>
    /// Taps, then waits so the view's loading work finishes. Views that fetch or load pictures get
    /// "1" second.
    /// </summary>
    void Open(string path, string seconds = "0.5")
    {
        Do("tap " + path);
        Do("wait " + seconds);
    }

    // In scene 1: selects the free one of tiles #0/#1 (the others carry ad marks) and paints one of its boxes.
    void PaintOneBox()
    {
        // Uses tile #1 whenever tile #0 shows an ad mark. Otherwise tile #0 is free.
        int tile = Active("Canvas/GamePlay/Colors/Content/#0/AdMark") ? 1 : 0;
        Open("Canvas/GamePlay/Colors/Content/#" + tile);
        // Walks every box in order, k = 0 … N·N−1, with k / N as the first index and k % N as the
        // second. It takes the first box whose colour number equals tile + 1, because colour
        // numbers count from 1 while tiles count from 0.
        int box = Enumerable.Range(0, N * N).First(k => Picture.o.boxNo[k / N, k % N] == tile + 1);
        // Maps the box centre onto a 1080-wide picture area that starts 420 units up. With N =
        // 150, box 0 gives x = 0.5·1080/150 = 3.6 and y = 423.6.
        float x = (box / N + 0.5f) * 1080 / N, y = 420 + (box % N + 0.5f) * 1080 / N;
        // Invariant formatting keeps the decimal point a dot. A culture with a decimal comma would
        // make "3,6,423,6" unparseable against the x,y separator.
        Do(FormattableString.Invariant($"touch {x},{y}"));
        Assert.True(Picture.o.filledBoxes > 0);
    }

    [Fact]
    public void FirstStartSavesPicturesMaskPortionsAndListsRows()
    {
        // Starts on an empty folder, so the app runs its first-start work here rather than copying
        // the prepared folder.
        Start(true);
        foreach (string name in BuiltIn)
        {
            Texture2D colour = Tex(name + "c.png");
            // Each colour file must be the resource sprite scaled to N boxes, and each grey file
            // must be exactly the greyscale of that colour file.
            Same(name + "c.png", Graphic.ResizeTexture(Resources.Load<Sprite>("Pictures/" + name).texture, N));
            Same(name + ".png", Graphic.GrayScaleTexture(colour));
            Assert.Equal(N, colour.height);
        }
        Assert.Equal(N * Picture.MASK_UNIT, Tex("Mask.png").width);
        // One portion file is written for each cell of a PORTION_DIVS × PORTION_DIVS grid.
        Assert.Equal(Picture.PORTION_DIVS * Picture.PORTION_DIVS, Directory.GetFiles(data, "Portion*.png").Length);
        Assert.Equal(Picture.BOX_SIZE * Picture.PORTION_SIZE, Tex("Portion0,0.png").width);
        // The wait notice was closed, so the server's first notice shows in its place.
        Assert.Equal("NewsFeed", Txt(Note + "Notice/Title"));
        Assert.Equal(Titles[4], Txt(Rows + "1/Title"));
        Assert.Equal(Titles[5], Txt(Rows + "2/Title"));
        // Every category gets a view position on first start.
        Assert.Equal(Database.o.categories.Length, Database.o.viewPositions.Count);
        // Leaving the app pauses it, which saves the stats: the next start is the second, no first start.
        host.Run(new StringReader("quit"));
        // Reuses the same data folder, so the stats saved when the app quit are read back.
        Restart();
        Assert.Equal(2, Database.o.gameOpened);
    }

    [Fact]
    public void RegisterKeepsServerIdCategoriesAndLockedList()
    {
        Start();
        int old = PlayerPrefs.GetInt("ID");
        // Blanking the country on the server shows that this restart's registration writes it
        // again.
        Server.Devices[old]["country"] = "";
        // Shorter stored lists than the server's: category 4 picture 1 locked, and only one
        // category past the four library lists.
        PlayerPrefs.SetString("lockedPics", "4-1");
        PlayerPrefs.SetString("Categories", "Favorites,My Photos,Coloring,Completed,Animals");
        Restart();
        // This start still runs on the stored lists: one home row, 4-1 locked.
        Assert.Equal(2, Host.Find("Canvas/Menu/Categories/Content").childCount);
        Assert.True(Active(Rows + "1/Strip/#1/Lock"));
        // After a second the registration answer has arrived: the id is kept, and the server's
        // lists replace the stored ones.
        Do("wait 1");
        int id = PlayerPrefs.GetInt("ID");
        Assert.Equal(old, id);
        Assert.Equal("Ireland", Server.Devices[id]["country"]);
        Assert.Equal(Database.o.appID, Server.Devices[id]["appId"]);
        Assert.Equal(ServerStandIn.Categories, PlayerPrefs.GetString("Categories"));
        Assert.Equal(ServerStandIn.Locked, PlayerPrefs.GetString("lockedPics"));
    }

    [Fact]
    public void CheckUpdatesCountsPicturesOnlyTheServerHas()
    {
        Start();
        int local = BuiltIn.Count(p => p.StartsWith("4-"));
        // Counts server pictures of category 4 that have no grey PNG locally. These are the ones
        // the update check should add to the label.
        int missing = Directory.GetFiles(ServerFile(Database.o.appID, "pictures"), "4-*.jpg")
            .Count(f => !File.Exists(DataFile(Path.GetFileNameWithoutExtension(f) + ".png")));
        // Guards the test's meaning: with nothing missing, the before and after labels would be
        // equal.
        Assert.True(missing > 0);
        Assert.Equal(SeeMore(local), Txt(Rows + "1/SeeMore/Label"));
        Do("wait 2");
        Assert.Equal(SeeMore(local + missing), Txt(Rows + "1/SeeMore/Label"));
    }

    /// <summary>
    /// Checks one row: its title, its see-more count, and the first four strip slots, each active
    /// only while j &lt; count and showing the stored grey picture. Slot #4 is shown only for an
    /// empty row. For example, count 0 hides #0 to #3 and shows #4.
    /// </summary>
    void AssertRow(int row, int category, int count)
    {
        string path = Rows + row + "/";
        Assert.Equal(Titles[category], Txt(path + "Title"));
        Assert.Equal(SeeMore(count), Txt(path + "SeeMore/Label"));
        for (int j = 0; j < 4; j++)
        {
            Assert.Equal(j < count, Active(path + "Strip/#" + j));
            if (j < count)
                Same(category + "-" + j + ".png", Spr(path + "Strip/#" + j + "/Picture").texture);
        }
        Assert.Equal(count == 0, Active(path + "Strip/#4"));
    }

    [Fact]
    public void BrowseHomeAndLibraryViews()
    {
        Start();
        AssertRow(1, 4, BuiltIn.Count(p => p.StartsWith("4-")));
        AssertRow(2, 5, BuiltIn.Count(p => p.StartsWith("5-")));
        Open("Canvas/Menu/TopBar/Library");
        // In the library, the container holds four rows, one for each of categories 0 to 3, all
        // empty at this point.
        Assert.Equal(5, Host.Find("Canvas/Menu/Categories/Content").childCount);
        for (int k = 0; k < 4; k++)
            AssertRow(k + 1, k, 0);
        Open("Canvas/Menu/TopBar/Home");
        Assert.Equal(3, Host.Find("Canvas/Menu/Categories/Content").childCount);
        Assert.Equal(Titles[4], Txt(Rows + "1/Title"));
    }

    [Fact]
    public void OpenCategoryDownloadsMissingPictureAndGoesBack()
    {
        Start();
        // Waits for the update check, so the grid knows about the server-only picture 4-2.
        Do("wait 2");
        Open(Rows + "1/SeeMore", "1");
        Assert.True(Active("Canvas/Menu/Pictures"));
        Assert.False(Active("Canvas/Menu/Categories"));
        Assert.Equal(Titles[4], Txt(Grid + "0/Title"));
        // Opening the category downloaded 4-2, and its colour file equals the server JPEG scaled
        // to N.
        Same("4-2c.png", Graphic.ResizeTexture(Graphic.LoadTexture(ServerFile(Database.o.appID, "pictures", "4-2.jpg")), N));
        // Two children: the toolbar row #0 and the slot row #1.
        Assert.Equal(2, Host.Find("Canvas/Menu/Pictures/Content").childCount);
        for (int s = 0; s < 3; s++)
            Same("4-" + s + ".png", Spr(Grid + "1/#" + s + "/Picture").texture);
        Do("tap Canvas/Menu/Pictures/Content/Toolbar/Back");
        Do("wait 1");
        Assert.False(Active("Canvas/Menu/Pictures"));
        Same("4-2.png", Spr(Rows + "1/Strip/#2/Picture").texture);
        // Now stored, 4-2 is no longer counted as an update.
        Restart();
        Do("wait 2");
        // The count stays at three after the update check, instead of rising as it does in
        // CheckUpdatesCountsPicturesOnlyTheServerHas.
        Assert.Equal(SeeMore(3), Txt(Rows + "1/SeeMore/Label"));
    }

    [Fact]
    public void PicturePanelShowsImageFavouriteAndLock()
    {
        Start();
        Do("tap " + Rows + "1/Strip/#0");
        Assert.True(Active("Canvas/Picture"));
        Assert.Equal((4, 0), (Game.categoryNo, Game.pictureNo));
        Same("4-0.png", Spr("Canvas/Picture/Image").texture);
        Assert.Equal("Unfavorite", Spr("Canvas/Picture/Favorite").name);
        // A built-in, unlocked picture shows no unlock or buy control. Rotate appears only for
        // imported photos.
        Assert.False(Active("Canvas/Picture/Unlock") || Active("Canvas/Picture/BuyTrigger") || Active("Canvas/Picture/Rotate"));
        Do("tap Canvas/Picture/Close");
        Assert.False(Active("Canvas/Picture"));
        Do("tap " + Rows + "2/Strip/#1");
        // Row 2, slot #1 is picture 5-1, which is locked in the server's list.
        Assert.True(Active("Canvas/Picture/Unlock") && Active("Canvas/Picture/BuyTrigger"));
    }

    [Fact]
    public void FavouritesListAndItsButtons()
    {
        Start();
        Do("tap " + Rows + "1/Strip/#0");
        Do("tap Canvas/Picture/Favorite");
        Assert.Equal("Favorite", Spr("Canvas/Picture/Favorite").name);
        // The Favorites list is kept as PlayerPrefs keys prefixed with its category index 0: a
        // count, then category and picture numbers indexed by position in the list.
        Assert.Equal((1, 4, 0), (PlayerPrefs.GetInt("0PicturesCount"), PlayerPrefs.GetInt("0PictureCatNo0"), PlayerPrefs.GetInt("0PicturePicNo0")));
        Do("tap Canvas/Picture/Close");
        Open("Canvas/Menu/TopBar/Library");
        Same("4-0.png", Spr(Rows + "1/Strip/#0/Picture").texture);
        Open(Rows + "1/SeeMore");
        string slot = Grid + "1/#0/";
        Assert.Equal("Favorite2", Spr(slot + "Favorite/Icon").name);
        // The Trash toggle is hidden in the Favorites grid.
        Assert.False(Active(Grid + "0/Trash"));
        Do("tap " + Grid + "0/Favorites");
        Assert.Equal("Favorite", Spr(Grid + "0/Favorites").name);
        Assert.False(Find<Image>(slot + "Lock").enabled);
        Do("tap " + slot + "Favorite");
        Assert.Equal("Unfavorite2", Spr(slot + "Favorite/Icon").name);
        // Un-favouriting from the grid empties both the in-memory list and the stored count.
        Assert.Empty(Database.o.categories[0].indexes);
        Assert.Equal(0, PlayerPrefs.GetInt("0PicturesCount"));
        Do("tap Canvas/Menu/Pictures/Content/Toolbar/Back");
        Do("wait 0.5");
        AssertRow(1, 0, 0);
    }

    [Fact]
    public void TrashMovesLastPhotoIntoTheFreedSlot()
    {
        Start();
        // Two imports create 1-0 and 1-1. The bytes of the second are kept to check that it later
        // moves into slot 0.
        Import(8, 4, (x, y) => Color.red);
        Import(8, 4, (x, y) => Color.blue);
        byte[] last = File.ReadAllBytes(DataFile("1-1c.png")), lastGrey = File.ReadAllBytes(DataFile("1-1.png"));
        PlayerPrefs.SetString("1-1coloringorder", ",5,5,1");
        PlayerPrefs.SetInt("1-1audio", 2);
        // Puts picture 1-1 into list 2, the Coloring list, as the later check on categories[2]
        // confirms.
        Do("call Database.AddOrRemovePicture 2 1 1 true");
        Do("tap " + Grid + "0/Trash");
        // The pressed sprite shows that the grid is now in trash mode, where a slot's Trash button
        // deletes or resets.
        Assert.Equal("TrashPress", Spr(Grid + "0/Trash").name);
        Open(Grid + "1/#0/Trash", "1");
        Assert.Equal(last, File.ReadAllBytes(DataFile("1-0c.png")));
        Assert.Equal(lastGrey, File.ReadAllBytes(DataFile("1-0.png")));
        // Deleting 1-0 moved the last photo's files into the freed name, so the 1-1 files are
        // gone.
        Assert.False(File.Exists(DataFile("1-1c.png")) || File.Exists(DataFile("1-1.png")));
        Assert.Equal(1, Database.o.categories[1].picsCount);
        Same("1-0.png", Spr(Grid + "1/#0/Picture").texture);
        // The slot after the last photo turns into the add-photo slot.
        Assert.Equal("Plus", Spr(Grid + "1/#1/Picture").name);
        // Its list entry and saved keys moved with it.
        Assert.Equal(new Vector2Int(1, 0), Assert.Single(Database.o.categories[2].indexes));
        // The old 1-1 keys read as empty or missing, because they were moved, not copied.
        Assert.Equal((",5,5,1", 2, ""), (PlayerPrefs.GetString("1-0coloringorder"), PlayerPrefs.GetInt("1-0audio"), PlayerPrefs.GetString("1-1coloringorder")));
        Assert.False(PlayerPrefs.HasKey("1-1audio"));
        // A reset from the Coloring list stays in that list.
        Do("tap Canvas/Menu/Pictures/Content/Toolbar/Back");
        Open("Canvas/Menu/TopBar/Library");
        // Library row 3 is category 2, the Coloring list.
        Open(Rows + "3/SeeMore");
        Do("tap " + Grid + "0/Trash");
        Open(Grid + "1/#0/Trash", "1");
        Assert.Equal(Titles[2], Txt(Grid + "0/Title"));
        Open("Canvas/Menu/Pictures/Content/Toolbar/Back");
        Open(Rows + "2/SeeMore");
        // The last photo itself goes with its files.
        Do("tap " + Grid + "0/Trash");
        Open(Grid + "1/#0/Trash", "1");
        // The only photo left was deleted outright rather than moved, so no file of category 1
        // remains.
        Assert.Empty(Directory.GetFiles(data, "1-*"));
        Assert.Equal("Plus", Spr(Grid + "1/#0/Picture").name);
    }

    [Fact]
    public void ImportedPhotoIsCroppedAndShownInMyPhotos()
    {
        Start();
        // A 90×30 photo is cropped to its centred 30×30 square, then scaled to N×N.
        Import(90, 30, Quadrants);
        Texture2D colour = Tex("1-0c.png");
        Assert.Equal((N, N), (colour.width, colour.height));
        // Only the centred square is kept: its quadrants fill the corners, no green side is left.
        Assert.Equal(new[] { Color.black, Color.red, Color.blue, Color.white },
            new[] { colour.GetPixel(0, 0), colour.GetPixel(N - 1, 0), colour.GetPixel(0, N - 1), colour.GetPixel(N - 1, N - 1) });
        Same("1-0.png", Graphic.GrayScaleTexture(colour));
        // After an import the grid shows the My Photos list, with the new photo first and the add
        // slot after it.
        Assert.Equal(Titles[1], Txt(Grid + "0/Title"));
        Same("1-0.png", Spr(Grid + "1/#0/Picture").texture);
        Assert.Equal("Plus", Spr(Grid + "1/#1/Picture").name);
        Assert.Equal(1, Database.o.photoImported);
    }

    [Fact]
    public void RotateTurnsPhotoAQuarterAndClearsItsHistory()
    {
        Start();
        Import(90, 30, Quadrants);
        Texture2D before = Tex("1-0c.png");
        PlayerPrefs.SetString("1-0coloringorder", ",5,5,1");
        // Puts photo 1-0 into the Coloring list with a saved order, which the rotation must clear.
        Do("call Database.AddOrRemovePicture 2 1 0 true");
        Do("tap " + Grid + "1/#0");
        Assert.True(Active("Canvas/Picture/Rotate"));
        Do("tap Canvas/Picture/Rotate");
        Texture2D after = Tex("1-0c.png");
        foreach ((int i, int j) in new[] { (0, 0), (N - 1, 0), (0, N - 1), (N - 1, N - 1), (10, 200) })
            Assert.Equal(before.GetPixel(N - 1 - j, i), after.GetPixel(i, j));
        // The grey file, the panel image and the grid slot all show the rotated picture.
        Same("1-0.png", Graphic.GrayScaleTexture(after));
        Same("1-0.png", Spr("Canvas/Picture/Image").texture);
        Same("1-0.png", Spr(Grid + "1/#0/Picture").texture);
        Assert.Equal("", PlayerPrefs.GetString("1-0coloringorder"));
        Assert.Empty(Database.o.categories[2].indexes);
    }

    [Fact]
    public void LockedPictureUnlocksByRewardOrApprovedPurchase()
    {
        Start();
        string thumb = Rows + "2/Strip/#1";
        Assert.True(Active(thumb + "/Lock"));
        Assert.False(Active(Rows + "2/Strip/#0/Lock"));
        Do("tap " + thumb);
        // Unlock opens the purchase panel. Buying fails here, and restoring is reported as not
        // supported.
        Do("tap Canvas/Picture/Unlock");
        Assert.True(Active("Canvas/Purchase"));
        Do("tap Canvas/Purchase/BuyAll");
        Assert.False(Database.o.purchased);
        Assert.Contains(log, l => l.StartsWith("OnPurchaseFailed"));
        Do("call Purchaser.RestorePurchases");
        Assert.Contains(log, l => l.StartsWith("RestorePurchases FAIL. Not supported"));
        Do("tap Canvas/Purchase/Watch");
        // A rewarded watch stores lock state 0 for 5-1. The default of 2 would show that the key
        // was never written.
        Assert.Equal(0, PlayerPrefs.GetInt("5-1lock", 2));
        Assert.False(Active(thumb + "/Lock") || Active("Canvas/Picture/Unlock"));
        // The unlock-all button stays, because only one picture was unlocked.
        Assert.True(Active("Canvas/Menu/TopBar/Purchase"));
        // Holds the current Canvas so the test can tell afterwards whether it was destroyed.
        Transform canvas = Host.Find("Canvas");
        UnityPurchasing.ApprovePurchase(Purchaser.kUnlockAllNonConsumable);
        Do("wait 1");
        Assert.True(Database.o.purchased);
        Assert.Equal(1, PlayerPrefs.GetInt("Purchased"));
        // A destroyed Unity object converts to false, so the old Canvas is gone; the path lookup
        // below finds a Canvas again.
        Assert.False(canvas);
        Assert.False(Active("Canvas/Menu/TopBar/Purchase"));
    }

    [Fact]
    public void ResolutionChangeWipesProgressAndRemakesPictures()
    {
        Start();
        Do("tap " + Rows + "1/Strip/#0");
        Do("tap Canvas/Picture/Favorite");
        Do("tap Canvas/Picture/Close");
        PlayerPrefs.SetString("4-0coloringorder", ",5,5,1");
        // Two Close taps dismiss the two server notices shown in turn at start.
        Do("tap " + Note + "Close");
        Do("tap " + Note + "Close");
        Do("tap Canvas/Menu/TopBar/Settings");
        // Slider index 2 selects resolution factor 3.
        Find<Slider>("Canvas/Settings/Resolution").value = 2;
        // Applied while the category rows are still loading: the old loader stops.
        Do("call MainUI.SwitchMode true");
        Do("tap Canvas/Settings/Apply");
        Assert.Equal("Wait...", Txt(Note + "Notice/Title"));
        Do("wait 1");
        Assert.False(Active("Canvas/Notification"));
        // Factor 3 (slider index 2) is 150 boxes in portions of 25.
        Assert.Equal((150, 25, 3), (N, Picture.PORTION_SIZE, PlayerPrefs.GetInt("ResoultionFactor")));
        Assert.Equal(FontStyle.Bold, Find<Text>("Canvas/Settings/Modes/#2").fontStyle);
        foreach (string name in BuiltIn)
        {
            Assert.Equal(N, Tex(name + "c.png").width);
            Same(name + ".png", Graphic.GrayScaleTexture(Tex(name + "c.png")));
        }
        Assert.Equal(N * Picture.MASK_UNIT, Tex("Mask.png").width);
        // 150 boxes in portions of 25 gives a 6×6 grid, with files named Portion0,0 to Portion5,5.
        Assert.Equal(6 * 6, Directory.GetFiles(data, "Portion*.png").Length);
        Assert.Equal(Picture.BOX_SIZE * 25, Tex("Portion5,5.png").width);
        Assert.Equal("", PlayerPrefs.GetString("4-0coloringorder"));
        // Progress and favourites are wiped along with the pictures.
        Assert.Empty(Database.o.categories[0].indexes);
        Assert.Equal(Titles[4], Txt(Rows + "1/Title"));
        Assert.Equal(3, Host.Find("Canvas/Menu/Categories/Content").childCount);
    }

    [Fact]
    public void ServerNoticesShowInTurnOpenLinksAndAreNotSentAgain()
    {
        Start();
        int id = Database.o.id;
        Assert.True(Active("Canvas/Notification/Icon"));
        Assert.Equal(("NewsFeed", Server.Notices[0].Message), (Txt(Note + "Notice/Title"), Txt(Note + "Notice/Body/Message")));
        Do("tap " + Note + "Notice/Body");
        // Tapping the body opens the first word of the message that starts with "http".
        Assert.Contains("OpenURL " + Server.Notices[0].Message.Split(' ').First(w => w.StartsWith("http")), log);
        Do("tap " + Note + "Close");
        Assert.Equal(("Reply", Server.Notices[1].Message), (Txt(Note + "Notice/Title"), Txt(Note + "Notice/Body/Message")));
        Do("tap " + Note + "Notice/Ok");
        Assert.False(Active("Canvas/Notification"));
        // Viewed reports are sent without waiting, so the test polls until both reach the server.
        Until(() => Server.Viewed.Keys.Count(k => k.Id == id) == 2);
        Do("call NotificationUI.CheckNotificationsFromServer");
        Do("wait 1.5");
        // Checking again shows nothing, because both notices are marked viewed for this device.
        Assert.False(Active("Canvas/Notification"));
    }

    [Fact]
    public void FeedbackAskedByCounterSentAndAnswered()
    {
        Start();
        Do("tap " + Note + "Close");
        Do("tap " + Note + "Close");
        PlayerPrefs.SetInt("AskFeedbackCounter", 1);
        // From 1 the counter is decremented, and the ask that follows shows nothing.
        Do("call NotificationUI.DecrementFeedbackCounter");
        Do("call NotificationUI.AskForFeedback");
        Assert.False(Active("Canvas/Notification"));
        Do("call NotificationUI.FeedbackCounterCheckPoint");
        // The checkpoint sets the counter to −99; the next ask then shows the question and sets it
        // to 15.
        Assert.Equal(-99, PlayerPrefs.GetInt("AskFeedbackCounter"));
        Do("call NotificationUI.AskForFeedback");
        Assert.True(Active(Note + "Ask"));
        Assert.Equal(15, PlayerPrefs.GetInt("AskFeedbackCounter"));
        Do("call NotificationUI.FeedbackCounterCheckPoint");
        // At 15 the checkpoint leaves the counter as it is.
        Assert.Equal(15, PlayerPrefs.GetInt("AskFeedbackCounter"));
        Do("tap " + Note + "Ask/Feedback");
        Button send = Find<Button>(Note + "Feedback/Send");
        InputField input = Find<InputField>(Note + "Feedback/Input");
        // Send stays disabled while the input is empty.
        Assert.False(send.interactable);
        // A value over the server's 4 MiB form limit gets an error answer instead of "done".
        string big = new string('x', 4 * 1024 * 1024 + 1);
        input.text = big;
        Assert.True(send.interactable);
        Do("tap " + Note + "Feedback/Send");
        Assert.StartsWith("Error!", Txt(Note + "Notice/Body/Message"));
        // A failed send keeps the text, so the user can try again.
        Assert.Equal(big, input.text);
        Assert.DoesNotContain(Server.Feedback, f => f.Id == Database.o.id);
        Do("tap " + Note + "Close");
        // Setting −99 makes the next ask show the question again.
        PlayerPrefs.SetInt("AskFeedbackCounter", -99);
        Do("call NotificationUI.AskForFeedback");
        Do("tap " + Note + "Ask/Feedback");
        input.text = "More birds please";
        Do("tap " + Note + "Feedback/Send");
        Assert.Contains((Database.o.id, "More birds please"), Server.Feedback);
        Assert.StartsWith("Thank you", Txt(Note + "Notice/Body/Message"));
        Assert.Equal("", input.text);
        Assert.False(send.interactable);
        Do("tap " + Note + "Close");
        PlayerPrefs.SetInt("AskFeedbackCounter", -99);
        Do("call NotificationUI.AskForFeedback");
        Do("tap " + Note + "Ask/Rate");
        // Rating marks the device as feedbacked and opens the store page for this app's
        // identifier.
        Assert.True(Database.o.feedbacked);
        Assert.Equal(1, PlayerPrefs.GetInt("Feedbacked"));
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=" + Application.identifier, log);
        Do("tap " + Note + "Close");
        PlayerPrefs.SetInt("AskFeedbackCounter", -99);
        Do("call NotificationUI.AskForFeedback");
        // Once feedbacked, asking shows nothing, even at −99.
        Assert.False(Active("Canvas/Notification"));
    }

    /// <summary>
    /// One swipe: touch at the start x, begin the drag, move to the end x, end the drag, all at y =
    /// 300. A swipe from 900 to 300 moves toward later banners.
    /// </summary>
    void Swipe(int from, int to)
    {
        Do("touch " + from + ",300");
        Do("call BannerUI.UI_BeginDrag");
        Do("touch " + to + ",300");
        Do("call BannerUI.UI_EndnDrag");
    }

    [Fact]
    public void BannersShowFourAdsAdvanceSwipeAndCountClicks()
    {
        Start();
        MyAd[] ads = AdManager.o.customAd.ads;
        // Each banner's object name is its index into the ads array, and the four must be
        // different ads.
        int[] shown = Enumerable.Range(0, 4).Select(i => int.Parse(Host.Find("Canvas/Menu/Banners/Content/#" + i).name)).ToArray();
        Assert.Equal(4, shown.Distinct().Count());
        for (int i = 0; i < 4; i++)
            Same("Ad" + ads[shown[i]].id + ".png", Spr("Canvas/Menu/Banners/Content/#" + i).texture);
        Do("tap Canvas/Menu/Banners/Content/#2");
        Do("tap Canvas/Menu/Banners/Content/#2");
        MyAd ad = ads[shown[2]];
        Assert.Contains("OpenURL " + ad.url, log);
        // Each tap on a banner opens its URL and adds one to its stored click count.
        Assert.Equal(2, PlayerPrefs.GetInt("CustomAdClicked" + ad.id));
        Scrollbar bar = Find<Scrollbar>("Canvas/Menu/Banners/Scrollbar");
        Assert.Equal(0f, bar.value);
        Do("wait 10");
        // Four banners give scroll steps of 1/3, so one timer advance moves from 0 to 1/3.
        Assert.Equal(1f / 3, bar.value);
        // Swipes stop at the last banner; the timer then wraps to the first.
        Swipe(900, 300);
        Swipe(900, 300);
        Swipe(900, 300);
        Do("wait 1");
        Assert.Equal(1f, bar.value);
        Do("wait 10");
        Assert.Equal(0f, bar.value);
        Swipe(300, 900);
        Do("wait 1");
        // At the first banner, a swipe back leaves the bar at 0.
        Assert.Equal(0f, bar.value);
        Do("tap Canvas/Menu/Banners/Home");
        Assert.Contains(log, l => l.StartsWith("OpenURL https://play.google.com/store/apps/dev?id="));
    }

    [Fact]
    public void AdsSetupKeepsServerSettingsAndFallsBackToCustomAd()
    {
        Start();
        PlayerPrefs.SetInt("UnityAdEnable", 0);
        PlayerPrefs.SetInt("FacebookAdEnable", 1);
        // One stored custom ad in the form id, tab, appId, tab, url. Its image file is deleted
        // below.
        PlayerPrefs.SetString("CustomAds", "9\tgone\thttps://example.com");
        foreach (string file in Directory.GetFiles(data, "Ad*.png"))
            File.Delete(file);
        Restart();
        // On restart the ad manager uses the stored settings before the server answers.
        Assert.False(AdManager.o.unity.enable);
        Assert.True(AdManager.o.facebook.enable);
        Assert.Equal("9", AdManager.o.customAd.ads.Single().id);
        Do("wait 2");
        // Fetches the same settings the app requests, posting an empty form, so the stored values
        // can be compared with them.
        WWW www = new WWW(Web.AdManagerUrl, new WWWForm());
        Until(() => www.isDone);
        JsonData answer = JsonMapper.ToObject(www.text);
        Assert.Equal(((int)answer[0]["unity"], (int)answer[0]["admob"], (int)answer[0]["facebook"]),
            (PlayerPrefs.GetInt("UnityAdEnable"), PlayerPrefs.GetInt("AdmobEnable"), PlayerPrefs.GetInt("FacebookAdEnable")));
        Assert.Equal(answer[0]["admobAndroidInterstitialId"].ToString(), PlayerPrefs.GetString("AdmobAndroidInterstitialID"));
        Assert.Equal(answer[0]["unityAdAndroidId"].ToString(), PlayerPrefs.GetString("UnityAdAndroidID"));
        string[] lines = PlayerPrefs.GetString("CustomAds").Split('\n');
        // Entry 0 of the answer holds the network switches and ids, and each later entry is one
        // custom ad. The stored lines therefore number one less than the entries.
        Assert.Equal(answer.Count - 1, lines.Length);
        for (int i = 1; i < answer.Count; i++)
        {
            Assert.Equal(answer[i]["id"] + "\t" + answer[i]["appId"] + "\t" + answer[i]["url"], lines[i - 1]);
            // Each ad image was downloaded from the server's projects/<appId>/ad.png into
            // Ad<id>.png.
            Assert.Equal(File.ReadAllBytes(ServerFile(answer[i]["appId"].ToString(), "ad.png")), File.ReadAllBytes(DataFile("Ad" + answer[i]["id"] + ".png")));
        }
        // No ad network shows here, so the custom ads take turns; an interstitial in the menu rewards the opened picture.
        Do("tap " + Rows + "1/Strip/#0");
        MyAd[] ads = AdManager.o.customAd.ads;
        // Two interstitials in a row show ads 0 and 1 in turn, each counted as shown once.
        for (int i = 0; i < 2; i++)
        {
            Do("call AdManager.ShowInterstitial");
            Assert.True(Active("AdManager/Panel"));
            Assert.Same(ads[i].landscape, Spr("AdManager/Panel"));
            Assert.Equal(1, PlayerPrefs.GetInt("CustomAdShown" + ads[i].id));
            Do("tap AdManager/Panel/Close");
        }
    }

    [Fact]
    public void PauseSendsStatsToServer()
    {
        Start();
        Do("tap " + Rows + "1/Strip/#0");
        Do("tap Canvas/Picture/Favorite");
        Do("pause");
        int id = Database.o.id;
        // Stats are sent without waiting after the pause, so the test polls until the server holds
        // exactly the app's stats string.
        Until(() => Server.Stats.TryGetValue(id, out string s) && s == Database.o.ToStatsString());
        // Counters # custom ads # favourites # coloring # completed
        Assert.Equal("4|0", Server.Stats[id].Split('#')[2]);
        Assert.Equal(Database.o.mainOpened, PlayerPrefs.GetInt("MainOpened"));
        // Resumes the app before the test ends.
        Do("resume");
    }

    [Fact]
    public void StartColouringLoadsScene1AndMovesCategoryFirst()
    {
        Start();
        Do("tap " + Rows + "2/Strip/#0");
        Do("tap Canvas/Picture/Start");
        Assert.True(Active("Canvas/Loading"));
        Do("wait 2");
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal((5, 0), (Game.categoryNo, Game.pictureNo));
        // Opening a picture from category 5 swaps the view positions of categories 4 and 5. After
        // a restart, category 5 fills the first home row.
        Assert.Equal((5, 4), (PlayerPrefs.GetInt("4ViewPosition"), PlayerPrefs.GetInt("5ViewPosition")));
        Restart();
        Assert.Equal(Titles[5], Txt(Rows + "1/Title"));
    }

    [Fact]
    public void ResetFromColoringListLeavesGreyCopyThatColoursAgain()
    {
        Start();
        OpenGame();
        PaintOneBox();
        Do("tap Canvas/GamePlay/Back");
        // Waits for the return to the menu scene.
        Do("wait 7");
        Open("Canvas/Menu/TopBar/Library");
        Open(Rows + "3/SeeMore");
        Do("tap " + Grid + "0/Trash");
        Open(Grid + "1/#0/Trash");
        // The reset left a colour file whose greyscale equals the grey file, with no colouring
        // history or Coloring-list entry.
        Same("4-0.png", Graphic.GrayScaleTexture(Tex("4-0c.png")));
        Assert.Empty(Database.o.categories[2].indexes);
        Assert.Equal("", PlayerPrefs.GetString("4-0coloringorder"));
        Do("tap Canvas/Menu/Pictures/Content/Toolbar/Back");
        Open("Canvas/Menu/TopBar/Home");
        OpenGame();
        // The reopened picture starts with no boxes filled.
        Assert.Equal(0, Picture.o.filledBoxes);
        PaintOneBox();
        // Pausing saves the session, which puts 4-0 back into the Coloring list with its progress.
        Do("pause");
        Assert.Contains(new Vector2Int(4, 0), Database.o.categories[2].indexes);
        Assert.True(PlayerPrefs.GetFloat("4-0progress") > 0);
    }

    [Fact]
    public void ClosingANoticeReportsItsOwnType()
    {
        Start();
        int id = Database.o.id;
        Do("tap " + Note + "Close");
        // Closing the first notice records (id, 1) on the server; the second stays unrecorded
        // until it is closed too.
        Until(() => Server.Viewed.ContainsKey((id, 1)));
        Assert.Equal("Reply", Txt(Note + "Notice/Title"));
        Assert.False(Server.Viewed.ContainsKey((id, 2)));
        Do("tap " + Note + "Close");
        Until(() => Server.Viewed.ContainsKey((id, 2)));
    }
}
