/*
 * Runs a step-by-step tutorial whose progress is saved in PlayerPrefs under "TutorialStep", so it
 * resumes where the player left off. Show restores the saved step, and NextStep advances only when
 * it is called with the current step number. Each step shows its message and pointer, then an end
 * message follows, and the tutorial is removed after that.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    [SerializeField] Text info = null;
    [SerializeField] string endMsg = null;
    [SerializeField] GameObject nextBtn = null;
    [SerializeField] Step[] steps = null;
    public static int step;
    Coroutine routineMsg;

    public void Show()
    {
        step = PlayerPrefs.GetInt("TutorialStep", 0);
        // Index steps.Length means only the end message remains; any higher value means the
        // tutorial is finished.
        gameObject.SetActive(step <= steps.Length);
        if (step < steps.Length)
        {
            ShowStep();
        }
        else if(step == steps.Length)
            ShowEndMsg();
        else
        {
            Destroy(gameObject);
        }

    }

    public void NextStep(int stepNo)
    {
        // Calls for any other step are ignored, so duplicate or out-of-order triggers cannot skip
        // steps.
        if(stepNo != step)
            return;
        // The time scale is reset to 1 on every accepted advance.
        Time.timeScale = 1;
        if (step < steps.Length && steps[step].pointer)
            steps[step].pointer.SetActive(false);

        step++;
        if (step < steps.Length)
        {
            ShowStep();
        }
        else if(step == steps.Length)
            ShowEndMsg();
        else
        {
            GetComponent<Image>().enabled = false;
            StartCoroutine(Code.ScaleObj(transform.GetChild(0), Vector2.zero, null, 1));
            Destroy(gameObject, 1);
        }
        PlayerPrefs.SetInt("TutorialStep", step);
    }

    void ShowStep()
    {
        if (step < steps.Length)
        {
            // A step with an empty message shows no text and instead starts Code.ScaleObj on the
            // tutorial toward zero.
            if (steps[step].message != string.Empty)
            {
                if (steps[step].pointer)
                    steps[step].pointer.SetActive(true);
                if(routineMsg != null)
                    StopCoroutine(routineMsg);
                routineMsg = StartCoroutine(Code.FadeAndScaleText(info, steps[step].message));
                // Action steps hide the Next button, so they advance only through a NextStep call
                // made elsewhere.
                nextBtn.SetActive(!steps[step].action);
            }
            else
                StartCoroutine(Code.ScaleObj(transform, Vector2.zero, null, 2));
        }
    }

    void ShowEndMsg()
    {
        if (routineMsg != null)
            StopCoroutine(routineMsg);
        StartCoroutine(Code.FadeAndScaleText(info, endMsg));
        // After a delay of 2, the Next button reappears with a new label, giving one last press
        // past the end message.
        StartCoroutine(Code.WaitAndCall((flag) =>
        {
            nextBtn.GetComponentInChildren<Text>().text = "Best of Luck";
            nextBtn.SetActive(true);
        }, 2));
    }
}

[System.Serializable]
public class Step
{
    /// <summary>
    /// When true, the step shows no Next button.
    /// </summary>
    public bool action;
    public string message;
    public GameObject pointer;
}
