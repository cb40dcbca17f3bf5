/*
 * Rotates a set of banner images in a horizontal scroll view and opens the ad each one shows.
 * ShowBannerAds gives every image a distinct random ad and enables the component. After that,
 * Update advances the panel when the timer expires, and a drag steps one panel; both go through
 * ScrollPanel, which resets the timer and restarts the scrollbar slide.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class manages banner ads
/// </summary>
public class BannerUI : MonoBehaviour {
    private int noOfPanels = 4;
    private int current;
    /// <summary>
    /// This is the Time.time of the next auto-advance; each scroll pushes it transitionTime seconds
    /// ahead.
    /// </summary>
    private float animationTimer = 11f;
    private float transitionTime = 8f;
    private float drag;
    private float scrollValue;
    private Coroutine routineScrollbar;
    [SerializeField] private Scrollbar scrollbar;              
    [SerializeField] private ScrollRect bannerScrollRect;      
    [SerializeField] private Image[] bannersAds;               
    public static BannerUI o;                                   

    private void Awake() {
        o = this;
        // Update stays off, so there is no auto-scrolling, until ShowBannerAds finds enough ads.
        this.enabled = false;
    }

    private void Update() {
        if (Time.time > animationTimer) {
            // The timer wraps around: with 4 panels, panel 3 becomes 4, which exceeds 3, so it
            // resets to 0.
            current = (current += 1) > (noOfPanels - 1) ? 0 : current;
            ScrollPanel();
        }
    }

    /// <summary>
    /// When user holds down on banner
    /// </summary>
    public void UI_BeginDrag() {
        drag = (Input.mousePosition).x;
    }

    /// <summary>
    /// When user releases drag on banner
    /// </summary>
    public void UI_EndnDrag() {
        if (!this.enabled)
            return;
        // A release left of the press point moves to the next panel; an equal position counts as
        // moving back.
        current += ((drag - (Input.mousePosition).x) > 0 ? 1 : -1);
        // Unlike the timer, a drag clamps at the first and last panel instead of wrapping.
        current = current > (noOfPanels - 1) ? (noOfPanels - 1) : current < 0 ? 0 : current;
        ScrollPanel();
    }

    private void ScrollPanel() {
        // Stopping the old slide keeps two coroutines from driving the scrollbar at once.
        if (routineScrollbar != null)
            StopCoroutine(routineScrollbar);
        animationTimer = Time.time + transitionTime;
        // This maps the panel to a 0 to 1 scrollbar value; with 4 panels, panel 2 gives 2/3.
        scrollValue = current * 1f / (noOfPanels - 1);
        routineScrollbar = StartCoroutine(Code.ScrollbarSlide(scrollbar, scrollValue));
    }

    /// <summary>
    /// Opens store page on Google Play
    /// </summary>
    public void UI_OpenHomePage() {
        Application.OpenURL("https://play.google.com/store/apps/dev?id=0000000000000000000");
    }

    /// <summary>
    /// When user clicks on alink on banner
    /// </summary>
    public void UI_OpenAdLink(int index) {
        // The image name holds the ads index written by ShowBannerAds, so this needs that call
        // first.
        int i = int.Parse(bannersAds[index].name);
        Application.OpenURL(AdManager.o.customAd.ads[i].url);
        PlayerPrefs.SetInt("CustomAdClicked" + AdManager.o.customAd.ads[i].id,
            PlayerPrefs.GetInt("CustomAdClicked" + AdManager.o.customAd.ads[i].id, 0) + 1);
    }

    /// <summary>
    /// Show banner ads
    /// </summary>
    public void ShowBannerAds() {
        // Each image needs a distinct ad; with fewer ads than images, nothing changes.
        if (AdManager.o.customAd.ads.Length >= bannersAds.Length) {
            this.enabled = true;
            bannerScrollRect.horizontal = true;
            // Create a local list to eliminate duplicate ads
            System.Collections.Generic.List<int> AdIndices = new System.Collections.Generic.List<int>();
            for (int j = 0; j < AdManager.o.customAd.ads.Length; j++) {
                AdIndices.Add(j);
            }
            for (int i = 0; i < bannersAds.Length; i++) {
                int index = Random.Range(0, AdIndices.Count);
                bannersAds[i].sprite = AdManager.o.customAd.ads[AdIndices[index]].landscape;
                bannersAds[i].name = AdIndices[index].ToString();
                // Removing the chosen index keeps it from being picked again.
                AdIndices.RemoveAt(index);
            }
        }
    }
}
