/*
 * Wraps DialogManager singleton calls so that callers can open dialogs by prefab name and
 * configure the created controller in a setup callback. The name-set and name-change flows chain
 * several steps: the name dialog submits, DialogManager hides it, a retrying server request runs,
 * and on success UserManager's name is updated and onChanged receives the returned name. The
 * invisible dialog is the only caller here that passes false for the last (mask) argument; every
 * other wrapper passes true.
 */
using System;
using UnityEngine;

public static class DialogHelper
{
    public static void ShowInputDialog(Action<string> onSubmit, Action onCanceled = null)
    {
        // onCanceled goes both to the controller's Setup and to ShowDialogWithName itself.
        SingletonMonoBehaviour<DialogManager>.Instance.ShowDialogWithName<InputDialogController>("InputDialog", delegate (InputDialogController dialog)
        {
            dialog.Setup(onSubmit, onCanceled);
        }, onCanceled, true);
    }

    public static void ShowCommonDialog(string title, string explain, Action onComplete = null)
    {
        // No cancel callback is given to the manager, so the only completion path is the
        // onComplete passed to Setup.
        SingletonMonoBehaviour<DialogManager>.Instance.ShowDialogWithName<CommonDialogController>("CommonDialog", delegate (CommonDialogController dialog)
        {
            dialog.Setup(title, explain, onComplete);
        }, null, true);
    }

    public static void ShowInviteDialog(Action<string> onSubmit, Action onCanceled = null)
    {
        SingletonMonoBehaviour<DialogManager>.Instance.ShowDialogWithName<InviteDialogController>("InviteDialog", delegate (InviteDialogController dialog)
        {
            dialog.Setup(onSubmit, onCanceled);
        }, onCanceled, true);
    }

    public static void ShowWebView(string url, Action onCompleted = null)
    {
        SingletonMonoBehaviour<DialogManager>.Instance.ShowWebOpenDialog(url, onCompleted);
    }

    public static void ShowYesNo(string title, string explain, Action whenYes, Action whenNo = null)
    {
        SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog(title, explain, whenYes, whenNo, true);
    }

    public static void ShowAgreement(Action onAgree, Action onDisagree, Action onWebView)
    {
        SingletonMonoBehaviour<DialogManager>.Instance.ShowDialogWithName<AgreementDialogController>("AgreementDialog", delegate (AgreementDialogController dialog)
        {
            dialog.Setup(onAgree, onDisagree, onWebView);
        }, null, true);
    }

    public static void ShowNameSet(string name, Action<string> onChanged, Action onCanceled)
    {
        SingletonMonoBehaviour<DialogManager>.Instance.ShowNameChangeDialog(name, delegate (string _name)
        {
            // The name dialog is hidden first, and the request starts only in the hide completion
            // callback.
            SingletonMonoBehaviour<DialogManager>.Instance.Hide(delegate
            {
                WWWHelper.RequestWithRetry<PlayerNameSetOperation, PlayerNameResultModel>(delegate (PlayerNameSetOperation ope)
                {
                    ope.Setup(_name);
                }, delegate (PlayerNameResultModel res)
                {
                    // The loading overlay is hidden before the name is stored. The stored and
                    // reported name is the one the server returned, not the typed _name.
                    SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
                    SingletonMonoBehaviour<UserManager>.Instance.UserName = res.name;
                    Util.Invoke(onChanged, res.name);
                }, delegate (Types.ResponseCode errorCode)
                {
                    // On any error code the whole flow reopens with the submitted name prefilled,
                    // so the user can edit it and submit again; onCanceled remains the way out.
                    ShowNameSet(_name, onChanged, onCanceled);
                });
            });
        }, onCanceled);
    }

    public static void ShowNameChange(string name, Action<string> onChanged, Action onCanceled)
    {
        SingletonMonoBehaviour<DialogManager>.Instance.ShowNameChangeDialog(name, delegate (string _name)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.Hide(delegate
            {
                // Same chain as ShowNameSet, except that it sends PlayerNameChangeOperation and
                // its error path reopens ShowNameChange.
                WWWHelper.RequestWithRetry<PlayerNameChangeOperation, PlayerNameResultModel>(delegate (PlayerNameChangeOperation ope)
                {
                    ope.Setup(_name);
                }, delegate (PlayerNameResultModel res)
                {
                    SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
                    SingletonMonoBehaviour<UserManager>.Instance.UserName = res.name;
                    Util.Invoke(onChanged, res.name);
                }, delegate (Types.ResponseCode errorCode)
                {
                    ShowNameChange(_name, onChanged, onCanceled);
                });
            });
        }, onCanceled);
    }

    public static void ShowWithName<T>(string name, Action<T> onCreate, bool isMask = true) where T : DialogController
    {
        // The dialog is forwarded to onCreate unchanged; no cancel callback is passed, and the
        // mask flag comes from isMask.
        SingletonMonoBehaviour<DialogManager>.Instance.ShowDialogWithName<T>(name, delegate (T dialog)
        {
            Util.Invoke(onCreate, dialog);
        }, null, isMask);
    }

    public static void ShowInvisible(Action onClick)
    {
        ShowWithName<InvisibleDialogController>("InvisibleDialog", delegate (InvisibleDialogController dialog)
        {
            // A new handler is added on every show, each one calling onClick.
            dialog.OnClick += delegate
            {
                Util.Invoke(onClick);
            };
        }, false);
    }

    public static InvisibleDialogController ShowInvisible()
    {
        // ret is assigned inside the callback, so the returned controller is non-null only if
        // ShowDialogWithName runs that callback before returning.
        InvisibleDialogController ret = null;
        ShowWithName<InvisibleDialogController>("InvisibleDialog", delegate (InvisibleDialogController dialog)
        {
            ret = dialog;
        }, false);
        return ret;
    }

    public static void Hide(Action onCompleted = null)
    {
        SingletonMonoBehaviour<DialogManager>.Instance.Hide(onCompleted);
    }

    public static void OpenTwitter(string message)
    {
        // The message is URL-escaped and appended as the text query parameter of the share page,
        // which opens in the external browser.
        Application.OpenURL("https://twitter.com/intent/tweet?text=" + WWW.EscapeURL(message));
    }

    public static void OpenLine(string message)
    {
        // Here the escaping is explicitly UTF-8, and the escaped message follows '?' directly with
        // no parameter name.
        Application.OpenURL("http://line.me/R/msg/text/?" + WWW.EscapeURL(message, System.Text.Encoding.UTF8));
    }
}
