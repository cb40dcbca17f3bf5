/*
 * Turns touch input into panning, pinch-zooming, painting and color picking on the picture from
 * Picture.o, and eases the picture back into bounds whenever no touch is held. OnDown starts a
 * gesture; Update then reads the touches each frame, converts them to world points and either
 * paints, drags or zooms. OnUp decides whether the gesture was a tap that picks a color. Load must
 * run after Picture is loaded, because it caches the picture transform and the screen sizes that
 * every later step uses. lastPosition and lastZoom carry the previous frame's touch point and
 * pinch distance between Update, Drag and Zoom.
 */
using UnityEngine;

public class Inpute : MonoBehaviour
{
    bool input;
    /// <summary>
    /// Number of boxes painted since OnDown; any nonzero total stops OnUp from treating the gesture
    /// as a color pick.
    /// </summary>
    int boxCount;

    new Camera camera;
    Vector2 firstPosition;
    Vector2 lastPosition, mousePosition;

    Vector2 SCREEN_EXTENT;
    Transform picture;
    Vector3 axis;
    Vector2 minDrag, maxDrag;

    public float minZoom = 1;
    public float maxZoom = 9;
    public float zoomSpeed = 0.01f;
    public float lastZoom;
    float deltaMagnitudeDiff;
    public Vector2 otherTouch;
    Vector3 deltaZoom;
    /// <summary>
    /// Frames left in which lastPosition and lastZoom are re-synced to the current touches: 0 on a
    /// new touch gives one frame and 1 on a cancelled touch gives two, so the next Drag or Zoom
    /// sees no jump.
    /// </summary>
    int skip;

    public static Inpute o;

    void Awake()
    {
        o = this;
    }

    /// <summary>
    /// Call after Picture Load. Dependency
    /// </summary>
    public void Load()
    {
        camera = Camera.main;
        picture = Picture.o.transform;
        picture.position = Vector3.zero;
        picture.localScale = Vector3.one;
        // Both axes are reduced by 10% of the screen width, not the height; SetBoundaries adds the
        // scaled image extent to this result.
        SCREEN_EXTENT = new Vector2(Picture.SCREEN_EXTENT.x - Picture.SCREEN_SIZE.x * 0.1f, Picture.SCREEN_EXTENT.y - Picture.SCREEN_SIZE.x * 0.1f);
    }

    public void OnDown()
    {
        input = true;
        boxCount = 0;
        // Kept in screen pixels, unlike mousePosition, because OnUp compares it with the raw
        // pointer position.
        firstPosition = Input.mousePosition;
    }

    public void OnUp()
    {
        if (Input.touchCount <= 1 && boxCount == 0)
            if ((((Vector2)Input.mousePosition) - firstPosition).sqrMagnitude < 9)
                SelectColor();
    }
    
    void Update()
    {
        if (input)
        {
            foreach(var touch in Input.touches)
            {
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        skip = 0;
                        break;
                    case TouchPhase.Canceled:
                        skip = 1;
                        break;
                }
            }

            if (Input.touchCount > 0)
            {
                mousePosition = camera.ScreenToWorldPoint(Input.touches[0].position);

                if (Input.touchCount > 1)
                {
                    otherTouch = camera.ScreenToWorldPoint(Input.touches[1].position);
                }
            }
            else 
                input = false;

            // skip falls to -1 after the re-sync frames and stays there until the next Began or
            // Canceled touch.
            if (skip >= 0)
            {
                lastPosition = mousePosition;

                if (Input.touchCount > 1)
                {
                    lastZoom = (mousePosition - otherTouch).magnitude;
                }
                skip--;
            }

            if (Input.touchCount == 1)
            {
                // With a color selected, one finger paints; with none selected, it pans.
                if (Picture.o.selectedColor > 0)
                    Paint();
                else
                    Drag();
            }
            else if(Input.touchCount > 1)
            {
                // Zoom runs before Drag, so the pan is applied after the same frame's pivot
                // correction.
                Zoom();
                Drag();
            }
        }
        else
        {
            LerpingAnimations();
        }
    }

    public void SelectColor()
    {
        Vector2Int pixel = Maths.WorldToImagePixel(mousePosition, picture.position, Picture.SCREEN_SIZE.x * picture.localScale.x,
            Picture.IMAGE_PIXELS);
        if (pixel.x >= 0 && pixel.x < Picture.IMAGE_PIXELS && pixel.y >= 0 && pixel.y < Picture.IMAGE_PIXELS)
        {
            // boxNo entries may be negative, so the absolute value gives the color number; 0 is
            // never selected.
            int selectedColor = Mathf.Abs(Picture.o.boxNo[pixel.x, pixel.y]);
            for(int i = 0; i < Game.noOfAds; i ++)
            {
                // Color numbers are 1-based while the saved ad entries are 0-based, and the
                // default of -999 never matches; a match plays the button effect and skips
                // selection.
                if (selectedColor - 1 == PlayerPrefs.GetInt(Game.categoryNo + "-" + Game.pictureNo + "colorAdNo" + i, -999))
                {
                    Picture.o.ButtonPressEffect(selectedColor, true);
                    return;
                }
            }
            if (Picture.o.selectedColor != selectedColor && selectedColor > 0)
                Picture.o.Select(selectedColor);
        }
    }

    void Paint()
    {
        Vector2Int pixel = Maths.WorldToImagePixel(mousePosition, picture.position, Picture.SCREEN_SIZE.x * picture.localScale.x,
            Picture.IMAGE_PIXELS);
        // ColorBoxes returns a count that is added here, and OnUp reads the running sum.
        boxCount += Picture.o.ColorBoxes(pixel.x, pixel.y, Picture.o.selectedColor, 1);
    }

    public void Drag()
    {
        // Both points are in world space, so the picture moves exactly as far as the finger did
        // since the previous frame.
        axis = mousePosition - lastPosition;
        lastPosition = mousePosition;
        picture.localPosition += axis;
    }

    void Zoom()
    {
        // Growth is proportional to the current scale: at scale 2 with zoomSpeed 0.01, fingers
        // spreading 5 units add 5*2*0.01 = 0.1, giving 2.1.
        float newMagnitude = (mousePosition - otherTouch).magnitude;
        deltaMagnitudeDiff = newMagnitude - lastZoom;
        lastZoom = newMagnitude;

        // Move Picture to Origin
        deltaZoom = (Vector2)picture.localPosition - mousePosition;
        // The picture is moved onto the first touch point and content is shifted by the same
        // offset divided by the scale, so the scale change pivots around the finger rather than
        // the picture's origin.
        picture.localPosition -= deltaZoom;

        // Scale Content according to Picture
        Picture.o.content.localPosition += deltaZoom / picture.localScale.x;

        // Scale Picture
        picture.localScale += Vector3.one * deltaMagnitudeDiff * picture.localScale.x * zoomSpeed;

       // Limit min scale
        if (picture.localScale.x < 0.03f)
            picture.localScale = Vector3.one * 0.03f;

        // Scale Content back
        deltaZoom = Picture.o.content.localPosition;
        Picture.o.content.localPosition -= deltaZoom;
        // Content returns to zero and the picture shifts by that offset times the new scale, which
        // keeps the touched point under the finger.
        picture.localPosition += deltaZoom * picture.localScale.x;
    }

    void LerpingAnimations()
    {
        // When the scale is more than 0.1 below minZoom, the position eases toward the origin at
        // 20 times the frame time; otherwise it is snapped inside the SetBoundaries limits.
        if (picture.localScale.x < minZoom - 0.1f)
        {
            if (picture.position.x < 0)
                picture.position = new Vector3(Mathf.Lerp(picture.position.x, 0, Time.deltaTime * 20), picture.position.y, picture.position.z);
            else if (picture.position.x > 0)
                picture.position = new Vector3(Mathf.Lerp(picture.position.x, 0, Time.deltaTime * 20), picture.position.y, picture.position.z);
            if(picture.position.y < 0)           
                picture.position = new Vector3(picture.position.x, Mathf.Lerp(picture.position.y, 0, Time.deltaTime * 20), picture.position.z);
            else if (picture.position.y > 0)
                picture.position = new Vector3(picture.position.x, Mathf.Lerp(picture.position.y, 0, Time.deltaTime * 20), picture.position.z);
        }
        else
        {
            SetBoundaries();
            if (picture.position.x < minDrag.x)
                picture.position = new Vector3(minDrag.x, picture.position.y, picture.position.z);
            else if (picture.position.x > maxDrag.x)
                picture.position = new Vector3(maxDrag.x, picture.position.y, picture.position.z);
            if (picture.position.y < minDrag.y)
                picture.position = new Vector3(picture.position.x, minDrag.y, picture.position.z);
            else if (picture.position.y > maxDrag.y)
                picture.position = new Vector3(picture.position.x, maxDrag.y, picture.position.z);
        }

        if (picture.localScale.x < minZoom)
        {
            // The scale eases back toward minZoom or maxZoom on each frame in which no touch is
            // held.
            picture.localScale = Vector3.one * Mathf.Lerp(picture.localScale.x, minZoom, Time.deltaTime * 10);
        }
        else if (picture.localScale.x > maxZoom)
        {
            // Move Picture to Origin
            deltaZoom = (Vector2)picture.localPosition - lastPosition;
            // Uses the same pivot steps as Zoom, with the last touch point as the pivot, so an
            // over-zoomed picture shrinks around where the fingers left it.
            picture.localPosition -= deltaZoom;

            // Scale Content according to Picture
            Picture.o.content.localPosition += deltaZoom / picture.localScale.x;

            // Scale Picture
            picture.localScale = Vector3.one * Mathf.Lerp(picture.localScale.x, maxZoom, Time.deltaTime * 10);

            // Scale Content back
            deltaZoom = Picture.o.content.localPosition;
            Picture.o.content.localPosition -= deltaZoom;
            picture.localPosition += deltaZoom * picture.localScale.x;
        }
    }
  
    void SetBoundaries()
    {
        float imageExtent = Picture.IMAGE_EXTENT * picture.localScale.x;
        // With SCREEN_EXTENT.x 4, IMAGE_EXTENT 5 and scale 2, imageExtent is 10, so x is kept
        // between -14 and 14.
        minDrag = new Vector2(-SCREEN_EXTENT.x - imageExtent, -SCREEN_EXTENT.y - imageExtent);
        maxDrag = new Vector2(SCREEN_EXTENT.x + imageExtent, SCREEN_EXTENT.y + imageExtent);
    }
}
