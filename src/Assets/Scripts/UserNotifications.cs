/// <summary>
/// A thin wrapper that forwards simple alerts, and a progress dialog with an empty title and
/// message, to EtceteraAndroid calls.
/// </summary>
public class UserNotifications : Singleton<UserNotifications> {
	public void ShowSimpleNotification(string title, string message, string buttonOk)
    {
        EtceteraAndroid.showAlert(title, message, buttonOk);
    }

    public void ShowActivity() {
        EtceteraAndroid.showProgressDialog(string.Empty, string.Empty);
    }

    public void HideActivity() {
        EtceteraAndroid.hideProgressDialog();
    }
}
