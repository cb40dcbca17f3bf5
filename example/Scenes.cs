/*
 * Builds the menu scene (index 0) and the play scene (index 1) in code and registers both builders
 * with Engine. Each builder creates objects with Go, hooks button listeners with Click, sets text
 * with Label, and fills serialized fields through Set, which reaches private fields by reflection
 * and turns a GameObject into the component or Transform the field needs. Panels that start hidden
 * are deactivated only after their children have been created. Object names and child order
 * matter, because Host finds objects by path and by "#n" index.
 */
using System;
using System.Linq;
using System.Reflection;
using Kakera;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The two scenes as their scene files hold them: the objects that the scripts' serialized fields
/// point at, the children the code reaches by GetChild, and the methods the scene wires to its buttons.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Index 0 is the scene that Host.Start loads first.
        Engine.RegisterScene(0, Menu);
        Engine.RegisterScene(1, Play);
    }

    static void Menu()
    {
        // A null parent makes the object a root.
        Go("Main Camera", null, typeof(Camera));
        // The three UI scripts share one Canvas object; the fields below are filled on these
        // instances.
        GameObject canvas = Go("Canvas", null, typeof(MainUI), typeof(PictureUI), typeof(NotificationUI));
        MainUI main = canvas.GetComponent<MainUI>();
        PictureUI pictureUI = canvas.GetComponent<PictureUI>();
        NotificationUI notificationUI = canvas.GetComponent<NotificationUI>();

        // Menu: top bar, category rows, picture grid, banners.
        GameObject menu = Go("Menu", canvas), top = Go("TopBar", menu);
        // Home and Library share SwitchMode, passing true and false.
        Click(Go("Home", top, typeof(Button)), () => main.SwitchMode(true));
        Click(Go("Library", top, typeof(Button)), () => main.SwitchMode(false));
        // Click returns the same object, so Set receives a GameObject and converts it to the
        // field's type.
        Set(main, "inAppPurchaseBtn", Click(Go("Purchase", top, typeof(Button)), pictureUI.PurchaseAllImages));
        GameObject settingsBtn = Go("Settings", top, typeof(Button));
        GameObject categories = Go("Categories", menu, typeof(ScrollRect));
        GameObject categoryContents = Go("Content", categories);
        // Header has no components or listeners and is child 0 of the category Content.
        Go("Header", categoryContents);
        GameObject pictures = Go("Pictures", menu, typeof(ScrollRect));
        GameObject pictureContents = Go("Content", pictures), toolbar = Go("Toolbar", pictureContents);
        Click(Go("Back", toolbar, typeof(Button)), main.UI_Back);
        Set(main, "picturesTitle", Go("Title", toolbar, typeof(Text)));
        // The foreach variable is fresh each iteration, so each lambda passes its own toolbar
        // Image.
        foreach (string name in new[] { "Trash", "Favorites" })
        {
            Image image = Go(name, toolbar, typeof(Image), typeof(Button)).GetComponent<Image>();
            Click(image.gameObject, () => main.UI_ShowFavorites(image));
        }
        // The picture list starts hidden, so at load the menu shows the categories.
        pictures.SetActive(false);
        Set(main, "categoryScrollRect", categories);
        Set(main, "categoryContents", categoryContents);
        Set(main, "pictureScrollRect", pictures);
        Set(main, "pictureContents", pictureContents);
        // These public fields are assigned directly; the private ones above go through Set.
        main.categoriesPanel = categories;
        main.picturesPanel = pictures;
        // The "add photo" sprite is a project asset outside Resources: a blank one stands in.
        Sprite plus = Graphic.TextureToSprite(new Texture2D(2, 2));
        // Named so that Show and Format print "Plus" rather than its size.
        plus.name = "Plus";
        Set(main, "plusImg", plus);

        GameObject banners = Go("Banners", menu, typeof(ScrollRect), typeof(BannerUI)), bannerContent = Go("Content", banners);
        // Banner names are ad indices (BannerUI renames them as it fills them).
        Image[] ads = new Image[4];
        for (int i = 0; i < ads.Length; i++)
        {
            // A copy per iteration, because the loop variable i is shared and would read 4 in
            // every lambda after the loop.
            int index = i;
            // BannerUI is fetched when the banner is tapped, not while the scene is built.
            ads[i] = Click(Go(i.ToString(), bannerContent, typeof(Image), typeof(Button)), () => banners.GetComponent<BannerUI>().UI_OpenAdLink(index)).GetComponent<Image>();
        }
        // An array is not a GameObject, so Set stores it unchanged.
        Set(banners.GetComponent<BannerUI>(), "bannersAds", ads);
        Set(banners.GetComponent<BannerUI>(), "bannerScrollRect", banners);
        Set(banners.GetComponent<BannerUI>(), "scrollbar", Go("Scrollbar", banners, typeof(Scrollbar)));
        Click(Go("Home", banners, typeof(Button)), banners.GetComponent<BannerUI>().UI_OpenHomePage);

        // Settings: the resolution slider and one label a factor (1..6).
        GameObject settings = Go("Settings", canvas);
        // The button only activates the panel; Close below deactivates it again.
        Click(settingsBtn, () => settings.SetActive(true));
        Slider slider = Go("Resolution", settings, typeof(Slider)).GetComponent<Slider>();
        // Whole numbers from 0 to 5 give six steps, one for each label created below.
        slider.minValue = 0;
        slider.maxValue = 5;
        slider.wholeNumbers = true;
        Set(main, "resolutionSlider", slider);
        GameObject modes = Go("Modes", settings);
        // Object names drop the spaces ("Very Low" becomes "VeryLow") while the label text keeps
        // them, so paths like "Settings/Modes/VeryLow" work.
        foreach (string mode in new[] { "Very Low", "Low", "Average", "Normal", "High", "Very High" })
            Label(Go(mode.Replace(" ", ""), modes, typeof(Text)), mode);
        main.resolutionModes = modes.transform;
        Click(Go("Apply", settings, typeof(Button)), main.UI_SetResolution);
        Click(Go("Close", settings, typeof(Button)), () => settings.SetActive(false));
        // Deactivated only after its children exist; they keep activeSelf true and show through
        // once the panel opens.
        settings.SetActive(false);

        // Picture panel, purchase panel and the loading screen.
        GameObject panel = Go("Picture", canvas);
        Set(pictureUI, "picturePanel", panel);
        Set(pictureUI, "image", Go("Image", panel, typeof(Image)));
        Set(pictureUI, "favoriteBtn", Click(Go("Favorite", panel, typeof(Image), typeof(Button)), pictureUI.ToggleFavorite));
        Set(pictureUI, "rotateBtn", Click(Go("Rotate", panel, typeof(Image), typeof(Button)), pictureUI.RotateImage));
        // Both Unlock and BuyTrigger call pictureUI.Unlock.
        Set(pictureUI, "unlockBtn", Click(Go("Unlock", panel, typeof(Image), typeof(Button)), pictureUI.Unlock));
        Set(pictureUI, "buyTrigger", Click(Go("BuyTrigger", panel, typeof(Button)), pictureUI.Unlock));
        Click(Go("Start", panel, typeof(Button)), pictureUI.StartColoring);
        Click(Go("Close", panel, typeof(Button)), pictureUI.Close);
        panel.SetActive(false);
        GameObject purchase = Go("Purchase", canvas);
        Set(pictureUI, "purchasePanel", purchase);
        Click(Go("BuyAll", purchase, typeof(Button)), pictureUI.PurchaseAllImages);
        // The ad manager kept from the first menu (a later scene's copy removes itself).
        Click(Go("Watch", purchase, typeof(Button)), () => AdManager.o.ShowRewarded());
        Click(Go("Close", purchase, typeof(Button)), () => purchase.SetActive(false));
        purchase.SetActive(false);
        // Loading returns the icon object, and Set converts it to the field's type.
        Set(pictureUI, "loadingImg", Loading(canvas));

        // Notices: the overlay holds the panel (close, ask for feedback, feedback form, notice).
        GameObject overlay = Go("Notification", canvas), notice = Go("Panel", overlay);
        // The field holds the inner panel, not the overlay that is deactivated last below.
        Set(notificationUI, "notificationPanel", notice);
        Click(Go("Close", notice, typeof(Button)), notificationUI.UI_Close);
        // Three alternative contents of the panel; form and message start hidden below, so Ask is
        // the one shown.
        GameObject ask = Go("Ask", notice), form = Go("Feedback", notice), message = Go("Notice", notice);
        Label(Go("Message", ask, typeof(Text)), "Do you like the game? Rate it or tell us what to make better.");
        Click(Go("Rate", ask, typeof(Button)), main.UI_OpenAppLink);
        // Swaps the question for the form within the same panel.
        Click(Go("Feedback", ask, typeof(Button)), () => { ask.SetActive(false); form.SetActive(true); });
        Label(Go("Title", form, typeof(Text)), "Feedback");
        Label(Go("Hint", form, typeof(Text)), "Your message");
        InputField input = Go("Input", form, typeof(InputField)).GetComponent<InputField>();
        // Runs on every change of the text, passing the field itself.
        input.onValueChanged.AddListener((text) => notificationUI.UI_SetInteractable(input));
        // Send starts not interactable, so Tap refuses it until something turns it on.
        Click(Go("Send", form, typeof(Button)), () => notificationUI.UI_SendFeedback(input)).GetComponent<Button>().interactable = false;
        Click(Go("Ok", message, typeof(Button)), notificationUI.UI_Close);
        Go("Title", message, typeof(Text));
        Text body = Go("Message", Go("Body", message, typeof(Button)), typeof(Text)).GetComponent<Text>();
        // The link is opened through the Body button, which holds the Message text as its child.
        Click(body.transform.parent.gameObject, () => notificationUI.UI_OpenLink(body));
        Set(notificationUI, "notificationIcon", Go("Icon", overlay, typeof(Image)));
        form.SetActive(false);
        message.SetActive(false);
        // The overlay goes last, after its inner parts, so the panel and Ask remain active inside
        // it.
        overlay.SetActive(false);

        // Kept across scenes: ads (with the custom ad's panel) and billing; then the photo picker
        // and the log console.
        GameObject adManager = Go("AdManager", null, typeof(AdManager));
        // The custom ad's panel is a child of the AdManager object, so it stays with that object.
        GameObject adPanel = Go("Panel", adManager, typeof(Image));
        Click(Go("Close", adPanel, typeof(Button)), () => adPanel.SetActive(false));
        adPanel.SetActive(false);
        // Set directly on the AdManager's customAd, once the AdManager component has been added.
        adManager.GetComponent<AdManager>().customAd.panel = adPanel.GetComponent<Image>();
        Go("Purchaser", null, typeof(Purchaser));
        // One object carries the picker, its controller and the renderer, so both Set calls below
        // convert the same GameObject into different field types.
        GameObject picker = Go("Unimgpicker", null, typeof(Unimgpicker), typeof(PickerController), typeof(SpriteRenderer));
        Set(picker.GetComponent<PickerController>(), "imagePicker", picker);
        Set(picker.GetComponent<PickerController>(), "imageRenderer", picker);
        Set(main, "imagePicker", picker);
        // Another root object, after the picker.
        Go("Log", null, typeof(Log));
    }

    static void Play()
    {
        Go("Main Camera", null, typeof(Camera));
        // Game, its audio, input and recap all sit on one root object.
        GameObject gameObject = Go("Game", null, typeof(Game), typeof(AudioSource), typeof(Inpute), typeof(Recap));
        Game game = gameObject.GetComponent<Game>();
        game.audio = gameObject.GetComponent<AudioSource>();
        game.audio.loop = true;
        game.loadingIcon = Go("LoadingIcon", gameObject, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        // Three clips, Sounds/Music0 to Music2; their count sets how many music entries are built
        // below.
        game.clips = Enumerable.Range(0, 3).Select(i => Resources.Load<AudioClip>("Sounds/Music" + i)).ToArray();
        // Each entry is a name followed by hex shades: "Red E53935 B71C1C" becomes name "Red" and
        // two shades through Hex.
        game.colors = new[] { "Red E53935 B71C1C", "Orange FB8C00 E65100", "Yellow FDD835 F9A825", "Green 43A047 1B5E20",
            "Blue 1E88E5 0D47A1", "Purple 8E24AA 4A148C", "Brown 6D4C41 3E2723", "Black 212121 000000" }
            .Select(entry => entry.Split(' ')).Select(entry => new GameColor { name = entry[0], shades = entry.Skip(1).Select(Hex).ToArray() }).ToArray();
        // Input starts off; the picture's opening transition turns it on.
        gameObject.GetComponent<Inpute>().enabled = false;

        // The picture survives scene loads (the first one built is kept, later copies remove
        // themselves).
        GameObject picture = Go("Picture", null, typeof(Picture));
        // Content and Mask are children of the picture object.
        picture.GetComponent<Picture>().content = Go("Content", picture).transform;
        picture.GetComponent<Picture>().mask = Go("Mask", picture, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();

        GameObject canvas = Go("Canvas", null, typeof(GameUi), typeof(GraphicRaycaster));
        // With the raycaster off, Host's Tap refuses every button under this canvas until
        // something enables it.
        canvas.GetComponent<GraphicRaycaster>().enabled = false;
        GameUi ui = canvas.GetComponent<GameUi>();
        GameObject panel = Go("GamePlay", canvas);
        ui.gamePlayPanel = panel;
        Click(Go("Back", panel, typeof(Button)), ui.BackBtn);
        Click(Go("Undo", panel, typeof(Button)), ui.UndoBtn);
        Set(ui, "musicBtn", Click(Go("Music", panel, typeof(Image), typeof(Button)), ui.ToggleMusicList));
        Set(ui, "soundBtn", Click(Go("Sound", panel, typeof(Image), typeof(Button)), ui.SoundBtn));
        // Fill is a child of Bar, and the field takes Fill's Image.
        ui.pictureBar = Go("Fill", Go("Bar", panel, typeof(Image)), typeof(Image)).GetComponent<Image>();
        ui.remainingBoxes = Go("Remaining", panel, typeof(Text)).GetComponent<Text>();
        ui.selectedColor = Go("Selected", panel, typeof(Image)).GetComponent<Image>();
        // The selected-colour swatch starts hidden.
        ui.selectedColor.gameObject.SetActive(false);
        ui.moveIcon = Go("Move", panel, typeof(Image));
        ui.colorContents = (RectTransform)Go("Content", Go("Colors", panel, typeof(ScrollRect))).transform;

        // Music list: a title, then one entry a clip (child 0 shown when not playing, child 1 when
        // playing).
        ui.musicList = Go("MusicList", canvas);
        // The entries go under Scroll/Content, with the title as child 0.
        GameObject list = Go("Content", Go("Scroll", ui.musicList, typeof(ScrollRect)));
        Label(Go("Title", list, typeof(Text)), "Music");
        for (int i = 0; i < game.clips.Length; i++)
        {
            // A copy per iteration, so each entry selects its own clip.
            int index = i;
            GameObject entry = Click(Go("Music" + i, list, typeof(Button)), () => ui.SelectClip(index));
            Go("Off", entry, typeof(Image));
            // Off is child 0 and On is child 1, the order used for the playing state; On starts
            // hidden.
            Go("On", entry, typeof(Image)).SetActive(false);
        }
        ui.musicList.SetActive(false);

        GameObject recap = Go("Recap", canvas);
        // The Recap script lives on the Game object, while its panel sits under the canvas.
        Click(Go("Close", recap, typeof(Button)), gameObject.GetComponent<Recap>().UI_Close);
        Set(gameObject.GetComponent<Recap>(), "recapPanel", recap);
        recap.SetActive(false);

        // Tutorial: a message step with the Next button, the "choose a colour" action step (done by
        // Picture.Select), then the end message.
        GameObject tutorialObject = Go("Tutorial", canvas, typeof(Tutorial), typeof(Image));
        Tutorial tutorial = tutorialObject.GetComponent<Tutorial>();
        GameObject box = Go("Box", tutorialObject);
        Set(tutorial, "info", Go("Info", box, typeof(Text)));
        // Tutorial.step is read when Next is tapped, so the current step is passed.
        GameObject next = Click(Go("Next", box, typeof(Image), typeof(Button)), () => tutorial.NextStep(Tutorial.step));
        Label(Go("Label", next, typeof(Text)), "Next");
        Set(tutorial, "nextBtn", next);
        GameObject pointer = Go("Pointer", tutorialObject, typeof(Image));
        pointer.SetActive(false);
        // Two steps: a plain message, then an action step with the pointer.
        Set(tutorial, "steps", new[] {
            new Step { message = "Welcome! Colour the picture box by box." },
            new Step { action = true, message = "Choose a colour", pointer = pointer } });
        Set(tutorial, "endMsg", "Now touch the boxes with that letter to paint them.");
        // The tutorial starts hidden, and game.tutorial keeps a reference to it.
        tutorialObject.SetActive(false);
        game.tutorial = tutorial;

        // The play scene gets its own loading screen under this canvas.
        Set(ui, "loadingImg", Loading(canvas));
    }

    // An inactive loading screen with its turning icon; returns the icon.
    static GameObject Loading(GameObject canvas)
    {
        GameObject loading = Go("Loading", canvas), icon = Go("Icon", loading, typeof(Image), typeof(Rotator));
        // Set stores the vector unchanged, since it is not a GameObject.
        Set(icon.GetComponent<Rotator>(), "rotationVector", new Vector3(0, 0, -180));
        loading.SetActive(false);
        return icon;
    }

    /// <summary>
    /// Creates the object, appends it as the last child of the parent when one is given, and adds
    /// the components in the order listed.
    /// </summary>
    static GameObject Go(string name, GameObject parent, params Type[] components)
    {
        GameObject gameObject = new GameObject(name);
        if (parent != null)
            gameObject.transform.SetParent(parent.transform);
        foreach (Type type in components)
            gameObject.AddComponent(type);
        return gameObject;
    }

    /// <summary>
    /// Returns the button object so the call can nest inside Set or Go.
    /// </summary>
    static GameObject Click(GameObject button, UnityAction action)
    {
        button.GetComponent<Button>().onClick.AddListener(action);
        return button;
    }

    static void Label(GameObject gameObject, string text)
    {
        // The object must already carry a Text component.
        gameObject.GetComponent<Text>().text = text;
    }

    static Color Hex(string hex)
    {
        // Reads the first six hex digits as red, green and blue, with alpha 1. "FF8000" gives (1,
        // 128/255, 0, 1).
        return new Color(Convert.ToInt32(hex.Substring(0, 2), 16) / 255f, Convert.ToInt32(hex.Substring(2, 2), 16) / 255f, Convert.ToInt32(hex.Substring(4, 2), 16) / 255f, 1f);
    }

    /// <summary>
    /// Sets a serialized field, private ones too, as the scene file does. A GameObject given for
    /// a component field stands for its component of that type.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        // Looks for a public or private instance field on the target's runtime type.
        FieldInfo info = target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (value is GameObject gameObject && info.FieldType != typeof(GameObject))
            value = typeof(Transform).IsAssignableFrom(info.FieldType) ? gameObject.transform : gameObject.GetComponent(info.FieldType);
        info.SetValue(target, value);
    }
}
