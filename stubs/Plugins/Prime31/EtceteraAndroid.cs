// Stand-in for Prime31 Etcetera for Android (native dialogs): with no device, what the dialogs would show is written to the log.
using UnityEngine;

public class EtceteraAndroid
{
    public static void showAlert(string title, string message, string positiveButton)
    {
        Debug.Log(string.Format("EtceteraAndroid alert: [{0}] {1} ({2})", title, message, positiveButton));
    }

    public static void showProgressDialog(string title, string message)
    {
        Debug.Log(string.Format("EtceteraAndroid progress dialog shown: [{0}] {1}", title, message));
    }

    public static void hideProgressDialog()
    {
        Debug.Log("EtceteraAndroid progress dialog hidden");
    }
}
