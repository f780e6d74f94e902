/*
 * Shows pooled pop-up panels: one for a plain message and one for a reward with optional token and
 * gold amounts. Each static entry point opens a panel by name through the GUI manager, passing the
 * timeout, and then fills it through the matching Init. Confirm runs an optional callback, found
 * by method name, before the panel is recycled, while cancel only recycles it. The static
 * lightPanel is shared by every instance: it holds the "CardLight" panel opened by Reward and is
 * released by whichever MessagePanel is disabled first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GameKit.Base;
using Random = UnityEngine.Random;

public class MessagePanel : MonoBehaviour
{
    public Text title;
    public Text content;
    public Button confirm;
    public Text confirmText;
    public Button cancel;
    public Text cancelText;
    public GameObject token;
    public Text tokenNum;
    public GameObject gold;
    public Text goldNum;

    private MonoBehaviour callback;
    private string method;

    /// <summary>
    /// Static, so only one CardLight is tracked at a time; a second Reward call before a disable
    /// overwrites the reference to the first one.
    /// </summary>
    public static GameObject lightPanel;
    /// <summary>
    /// Opens the light panel first and then the reward panel. Empty token or gold strings hide that
    /// row, and an empty confirm string hides the confirm button.
    /// </summary>
    public static void Reward(string title, string tokenReward, string goldReward, string cancel, string confirm = "", float timeout = 6, MonoBehaviour script = null, string method = "")
    {
        lightPanel = Singleton<UnityGuiManager>.Instance.OpenPanel("CardLight");
        var ins = Singleton<UnityGuiManager>.Instance.OpenPanel("MessageReward", timeout);
        ins.GetComponent<MessagePanel>().Init(title, tokenReward, goldReward, cancel, confirm, script, method);
    }

    /// <summary>
    /// With the default empty confirm, only the cancel button is shown, so the panel acts as a
    /// one-button notice.
    /// </summary>
    public static void CreateMsg(string title, string content, string cancel, string confirm = "", float timeout = 6, MonoBehaviour script = null, string method = "")
    {
        var ins = Singleton<UnityGuiManager>.Instance.OpenPanel("MessagePanel", timeout);
        ins.GetComponent<MessagePanel>().Init(title, content, cancel, confirm, script, method);
    }

    void Init(string t, string c, string no, string ok, MonoBehaviour scp, string mtd)
    {
        title.text = t;
        content.text = c;
        cancelText.text = no;
        // Listeners are added on every Init and cleared in OnDisable.
        cancel.onClick.AddListener(onCancel);

        // The callback and method name are stored only when a confirm button is shown, since
        // OnConfirm is their only reader.
        if (string.IsNullOrEmpty(ok))
            confirm.gameObject.SetActive(false);
        else
        {
            confirm.gameObject.SetActive(true);
            confirmText.text = ok;
            confirm.onClick.AddListener(OnConfirm);
            callback = scp;
            method = mtd;
        }
    }

    /// <summary>
    /// Works like the message Init but fills reward rows instead of content text. Each of the token
    /// and gold rows is shown only when its string is non-empty, so passing "50" and "" shows only
    /// the token row.
    /// </summary>
    void Init(string t, string r1, string r2, string no, string ok, MonoBehaviour scp, string mtd)
    {
        title.text = t;
        if (string.IsNullOrEmpty(r1))
            token.SetActive(false);
        else
        {
            token.SetActive(true);
            tokenNum.text = r1;
        }
        if (string.IsNullOrEmpty(r2))
            gold.SetActive(false);
        else
        {
            gold.SetActive(true);
            goldNum.text = r2;
        }
        cancelText.text = no;
        cancel.onClick.AddListener(onCancel);

        if (string.IsNullOrEmpty(ok))
            confirm.gameObject.SetActive(false);
        else
        {
            confirm.gameObject.SetActive(true);
            confirmText.text = ok;
            confirm.onClick.AddListener(OnConfirm);
            callback = scp;
            method = mtd;
        }
    }

    void OnDisable()
    {
        // Runs for every MessagePanel disable, including plain messages, so a CardLight left open
        // by a reward panel is recycled here too, once.
        if (null != lightPanel)
        {
            lightPanel.Recycle();
            lightPanel = null;
        }

        // Clearing here keeps a recycled panel from firing the handlers of an earlier use when
        // Init adds new ones.
        confirm.onClick.RemoveAllListeners();
        cancel.onClick.RemoveAllListeners();
    }

    void OnConfirm()
    {
        // Unity's object test is false for a null or destroyed callback, so confirming then only
        // closes the panel.
        if (callback)
        {
            // MonoBehaviour.Invoke with a zero delay calls the named method on the callback object
            // by name, so the name must match a parameterless method on that script.
            callback.Invoke(method, 0);
        }
        gameObject.Recycle();
    }
    void onCancel()
    {
        gameObject.Recycle();
    }
}
