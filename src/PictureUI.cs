/*
 * Drives the preview panel for one picture in the menu. Open records the chosen category and
 * picture in Game's static fields, and StartColoring, ToggleFavorite, RotateImage, Unlock and
 * OnRewarded all act on those values. Lock state comes from PlayerPrefs, with a default taken from
 * Database.o.lockedPics.
 */
using UnityEngine;
using UnityEngine.UI;

public class PictureUI : MonoBehaviour
{
    [SerializeField] Image image;
    [SerializeField] Image loadingImg;
    [SerializeField] Image favoriteBtn;
    [SerializeField] GameObject rotateBtn;
    [SerializeField] GameObject unlockBtn;
    [SerializeField] GameObject buyTrigger;
    [SerializeField] GameObject picturePanel;
    [SerializeField] GameObject purchasePanel;
    /// <summary>
    /// The list tile that opened the panel; rotate, favorite and unlock update its sprite or its
    /// parent.
    /// </summary>
    Image openedImage;

    public static PictureUI o;
    bool favorite;
    private void Awake()
    {
        o = this;
    }

    public void Open(Image img, int catNo, int picNo)
    {
        openedImage = img;
        Game.pictureNo = picNo;
        Game.categoryNo = catNo;
        picturePanel.SetActive(true);
        // The rotate button is offered only for pictures in the MYPHOTOS category.
        rotateBtn.SetActive(Game.categoryNo == Database.MYPHOTOS);
        image.sprite = Database.o.GetWorkingImage(Game.categoryNo, Game.pictureNo);
        // Favorite when the Favorite category lists this (category, picture) pair.
        favorite = Database.o.categories[Database.FAVORITE].indexes.Contains(new Vector2Int(Game.categoryNo, Game.pictureNo));
        favoriteBtn.sprite = Resources.Load<Sprite>(favorite == true ? "Images/Favorite" : "Images/Unfavorite");
        o.CheckLock(unlockBtn, catNo, picNo);
        // The buy trigger follows the unlock button's visibility.
        buyTrigger.SetActive(unlockBtn.activeSelf);
        AudioSource.PlayClipAtPoint(Resources.Load<AudioClip>("Sounds/Click"), Vector3.zero);
    }

    /// <summary>
    /// Hides the panel; outside home it reopens the category list if that was showing and switches
    /// mode otherwise.
    /// </summary>
    public void Close()
    {
        picturePanel.SetActive(false);
        if (!MainUI.o.isHome)
        {
            if (MainUI.o.picturesPanel.activeSelf)
            {
                MainUI.o.OpenCategory(MainUI.o.openedCategory);
            }
            else
            {
                MainUI.o.SwitchMode(false);
            }
        }
    }

    public void StartColoring()
    {
        Database.o.SetViewPosition(Game.categoryNo);
        MainUI.o.StopAllCoroutines();
        NotificationUI.o.StopAllCoroutines();
        // Loads scene index 1 asynchronously with progress shown on loadingImg; menu coroutines
        // are stopped first.
        StartCoroutine(Code.LoadASyncLevel(1, loadingImg));
        loadingImg.transform.parent.gameObject.SetActive(true);
        Database.o.imageClicked++;
        AudioSource.PlayClipAtPoint(Resources.Load<AudioClip>("Sounds/Click"), Vector3.zero);
    }

    public void ToggleFavorite()
    {
        favorite = !favorite;
        favoriteBtn.sprite = Resources.Load<Sprite>(favorite == true ? "Images/Favorite" : "Images/Unfavorite");
        MainUI.o.SelectFavorite(openedImage.transform.parent, Game.categoryNo, Game.pictureNo, 0);
    }

    /// <summary>
    /// Rotates the source image 90° clockwise: rotated(i, j) = source(299 − j, i), so source (0, 0)
    /// at the bottom-left lands at (0, 299), the top-left. The stroke history is then emptied and
    /// the picture removed from the working and complete categories.
    /// </summary>
    public void RotateImage()
    {
        Texture2D sourceTexture = Database.o.GetSourceImage(Game.categoryNo, Game.pictureNo).texture;
        Texture2D rotated = new Texture2D(Picture.IMAGE_PIXELS, Picture.IMAGE_PIXELS);

        for (int i = 0; i < Picture.IMAGE_PIXELS; i++)
        {
            for (int j = 0; j < Picture.IMAGE_PIXELS; j++)
            {
                rotated.SetPixel(i, j, sourceTexture.GetPixel(Picture.IMAGE_PIXELS - j - 1, i));
            }
        }
        rotated.Apply();
        Database.o.SaveSourceImage(rotated, Game.categoryNo, Game.pictureNo, false, true);

        PlayerPrefs.SetString(Game.categoryNo + "-" + Game.pictureNo + "coloringorder", string.Empty);
        image.sprite = openedImage.sprite = Database.o.GetWorkingImage(Game.categoryNo, Game.pictureNo);
        Database.o.AddOrRemovePicture(Database.WORKING, Game.categoryNo, Game.pictureNo, false);
        Database.o.AddOrRemovePicture(Database.COMPLETE, Game.categoryNo, Game.pictureNo, false);
    }

    public void Unlock()
    {
        if (Database.o.lockedPics.Contains(new Vector2Int(Game.categoryNo, Game.pictureNo)))
        {
            purchasePanel.SetActive(true);
        }
    }

    public void PurchaseAllImages()
    {
        Purchaser.o.PurchaseAllImages();
    }

    public void CheckLock(GameObject obj, int catNo, int picNo)
    {
        // The status is the stored value, or, when nothing is stored, 2 for pictures in lockedPics
        // and 0 otherwise; any positive status shows obj unless everything was purchased.
        int status = PlayerPrefs.GetInt(catNo + "-" + picNo + "lock", Database.o.lockedPics.Contains(new Vector2Int(catNo, picNo)) ? 2 : 0);
        obj.SetActive(Database.o.purchased == false && status > 0);
    }

    public void OnRewarded()
    {
        // Storing 0 makes CheckLock treat the picture as unlocked from now on; child 1 of the
        // tile's parent is hidden as well.
        PlayerPrefs.SetInt(Game.categoryNo + "-" + Game.pictureNo + "lock", 0);
        unlockBtn.SetActive(false);
        openedImage.transform.parent.GetChild(1).gameObject.SetActive(false);
    }
}
