// Stand-in for the Prime31 Etcetera plug-in (device dialogs): alerts and review prompts are printed.
using UnityEngine;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore) =>
            Debug.Log("[Review prompt] " + title + ": " + message);
        public static void showAlert(string title, string message, string positiveButton) =>
            Debug.Log("[Alert] " + title + ": " + message + " [" + positiveButton + "]");
    }
}
