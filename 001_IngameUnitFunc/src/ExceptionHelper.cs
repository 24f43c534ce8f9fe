/*
 * Rethrows a captured exception when there is one, and builds exception text for dialogs that is
 * filled in only in debug builds.
 */
using System;

public static class ExceptionHelper
{
    public static void ThrowIfNotNull(Exception ex)
    {
        if (ex != null)
        {
            // Throwing the stored exception object with throw ex resets its stack trace to this
            // point.
            throw ex;
        }
    }

    /// <summary>
    /// 例外が起きた時にダイアログ上に表示するテキストを返す
    /// リリースビルドでは空文字列を、デバッグビルドでは情報の入った文字列を返す
    /// </summary>
    public static string ToStringForDialog(Exception ex)
    {
        if (!BuildFlags.DEBUG)
        {
            return string.Empty;
        }

        var head = "\n以下、デバッグビルドでのみ表示されるテキストです。\nException:\n";
        if (ex == null)
        {
            return head + "null";
        }

        try
        {
            // ToString can itself throw, so its failure falls through to a piecewise build.
            return head + ex.ToString();
        }
        catch (Exception)
        {
        }

        // Message and StackTrace are each read in their own try, so one failing still leaves the
        // type name and whatever else could be read.
        var typeName = ex.GetType().Name;
        var msg = string.Empty;
        var stackTrace = string.Empty;
        try
        {
            msg = ex.Message;
        }
        catch (Exception)
        {
        }
        try
        {
            stackTrace = ex.StackTrace;
        }
        catch (Exception)
        {
        }
        return head + typeName + "\n" + msg + "\n" + stackTrace + "\n";
    }
}
