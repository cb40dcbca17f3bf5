/*
 * Opens the picker from a button and sends each picked file through Graphic.ResizeCropTexture at
 * Picture.IMAGE_PIXELS per side into MainUI.o.SaveGalleryTexture.
 */
using UnityEngine;

namespace Kakera
{
    public class PickerController : MonoBehaviour
    {
        [SerializeField]
        private Unimgpicker imagePicker;

        [SerializeField]
        private SpriteRenderer imageRenderer;

        private void Awake()
        {
            // Subscribed in Awake so it is in place before any Show; each completed path starts
            // its own load coroutine.
            imagePicker.Completed += (string path) =>
            {
                StartCoroutine(LoadImage(path,imageRenderer));
            };            
        }

        public void OnPressShowPicker()
        {
            imagePicker.Show("img", "unimgpicker", 1024);
        }

        public System.Collections.IEnumerator LoadImage(string path, SpriteRenderer output) {
        
            string url = "file://" + path;
            WWW www = new WWW(url);
            yield return www;
            // Only an error-free load reaches the gallery; a failed load is dropped without a
            // message.
            if (string.IsNullOrEmpty(www.error))
                MainUI.o.SaveGalleryTexture(Graphic.ResizeCropTexture(www.texture,Picture.IMAGE_PIXELS,Picture.IMAGE_PIXELS));
            www.Dispose();
        }       
    }
}
