/*
 * Handles a rate-the-app prompt: Yes opens the store's review page, No opens a support email
 * composer, and either choice then destroys the prompt.
 */
using UnityEngine;

public class RateAppManager : MonoBehaviour {

    void Start() {

    }

    void Update() {

    }

    void HandleClick(string name) {
        switch (name) {
            case "Yes": //Breaks out into review
                GoToAppReview();
                CloseWindow();
                break;
            case "No": //Sends email to support
                SendSupportEmail();
                CloseWindow();
                break;
        }
    }

    void GoToAppReview() {
        Application.OpenURL("market://details?id=com.gamestudio.ntp");
        // Stores 3 under AskedForReview and saves at once so the value persists.
        PlayerPrefs.SetInt("AskedForReview", 3);
        PlayerPrefs.Save();
    }

    void CloseWindow() {
        // Destroys the whole prompt object; only the Yes and No buttons reach this.
        Destroy(gameObject);
    }

    void SendSupportEmail() {
        EtceteraAndroid.showEmailComposer("info@gamestudio.example", "Customer Support", "Please report any issues you might be having with Ninja Time Pirates or any other feedback you would like to give us.\n\n\n\n\n\n\nUser ID: " + SystemInfo.deviceUniqueIdentifier + "\nVersion: 2.0.1 ANDROID\n", true);
    }
}
