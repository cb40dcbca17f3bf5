/*
 * Handles Show where no picker exists: it logs an error and, if a GameObject named Unimgpicker is
 * found, sends it OnFailure so that its Failed event fires.
 */
using UnityEngine;

namespace Kakera
{
    internal class PickerUnsupported : IPicker
    {
        public void Show(string title, string outputFileName, int maxSize)
        {
            var message = "Unimgpicker is not supported on this platform.";
            Debug.LogError(message);

            var obj = GameObject.Find("Unimgpicker");
            if (obj != null)
            {
                obj.SendMessage("OnFailure", message);
            }
        }
    }
}
