/*
 * Shows one notice at a time in a shared panel and queues later ones in order. UI_Close reports a
 * closed server notice as viewed, then shows the next queued notice. A PlayerPrefs counter decides
 * when to prompt for feedback. It starts at 2 and is lowered by DecrementFeedbackCounter.
 * FeedbackCounterCheckPoint turns a value of 0 or below into -99, and AskForFeedback opens the
 * panel only at -99 or below, then resets the counter to 15.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotificationUI : MonoBehaviour
{
    int currentType = 0;
    public List<Notification> notificationQueue;
    [SerializeField] Transform notificationPanel;
    [SerializeField] GameObject notificationIcon;
    public static NotificationUI o;

    private void Awake()
    {
        o = this;
    }

    public void CheckNotificationsFromServer()
    {
        StartCoroutine(Web.GetNotifications(1));
    }

    public void AskForFeedback()
    {
        // For example, 2 lowered twice gives 0, a checkpoint makes it -99, and the next call opens
        // the panel.
        if (!Database.o.feedbacked && PlayerPrefs.GetInt("AskFeedbackCounter", 2) <= -99)
        {
            notificationPanel.parent.gameObject.SetActive(true);
            PlayerPrefs.SetInt("AskFeedbackCounter", 15);
        }
    }

    public void DecrementFeedbackCounter()
    {
        PlayerPrefs.SetInt("AskFeedbackCounter", PlayerPrefs.GetInt("AskFeedbackCounter", 2) - 1);
    }

    public void FeedbackCounterCheckPoint()
    {
        int value = PlayerPrefs.GetInt("AskFeedbackCounter", 2);
        PlayerPrefs.SetInt("AskFeedbackCounter", value <= 0 ? -99 : value);
    }

    public void UI_SendFeedback(InputField input)
    {
        StartCoroutine(Web.SendFeedback(input.text, (success) =>
        {
            string msg = string.Empty;
            if (success)
            {
                input.text = string.Empty;
                msg = "Thank you for your feedback. We will contact you as soon as possible.";
            }
            else
                msg = "Error! Check your internet connection. Try Again";
            Show(new Notification(0, msg, "Notification"));
        }));
    }

    public void UI_SetInteractable(InputField input)
    {
        // The send button is enabled only while the input holds text.
        notificationPanel.GetChild(2).GetChild(3).GetComponent<Button>().interactable = input.text.Length > 0;
    }

    public void UI_Close()
    {
        // Closing restores child 1 and hides the notice view (child 3), undoing what Show changed.
        notificationIcon.SetActive(false);
        notificationPanel.parent.gameObject.SetActive(false);
        notificationPanel.GetChild(1).gameObject.SetActive(true);
        notificationPanel.GetChild(3).gameObject.SetActive(false);

        // Only server notices have a positive type; the closed one is reported as viewed before
        // the next one replaces currentType.
        if (currentType > 0)
            Web.ViewNotification(currentType);
        if (notificationQueue.Count > 0)
        {
            Show(notificationQueue[0]);
            notificationQueue.RemoveAt(0);
        }
    }

    public void UI_OpenLink(Text msg)
    {
        // Opens only the first space-separated word that starts with "http".
        string[] words = msg.text.Split(' ');
        for (int i = 0; i < words.Length; i++)
        {
            if (words[i].StartsWith("http"))
            {
                Application.OpenURL(words[i]);
                break;
            }
        }
    }

    public void AddToShowQueue(Notification n)
    {
        // A notice is shown at once while the panel is hidden; otherwise it waits in the queue
        // until UI_Close.
        if (!notificationPanel.parent.gameObject.activeSelf)
            Show(n);
        else
            notificationQueue.Add(n);
    }

    public void Show(Notification n)
    {
        // A type of -1 hides both icons; positive types are reported as viewed when closed.
        currentType = n.type;
        notificationIcon.SetActive(n.type != -1);
        notificationPanel.parent.gameObject.SetActive(true);
        notificationPanel.GetChild(1).gameObject.SetActive(false);
        notificationPanel.GetChild(2).gameObject.SetActive(false);
        notificationPanel.GetChild(3).gameObject.SetActive(true);
        notificationPanel.GetChild(3).GetChild(0).gameObject.SetActive(n.type != -1);
        notificationPanel.GetChild(3).GetChild(1).GetComponent<Text>().text = n.title;
        notificationPanel.GetChild(3).GetChild(2).GetChild(0).GetComponent<Text>().text = n.message;
        AudioSource.PlayClipAtPoint(Resources.Load<AudioClip>("Sounds/Notification"), Vector3.zero);
    }
}

[System.Serializable]
public class Notification
{
    public int type;
    public string title, message;
    /// <summary>
    /// The message comes before the title, and the title defaults to "Notification".
    /// </summary>
    public Notification(int _type, string _message, string _title = "Notification")
    {
        type = _type;
        title = _title;
        message = _message;
    }
}
