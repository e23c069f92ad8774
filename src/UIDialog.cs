/*
 * One dialog and one loading cover shared by every scene. Each Show replaces the stored OK and
 * Cancel actions, so only the latest caller's actions run. Whether the text field appears depends
 * on which Show method was called.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading cover and the one dialog, kept across scene loads like RequestClient. OK and Cancel
/// hide the dialog before they call its action, so an action may open the dialog again.
/// </summary>
public class UIDialog : MonoBehaviour
{
    public enum DIALOG { NOT_ENOUGH_COIN, PURCHASE_CONFIRM, NO_VIDEO }

    private static UIDialog instance = null;
    public static UIDialog Instance { get { return instance; } }

    public GameObject loading;
    public GameObject dialog;
    public Text message;
    public InputField input;
    public Button cancel;

    private Action onOk;
    private Action onCancel;

    void Awake()
    {
        // A scene that builds another UIDialog finds the kept one here, and the new object removes
        // itself, so Instance stays the first.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    public void ShowLoading()
    {
        loading.SetActive(true);
    }

    public void HideLoading()
    {
        loading.SetActive(false);
    }

    /// <summary>
    /// Cancel is shown only when there is an onCancel.
    /// </summary>
    public void ShowNotificationDialog(Action onOk, Action onCancel, string text)
    {
        input.gameObject.SetActive(false);
        Show(onOk, onCancel, text);
    }

    public void ShowNotificationDialog(Action onOk, Action onCancel, DIALOG type)
    {
        // NO_VIDEO, and any value not matched below, uses this text.
        string text = "No video available! Try again later!";
        if (type == DIALOG.NOT_ENOUGH_COIN)
        {
            text = "You don't have enough coins!";
        }
        else if (type == DIALOG.PURCHASE_CONFIRM)
        {
            text = "Do you want to buy this fidget?";
        }
        ShowNotificationDialog(onOk, onCancel, text);
    }

    public void ShowInputDialog(Action<string> onOk, Action onCancel, string title, bool isPassword)
    {
        // Cleared each time, so text from an earlier input dialog does not carry over.
        input.text = string.Empty;
        input.inputType = isPassword ? InputField.InputType.Password : InputField.InputType.Standard;
        input.gameObject.SetActive(true);
        // input.text is read when OK is pressed, not now, so onOk gets what the player typed.
        Show(() => onOk(input.text), onCancel, title);
    }

    void Show(Action onOk, Action onCancel, string text)
    {
        this.onOk = onOk;
        this.onCancel = onCancel;
        message.text = text;
        cancel.gameObject.SetActive(onCancel != null);
        dialog.SetActive(true);
    }

    public void HideDialog()
    {
        dialog.SetActive(false);
    }

    public void OnOk()
    {
        HideDialog();
        if (onOk != null)
        {
            onOk();
        }
    }

    public void OnCancel()
    {
        HideDialog();
        if (onCancel != null)
        {
            onCancel();
        }
    }
}
