/*
 * Builds the account window as a tree of objects. AccountSyncPrefab creates the
 * AccountSyncController root and asks the three container builders for their subtrees. It then
 * wires one button per container that activates that container, plus a close button bound to the
 * controller's CloseAccountWindow. Each builder adds its own controller component under the given
 * parent, creates the child texts, inputs, toggles and buttons, stores each one in a controller
 * field and returns the controller's GameObject. Apart from the window's four buttons, no button
 * gets a listener in this file.
 */
using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>The account window: GameSparks account, Google Play and Twitch links; a button opens each container.</summary>
        private static GameObject AccountSyncPrefab()
        {
            var window = Ui.Add<AccountSyncController>("AccountSyncPrefab", null);
            var root = window.transform;
            // The containers are built before the buttons because the button lambdas read these
            // locals. Each lambda captures its own container, so clicking GoogleAccountButton
            // activates only the Google subtree. Nothing in this method deactivates a container
            // again.
            var gamesparks = GamesparksContainer(root);
            var google = GoogleContainer(root);
            var twitch = TwitchContainer(root);
            Ui.Button("GamesparksAccountButton", root, "Username and password", () => gamesparks.SetActive(true));
            Ui.Button("GoogleAccountButton", root, "Google Play Games", () => google.SetActive(true));
            Ui.Button("TwitchAccountButton", root, "Twitch", () => twitch.SetActive(true));
            Ui.Button("CloseAccountWindowButton", root, "X", window.CloseAccountWindow);
            // The window controller receives the same three objects that the buttons activate, so
            // it works on the instances built above.
            window.GamesparksContainer = gamesparks;
            window.GoogleContainer = google;
            window.TwitchContainer = twitch;
            return window.gameObject;
        }

        /// <summary>Log in, register, set or change the password; the controller shows the parts its mode needs.</summary>
        private static GameObject GamesparksContainer(Transform parent)
        {
            var account = Ui.Add<GamesparksAccountController>("GamesparksContainer", parent, false);
            var root = account.transform;
            // Each input and error text is parented to its wrapper object rather than to root.
            // Changing one wrapper's active state therefore changes its input and error text with
            // it.
            account.HasUsernameGameObject = Ui.Object("HasUsername", root, false);
            account.UsernameText = Ui.Text("UsernameText", account.HasUsernameGameObject.transform);
            account.NewUsernameGameObject = Ui.Object("NewUsername", root, false);
            account.UsernameInputField = Ui.Input("UsernameInputField", account.NewUsernameGameObject.transform);
            account.UsernameError = Ui.Text("UsernameError", account.NewUsernameGameObject.transform);
            account.OldPasswordGameObject = Ui.Object("OldPassword", root, false);
            account.OldPasswordInputField = Ui.Input("OldPasswordInputField", account.OldPasswordGameObject.transform);
            account.PasswordGameObject = Ui.Object("Password", root, false);
            account.PasswordInputField = Ui.Input("PasswordInputField", account.PasswordGameObject.transform);
            account.PasswordError = Ui.Text("PasswordError", account.PasswordGameObject.transform);
            account.ConfirmPasswordGameObject = Ui.Object("ConfirmPassword", root, false);
            account.ConfirmPasswordInputField = Ui.Input("ConfirmPasswordInputField", account.ConfirmPasswordGameObject.transform);
            account.ConfirmPasswordError = Ui.Text("ConfirmPasswordError", account.ConfirmPasswordGameObject.transform);
            account.ToggleGameObject = Ui.Object("NewAccount", root, false);
            account.NewAccounToggle = Ui.Toggle("NewAccountToggle", account.ToggleGameObject.transform);
            // The label is a localized child of the toggle itself, keyed "Register".
            Ui.Localized("Label", account.NewAccounToggle.transform, "Register");
            // The button is created with an empty caption, and the controller gets the label
            // component separately below, through which the caption can be set.
            account.ContextSensitiveButton = Ui.Button("ContextSensitiveButton", root, "");
            // This relies on the button's first child holding a TextMeshProUGUI. GetChild(0)
            // throws if the button has no child, and GetComponent yields null if that child has no
            // such component.
            account.ContextSensitiveButtonText = account.ContextSensitiveButton.transform.GetChild(0).GetComponent<TMPro.TextMeshProUGUI>();
            account.CancelButton = Ui.Button("GamesparksCancelButton", root, "Back");
            return account.gameObject;
        }

        private static GameObject GoogleContainer(Transform parent)
        {
            // Unlike the Gamesparks and Twitch containers, every Google element sits directly
            // under the container root, with no wrapper grouping any of them.
            var google = Ui.Add<GooglePlayAccountController>("GoogleContainer", parent, false);
            var root = google.transform;
            google.AccountSynced = Ui.Text("GoogleAccountSynced", root);
            google.AccountName = Ui.Text("GoogleAccountName", root);
            google.SyncWithGoogleButton = Ui.Button("SyncWithGoogleButton", root, "Sync");
            google.DesyncGoogleAccountButton = Ui.Button("DesyncGoogleAccountButton", root, "Desync");
            google.CancelButton = Ui.Button("GoogleCancelButton", root, "Back");
            return google.gameObject;
        }

        /// <summary>"Get token" shows the token field with its sync button.</summary>
        private static GameObject TwitchContainer(Transform parent)
        {
            var twitch = Ui.Add<TwitchAccountController>("TwitchContainer", parent, false);
            var root = twitch.transform;
            twitch.AccountSynced = Ui.Text("TwitchAccountSynced", root);
            twitch.GetTwitchTokenButton = Ui.Button("GetTwitchTokenButton", root, "Get token");
            twitch.DesyncTwitchAccountButton = Ui.Button("DesyncTwitchAccountButton", root, "Desync");
            // The token field and the sync button share this wrapper, so activating it reveals
            // both at once.
            twitch.EnterTwitchDetailsGameObject = Ui.Object("EnterTwitchDetails", root, false);
            twitch.TwitchTokenInputField = Ui.Input("TwitchTokenInputField", twitch.EnterTwitchDetailsGameObject.transform);
            twitch.SyncButton = Ui.Button("TwitchSyncButton", twitch.EnterTwitchDetailsGameObject.transform, "Sync");
            twitch.CancelButton = Ui.Button("TwitchCancelButton", root, "Back");
            return twitch.gameObject;
        }
    }
}
