/*
 * Drives the home screen of a picture-colouring app. Start initialises the Database, registers
 * with the server, optionally counts new server images, and begins filling the category list. A
 * single coroutine handle, routineSwitch, is shared by every loader: category rows, picture rows
 * and resolution rebuilds all stop the running loader before starting their own. Loaders build one
 * row at a time and wait while the user scrolls, using a deadline set by OnContentScroll. Picture
 * panels route taps to PictureUI, the image picker or SelectFavorite, which edits the Database
 * lists, PlayerPrefs keys and image files together.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainUI : MonoBehaviour
{
    public const int DIV = 4;
    /// <summary>
    /// Thumbnail slots per category row; child index imagesInCategoryRow of a row's slot group is
    /// the placeholder shown when a category has no pictures.
    /// </summary>
    const int imagesInCategoryRow = 4;
    /// <summary>
    /// Pictures per row in LoadPictures; for example, 7 pictures give rows starting at 0, 3 and 6,
    /// with one slot active in the last row.
    /// </summary>
    const int imagesInPictureRow = 3;
    [SerializeField] Text picturesTitle;
    [SerializeField] Sprite plusImg;
    [SerializeField] Slider resolutionSlider;
    [SerializeField] GameObject inAppPurchaseBtn;
    [SerializeField] ScrollRect pictureScrollRect, categoryScrollRect;
    [SerializeField] RectTransform pictureContents, categoryContents;
    [SerializeField] Kakera.PickerController imagePicker;
    public int openedCategory;
    public Transform resolutionModes;
    public GameObject picturesPanel, categoriesPanel;
    /// <summary>
    /// Handle of the one running loader; each new load stops it first, so two loaders never fill
    /// the same content at once.
    /// </summary>
    Coroutine routineSwitch;
    public static MainUI o;
    /// <summary>
    /// scrollingTime is a deadline 0.15 s after the last real scroll movement, and the loaders wait
    /// until Time.time passes it; lastScrollValue is the position that movement is measured from.
    /// </summary>
    float scrollingTime, lastScrollValue;
    /// <summary>
    /// True lists categories from view position 4 to the end; false lists only positions 0 to 3.
    /// </summary>
    public bool isHome = true;

    private void Awake()
    {
        o = this;
    }

    private void Start()
    {
        // Registration results are stored only when the server returns an id above 0, so a failed
        // call leaves the previous id and lists in place.
        if (Database.Initialize())
        {
            StartCoroutine(Web.Register((id, categories, lockedPics) => {
                if (id > 0)
                {
                    Database.o.id = id;
                    PlayerPrefs.SetInt("ID", id);
                    Database.o._categories = categories;
                    Database.o._lockedPics = lockedPics;
                }
            }));
            if (Database.o.checkUpdates)
            {
                StartCoroutine(Web.CheckUpdates((images) => UpdatePicsCount(images), 3));
            }
        }

        // On first run the data is saved to the persistent path by SettingUpThings before the
        // categories load; later runs load them directly.
        if (Database.o.firstOpened)
        {
            StartCoroutine(SettingUpThings());
        }
        else
            routineSwitch = StartCoroutine(LoadCategories());

        inAppPurchaseBtn.SetActive(!Database.o.purchased);

        categoryScrollRect.onValueChanged.AddListener(OnContentScroll);
        pictureScrollRect.onValueChanged.AddListener(OnContentScroll);
        BannerUI.o.ShowBannerAds();
        NotificationUI.o.AskForFeedback();
        // The saved factor is 1-based and the slider is 0-based; with no saved value the factor is
        // 5 and the slider starts at 4.
        resolutionSlider.value = PlayerPrefs.GetInt("ResoultionFactor", 5) - 1;

        resolutionModes.GetChild((int)resolutionSlider.value).GetComponent<Text>().fontStyle = FontStyle.Bold;
        // Label children are 0-based too, so a recommended factor of 3 marks child 2.
        resolutionModes.GetChild(Database.o.GetResolutionAccordingToRAM() - 1).GetComponent<Text>().text += "\n<size=20>(Recommended)</size>";
        Database.o.mainOpened++;
        Debug.Log(Picture.IMAGE_PIXELS + "  PORTION_SIZE " + Picture.PORTION_SIZE + "  PORTION_DIVS " + Picture.PORTION_DIVS + "  Registered ID " + Database.o.id +"  RAM "+SystemInfo.systemMemorySize);
    }

    /// <summary>
    /// Only vertical moves of at least 0.0001 push the deadline, so tiny jitter from a settling
    /// scroll rect does not keep blocking the loaders.
    /// </summary>
    public void OnContentScroll(Vector2 value)
    {
        if(Mathf.Abs(value.y - lastScrollValue) >= 0.0001f)
        {
            scrollingTime = Time.time + 0.15f;
            lastScrollValue = value.y;
        }
    }

    public void UI_SetResolution()
    {
        // Type -1 shows the notice without its icon; SettingUpThings closes it with UI_Close once
        // the rebuild has started.
        NotificationUI.o.AddToShowQueue(new Notification(-1, "While we're getting things ready for you.", "Wait..."));
        Code.ClearChilds(categoryContents);
        if (routineSwitch != null)
            StopCoroutine(routineSwitch);
        // All progress is deleted before the new resolution is set, and the open Picture is
        // destroyed, so nothing made at the old resolution survives.
        Database.o.DeleteAllProgress();
        Database.o.SetAppResolution((int)resolutionSlider.value + 1);
        if (Picture.o)
            Destroy(Picture.o.gameObject);
        StartCoroutine(SettingUpThings());
        StartCoroutine(Web.CheckUpdates((images) => UpdatePicsCount(images), 3));
    }

    /// <summary>
    /// WaitForSeconds lets at least one frame render before the save runs; firstOpened is cleared
    /// only after the category loader has been started.
    /// </summary>
    IEnumerator SettingUpThings()
    {
        yield return new WaitForSeconds(0.1f);
        Database.o.SavingDataToPersistentPath();
        routineSwitch = StartCoroutine(LoadCategories());
        NotificationUI.o.UI_Close();
        Database.o.firstOpened = false;
    }

    /// <summary>
    /// Each name is read as "category-picture.ext"; for example, "5-12.jpg" gives category 5 and
    /// picture 12. A name without a '-' or with non-numeric parts throws. Only images with no local
    /// png raise the category's count.
    /// </summary>
    private void UpdatePicsCount(string[] images)
    {
        for (int i = 0; i < images.Length; i++)
        {
            int categoryNo = int.Parse(images[i].Split('.')[0].Split('-')[0]);
            int pictureNo = int.Parse(images[i].Split('.')[0].Split('-')[1]);
            if (!File.Exists(Path.Combine(Application.persistentDataPath, categoryNo + "-" + pictureNo + ".png")))
            {
                Database.o.categories[categoryNo].picsCount++;
            }
        }

        //update pics count text
        for (int i = 4; i < Database.o.categories.Length; i++)
        {
            // Home rows start at view position 4 in child 1, so view position i sits in child i-3;
            // rows that are not built yet are skipped.
            if (isHome && categoryContents.childCount > i - 4 + 1)
                categoryContents.GetChild(i - 4 + 1).GetChild(1).GetChild(0).GetComponent<Text>().text = "see more <size=22>(" + Database.o.categories[Database.o.viewPositions[i]].picsCount + ")</size>";
        }
    }

    public void UI_Back()
    {
        picturesPanel.SetActive(false);
        categoriesPanel.SetActive(true);
        // Rebuilds the category list in whichever mode was showing before the category was opened.
        SwitchMode(isHome);
    }

    public void SaveGalleryTexture(Texture2D texture)
    {
        // The new photo takes the old count as its number; with 3 photos it is saved as picture 3
        // and the count becomes 4.
        int newCount = ++Database.o.categories[Database.MYPHOTOS].picsCount;
        Database.o.SaveSourceImage(texture, Database.MYPHOTOS, newCount - 1, true, false);
        // OpenCategory stops the category loader that SwitchMode has just started, before its
        // first frame wait ends.
        SwitchMode(false);
        OpenCategory(Database.MYPHOTOS);
        Database.o.photoImported++;
        print("SaveGalleryTexture");
    }

    public void SwitchMode(bool flag)
    {
        isHome = flag;
        Code.ClearChilds(categoryContents);
        // Resets the list scroll to the same offset that OpenCategory uses for pictures.
        categoryContents.anchoredPosition = new Vector2(0, 20);
        if (routineSwitch != null)
            StopCoroutine(routineSwitch);
        routineSwitch = StartCoroutine(LoadCategories());
    }

    /// <summary>
    /// Builds one row per view position after two end-of-frame waits. In each row the thumbnails
    /// are switched on one per frame, up to 4 and up to the picture count; the placeholder shows
    /// only for an empty category. The loader then waits until scrolling stops before the next row.
    /// For example, with a count of 2, slots 0 and 1 are switched on and the placeholder stays
    /// hidden.
    /// </summary>
    IEnumerator LoadCategories()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        int startIndex = isHome ? 4 : 0;
        int LOOP = isHome ? Database.o.categories.Length : 4;

        for (int i = startIndex; i < LOOP; i += 1)
        {
            Transform row = Code.AddPanel(Resources.Load("Prefabs/CategoryPanel") as GameObject, categoryContents, 110, true);
            LoadCategoryPanel(row, Database.o.viewPositions[i]);
            for (int j = 0; j < imagesInCategoryRow; j += 1)
                if (Database.o.categories[Database.o.viewPositions[i]].picsCount > j)
                {
                    row.GetChild(2).GetChild(j).gameObject.SetActive(true);
                    yield return new WaitForEndOfFrame();
                }

            row.GetChild(2).GetChild(imagesInCategoryRow).gameObject.SetActive(Database.o.categories[Database.o.viewPositions[i]].picsCount == 0);

            yield return new WaitUntil(() => scrollingTime < Time.time);
        }
    }

    /// <summary>
    /// Fills a row's title, its see-more button and counter, and up to 4 thumbnails.
    /// GetPictureIndex may rewrite both numbers by ref to the picture a slot really shows. The
    /// copies are declared inside the loop, so each click closure keeps its own pair.
    /// </summary>
    public void LoadCategoryPanel(Transform row, int categoryNo)
    {
        row.GetChild(0).GetComponent<Text>().text = Database.o.categories[categoryNo].title;
        row.GetChild(1).GetComponent<Button>().onClick.AddListener(() => OpenCategory(categoryNo));
        row.GetChild(1).GetChild(0).GetComponent<Text>().text = "see more <size=22>(" + Database.o.categories[categoryNo].picsCount + ")</size>";
        for (int j = 0; j < imagesInCategoryRow && j < Database.o.categories[categoryNo].picsCount; j++)
        {
            int picNo = j;
            int catNo = categoryNo;
            Database.o.GetPictureIndex(ref catNo, ref picNo);
            Image img = row.GetChild(2).GetChild(j).GetChild(0).GetComponent<Image>();
            img.sprite = Database.o.GetWorkingImage(catNo, picNo);
            row.GetChild(2).GetChild(j).GetComponent<Button>().onClick.AddListener(() => PictureUI.o.Open(img, catNo, picNo));
            PictureUI.o.CheckLock(row.GetChild(2).GetChild(j).GetChild(1).gameObject, catNo, picNo);
        }
    }

    public void OpenCategory(int catNo)
    {
        openedCategory = catNo;
        picturesPanel.SetActive(true);
        categoriesPanel.SetActive(false);
        picturesTitle.text = Database.o.categories[catNo].title;
        // My Photos, Working and Complete show the trash button (child 2) in the header row; other
        // categories show the favourite button (child 3). UI_ShowFavorites treats child 0 as this
        // header and picture rows as starting at child 1.
        bool trash = catNo == Database.MYPHOTOS || catNo == Database.WORKING || catNo == Database.COMPLETE ? true : false;
        pictureContents.GetChild(0).GetChild(2).gameObject.SetActive(trash);
        pictureContents.GetChild(0).GetChild(3).gameObject.SetActive(!trash);
        pictureContents.GetChild(0).GetChild(2).GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/Trash");
        pictureContents.GetChild(0).GetChild(3).GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/Unfavorite");
        Code.ClearChilds(pictureContents);
        pictureContents.anchoredPosition = new Vector2(0, 20);

        if (routineSwitch != null)
            StopCoroutine(routineSwitch);
        routineSwitch = StartCoroutine(LoadPictures(catNo));
    }

    /// <summary>
    /// My Photos gets one extra slot for the add button; 4 photos give a length of 5, rows at 0 and
    /// 3, and slot 4 showing plusImg.
    /// </summary>
    IEnumerator LoadPictures(int catNo)
    {
        yield return new WaitForEndOfFrame();
        int length = Database.o.categories[catNo].picsCount;
        length += openedCategory == Database.MYPHOTOS ? 1 : 0;
        for (int i = 0; i < length; i += imagesInPictureRow)
        {
            Transform row = Code.AddPanel(Resources.Load("Prefabs/PicturePanel") as GameObject, pictureContents, 240, true);
            for (int no = 0; no < imagesInPictureRow; no += 1)
            {
                int picNo = i + no;
                if (picNo < length)
                {
                    row.GetChild(no).gameObject.SetActive(true);
                    Sprite icon = Database.o.GetWorkingImage(catNo, picNo);
                    // A picture with no local working image is downloaded as "catNo-picNo.jpg"
                    // from Web.ImagesFolder. On success the loader waits for scrolling to stop
                    // before saving it. On error the message is logged and the slot keeps a null
                    // sprite.
                    if (icon == null)
                    {
                        WWW www = new WWW(Web.ImagesFolder + catNo + "-" + picNo + ".jpg");
                        yield return www;
                        if (string.IsNullOrEmpty(www.error))
                        {
                            yield return new WaitUntil(() => scrollingTime < Time.time);
                            Database.o.SaveSourceImage(www.texture, catNo, picNo, true, false);
                            icon = Database.o.GetWorkingImage(catNo, picNo);
                        }
                        else
                        {
                            Debug.Log(string.Format("An error occurred while getting the imgae: {0}", www.error));
                        }
                        www.Dispose();
                    }
                    LoadPicturePanel(row.GetChild(no), openedCategory == Database.MYPHOTOS && picNo >= length - 1 ? plusImg : icon, picNo);

                    yield return new WaitForEndOfFrame();
                }
            }

            yield return new WaitUntil(() => scrollingTime < Time.time);
        }
    }

    /// <summary>
    /// In My Photos, the slot numbered the same as the photo count is the add slot and opens the
    /// image picker. Every other slot opens PictureUI for the resolved picture. Its trash or
    /// favourite button passes the opened category, or FAVORITE, to SelectFavorite.
    /// </summary>
    public void LoadPicturePanel(Transform panel, Sprite picture, int pictureNo)
    {
        int picNo = pictureNo;
        int catNo = openedCategory;
        Database.o.GetPictureIndex(ref catNo, ref picNo);
        panel.GetChild(0).GetComponent<Image>().sprite = picture;
        if (openedCategory == Database.MYPHOTOS && pictureNo == Database.o.categories[Database.MYPHOTOS].picsCount)
            panel.GetComponent<Button>().onClick.AddListener(() => imagePicker.OnPressShowPicker());
        else
        {
            panel.GetComponent<Button>().onClick.AddListener(() => PictureUI.o.Open(panel.GetChild(0).GetComponent<Image>(), catNo, picNo));
            bool trash =
                openedCategory == Database.MYPHOTOS || openedCategory == Database.WORKING || openedCategory == Database.COMPLETE ? true : false;
            panel.GetChild(trash ? 2 : 3).GetComponent<Button>().onClick.AddListener(() => SelectFavorite(panel, catNo, picNo, trash ? openedCategory : Database.FAVORITE));
            // The star shows as set when the resolved picture is already in the favourites list.
            if (Database.o.categories[Database.FAVORITE].indexes.Contains(new Vector2Int(catNo, picNo)))
            {
                panel.GetChild(3).GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/Favorite2");
            }
            PictureUI.o.CheckLock(panel.GetChild(1).gameObject, catNo, picNo);
        }
    }

    /// <summary>
    /// index 0 toggles a favourite; 1, 2 and 3 clear the colouring order and ad markers first; 1
    /// removes the photo's files, 2 and 3 make the grey working copy again.
    /// </summary>
    public void SelectFavorite(Transform panel, int catNo, int picNo, int index)
    {
        // Stays true for the trash-type indexes, so the final AddOrRemovePicture removes the
        // picture from that index's list.
        bool removeFav = true;
        if (index == Database.MYPHOTOS || index == Database.WORKING || index == Database.COMPLETE)
        { //1 trash, 2 color Picture, 3 removelockpic
            PlayerPrefs.SetString(catNo + "-" + picNo + "coloringorder", string.Empty);
            for (int j = 0; j < Game.noOfAds; j++)
            {
                // Every ad marker of the picture is reset to -999, the same default used when a
                // marker is moved.
                PlayerPrefs.SetInt(catNo + "-" + picNo + "colorAdNo" + j, -999);
            }

            if (index == Database.MYPHOTOS)
            { //trash        
                // A deleted photo is first dropped from the Working, Complete and Favourite lists.
                Database.o.AddOrRemovePicture(Database.WORKING, catNo, picNo, false);
                Database.o.AddOrRemovePicture(Database.COMPLETE, catNo, picNo, false);
                Database.o.AddOrRemovePicture(Database.FAVORITE, catNo, picNo, false);

                string path = Path.Combine(Application.persistentDataPath, Database.MYPHOTOS + "-");
                Database.o.categories[Database.MYPHOTOS].picsCount--;
                int lastPicNo = Database.o.categories[Database.MYPHOTOS].picsCount;
                // When the deleted photo is not the last one, the last photo's colour and plain
                // files overwrite its slot so numbers stay contiguous. For example, with photos 0
                // to 4, deleting 1 moves photo 4 to 1. File.Replace throws if a destination file
                // is missing, and its backup is removed afterwards.
                if (lastPicNo == picNo)
                {
                    File.Delete(path + picNo + "c" + ".png");
                    File.Delete(path + picNo + ".png");
                }
                else
                {
                    File.Replace(path + lastPicNo + "c" + ".png", path + picNo + "c" + ".png", path + "temp" + ".png");
                    File.Replace(path + lastPicNo + ".png", path + picNo + ".png", path + "temp" + ".png");
                    File.Delete(path + "temp" + ".png");
                    // Its list entries and saved keys move with its files.
                    string from = Database.MYPHOTOS + "-" + lastPicNo, to = Database.MYPHOTOS + "-" + picNo;
                    // Each list that held the moved photo under its old number gets it back under
                    // the new one.
                    foreach (int k in new[] { Database.FAVORITE, Database.WORKING, Database.COMPLETE })
                        if (Database.o.categories[k].indexes.Contains(new Vector2Int(Database.MYPHOTOS, lastPicNo)))
                        {
                            Database.o.AddOrRemovePicture(k, Database.MYPHOTOS, lastPicNo, false);
                            Database.o.AddOrRemovePicture(k, Database.MYPHOTOS, picNo, true);
                        }
                    PlayerPrefs.SetString(to + "coloringorder", PlayerPrefs.GetString(from + "coloringorder"));
                    PlayerPrefs.SetString(from + "coloringorder", string.Empty);
                    PlayerPrefs.SetFloat(to + "progress", PlayerPrefs.GetFloat(from + "progress"));
                    PlayerPrefs.DeleteKey(from + "progress");
                    for (int j = 0; j < Game.noOfAds; j++)
                    {
                        PlayerPrefs.SetInt(to + "colorAdNo" + j, PlayerPrefs.GetInt(from + "colorAdNo" + j, -999));
                        PlayerPrefs.SetInt(from + "colorAdNo" + j, -999);
                    }
                    // The target's audio key is cleared first, so a moved photo without audio does
                    // not inherit the deleted photo's flag.
                    PlayerPrefs.DeleteKey(to + "audio");
                    if (PlayerPrefs.HasKey(from + "audio"))
                        PlayerPrefs.SetInt(to + "audio", PlayerPrefs.GetInt(from + "audio"));
                    PlayerPrefs.DeleteKey(from + "audio");
                }
            }
            else //Color or Lock remove: the grey working copy is made again from the colour copy
                Database.o.SaveSourceImage(Database.o.GetSourceImage(catNo, picNo).texture, catNo, picNo, false, true);
        }
        else if (index == Database.FAVORITE)
        {//favorite
            // Toggles the favourite: a picture already in the list is removed, and otherwise it is
            // added. The star icon changes only while the pictures panel is showing.
            removeFav = Database.o.categories[Database.FAVORITE].indexes.Contains(new Vector2Int(catNo, picNo));
            if (picturesPanel.activeSelf)
                panel.GetChild(3).GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>(!removeFav ? "Images/Favorite2" : "Images/Unfavorite2");
        }
        Database.o.AddOrRemovePicture(index, catNo, picNo, !removeFav);
        // The panel shrinks away unless a photo is only being favourited; after a delete My Photos
        // is reloaded to renumber its slots.
        if (
            picturesPanel.activeSelf &&
            !isHome &&
            (catNo != Database.MYPHOTOS || index != Database.FAVORITE))
            StartCoroutine(Code.ScaleObj(panel, Vector2.zero, (flag) => { if (index == Database.MYPHOTOS) OpenCategory(Database.MYPHOTOS); }, 2));
    }

    /// <summary>
    /// Toggles edit mode for the open category's rows. It uses trash buttons (index 2) for My
    /// Photos, Working and Complete, and favourite buttons (index 3) otherwise. It turns on when
    /// the first picture's button is hidden: the buttons show and each lock image is disabled.
    /// </summary>
    public void UI_ShowFavorites(Image img)
    {
        int index = openedCategory == Database.MYPHOTOS || openedCategory == Database.WORKING || openedCategory == Database.COMPLETE ? 2 : 3;
        bool removeFav = pictureContents.childCount > 1 && !pictureContents.GetChild(1).GetChild(0).GetChild(index).gameObject.activeSelf;
        if (index == 2)
            img.sprite = Resources.Load<Sprite>(removeFav ? "Images/TrashPress" : "Images/Trash");
        else
            img.sprite = Resources.Load<Sprite>(removeFav ? "Images/Favorite" : "Images/Unfavorite");

        int picCount = Database.o.categories[openedCategory].picsCount;
        int rowCount = pictureContents.childCount;

        // j caps the changed slots at the picture count, so the My Photos add slot is left alone;
        // with a count of 4 and rows of 3, the first row and one slot of the second are changed.
        for (int i = 1, j = 0; i < rowCount; i++)
            for (int k = 0; k < pictureContents.GetChild(i).childCount && j++ < picCount; k++)
            {
                pictureContents.GetChild(i).GetChild(k).GetChild(1).GetComponent<Image>().enabled = !removeFav;
                pictureContents.GetChild(i).GetChild(k).GetChild(index).gameObject.SetActive(removeFav);
            }
    }

    public void UI_OpenAppLink()
    {
        // Feedback is marked given in memory and in PlayerPrefs, so AskForFeedback stops
        // prompting; a Database flag picks which store page opens.
        Database.o.feedbacked = true;
        PlayerPrefs.SetInt("Feedbacked", 1);
        Application.OpenURL(Database.o.amazon ? "https://www.amazon.com/dp/YOUR_AMAZON_APP_ID" : "https://play.google.com/store/apps/details?id=" + Application.identifier);
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Stats are saved whenever the app loses focus or is paused.
        if (!hasFocus)
            Database.o.SaveStats();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
            Database.o.SaveStats();
    }
}
