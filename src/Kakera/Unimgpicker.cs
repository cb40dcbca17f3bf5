/*
 * Component form of the picker: Show forwards to the Android picker, and incoming OnComplete and
 * OnFailure messages are raised as the Completed and Failed events.
 */
using UnityEngine;

namespace Kakera
{
    public class Unimgpicker : MonoBehaviour
    {
        public delegate void ImageDelegate(string path);
        public delegate void ErrorDelegate(string message);

        public event ImageDelegate Completed;
        public event ErrorDelegate Failed;

        private IPicker picker = new PickerAndroid();

        public void Show(string title, string outputFileName, int maxSize)
        {
            picker.Show(title, outputFileName, maxSize);
        }

        /// <summary>
        /// Private, so it is reached by name through a message, as PickerUnsupported does with
        /// OnFailure; the path is printed even when nothing subscribes.
        /// </summary>
        private void OnComplete(string path)
        {
            print("OnComplete"+path);
            if (Completed != null)
            {
                Completed(path);
            }
        }

        private void OnFailure(string message)
        {
            if (Failed != null)
            {
                Failed(message);
            }
        }
    }
}
