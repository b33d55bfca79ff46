/*
 * Holds the signed-in user for the application as a component added on demand to
 * SpawnedSingleton.rootGO. Every login path ends in the Authenticate coroutine: login
 * notifications, refresh, auto login and CheckForRememberMe. Authenticate posts the credentials
 * through CAService, waits for the result, initializes WebSessionDirectory, then stores the user
 * and session and recomputes the two access flags. Remember-me keeps the serialized user encrypted
 * in PlayerPrefs, and TryAutoLoginUser moves the older CA_RememberUser/CA_RememberPass entries
 * into that store. Access comes from a session user key with days left or, except on OSX, from a
 * local hardware key.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace PelteTo {
    public class User : SpawnedSingleton {

        /// <summary>
        /// Backing field for use; Init creates it lazily.
        /// </summary>
        private static User _use;

        public bool userIsAuthenticated = false;
        public bool rememberMe = false;
        private bool _userCanAccessSessions = false;
        private bool _userCanAccessCloudSessions = false;

        public CAUser currentUser = new CAUser();
        public AWSSession awsSession;

        public static User use {
            get {
                // The first read of use creates the component, so callers need not call Init
                // themselves. The check goes through Unity's object comparison, so a destroyed
                // component also counts as missing.
                if (!_use) {
                    User.Init();
                }
                return User._use;
            }
        }

        public static void Init() {
            // Repeat calls do nothing while an instance exists.
            if (_use != null) return;
            _use = SpawnedSingleton.rootGO.AddComponent<User>();
        }

        public bool userCanAccessSessions {
            get { return _userCanAccessSessions; }
            // Every assignment posts UserCanAccessSessions_Update, even when the value does not
            // change. The cloud flag below posts nothing.
            set { _userCanAccessSessions = value; NotificationCenter.DefaultCenter().PostNotification(this, "UserCanAccessSessions_Update"); }
        }

        public bool userCanAccessCloudSessions {
            get { return _userCanAccessCloudSessions; }
            set { _userCanAccessCloudSessions = value; }
        }

        void Start() {
            // Each observed name matches a method of this class. OnDestroy removes the same five
            // names.
            NotificationCenter.DefaultCenter().AddObserver(this, "TryLoginUser");
            NotificationCenter.DefaultCenter().AddObserver(this, "TryAutoLoginUser");
            NotificationCenter.DefaultCenter().AddObserver(this, "ClickLogout");
            NotificationCenter.DefaultCenter().AddObserver(this, "RefreshLogin");
            NotificationCenter.DefaultCenter().AddObserver(this, "RefreshUserCheckIfCanAccess");
        }

        void OnDestroy() {
            NotificationCenter.DefaultCenter().RemoveObserver(this, "TryLoginUser");
            NotificationCenter.DefaultCenter().RemoveObserver(this, "TryAutoLoginUser");
            NotificationCenter.DefaultCenter().RemoveObserver(this, "ClickLogout");
            NotificationCenter.DefaultCenter().RemoveObserver(this, "RefreshLogin");
            NotificationCenter.DefaultCenter().RemoveObserver(this, "RefreshUserCheckIfCanAccess");
        }

        void ClickLogout() {
            // Logout clears all remember-me keys and replaces user and session with empty ones
            // before recomputing both flags. The session flag can still come out true through a
            // local hardware key.
            ClearRememberMe();
            currentUser = new CAUser();
            userIsAuthenticated = false;
            awsSession = new AWSSession();
            userCanAccessSessions = CheckIfCanAccess();
            userCanAccessCloudSessions = CheckIfCanAccessCloud();
        }

        public void CheckForRememberMe() {
            // Returns with rememberMe false when the RememberUser flag is 0 or missing, or when
            // the stored string is empty.
            int rememberId = PlayerPrefs.GetInt("RememberUser", 0);
            rememberMe = false;
            if (rememberId == 0) { return; }

            // Grab the rememberme key from the prefs
            string userToRemember = PlayerPrefs.GetString("UserToRemember", string.Empty);
            if (userToRemember == string.Empty) { return; }

            // Decrypt the key into xml
            string plainText = string.Empty;
            try {
                // A decryption error is logged and the stored keys are left in place.
                plainText = CryptKeeper.DecryptString(userToRemember, "RememberUser", "SALT_PLACEHOLDER", "IV_PLACEHOLDER");
            } catch (Exception e) {
                Debug.Log("Caught an exctiption: " + e.ToString());
                return;
            }

            // Transform back into a CAUser from our Deserializer method
            CAUser newUser = Utilities.Deserialize<CAUser>(plainText);
            // When the text does not deserialize into a CAUser, both keys are deleted, so later
            // calls return at the flag check.
            if (newUser == null) {
                PlayerPrefs.DeleteKey("UserToRemember");
                PlayerPrefs.DeleteKey("RememberUser");
                rememberMe = false;
                return;
            }

            // rememberMe is set before login finishes, so it stays true even if Authenticate
            // fails.
            rememberMe = true;

            StartCoroutine(Authenticate(newUser));
        }

        public void SetRememberMe() {
            // Only an authenticated user is stored. It is encrypted with the same arguments
            // CheckForRememberMe decrypts with, and the flag is set to 1.
            if (!userIsAuthenticated) return;

            string serialized = Utilities.Serialize<CAUser>(currentUser);
            string encrypted = CryptKeeper.EncryptString(serialized, "RememberUser", "SALT_PLACEHOLDER", "IV_PLACEHOLDER");
            PlayerPrefs.SetString("UserToRemember", encrypted);
            PlayerPrefs.SetInt("RememberUser", 1);
            rememberMe = true;
        }

        public void ClearRememberMe() {
            Debug.Log("Cleared");
            // Removes both the older CA_ keys and the encrypted store, so neither TryAutoLoginUser
            // nor CheckForRememberMe finds credentials afterwards.
            PlayerPrefs.DeleteKey("CA_RememberUser");
            PlayerPrefs.DeleteKey("CA_RememberPass");
            PlayerPrefs.DeleteKey("UserToRemember");
            PlayerPrefs.DeleteKey("RememberUser");
            rememberMe = false;
        }

        void RefreshLogin() {
            if (currentUser == null) { return; }
            // Re-authenticates only when both email and password are present.
            if (string.IsNullOrEmpty(currentUser.Email) || string.IsNullOrEmpty(currentUser.Password)) { return; }
            StartCoroutine(Authenticate(currentUser));
        }

        void TryLoginUser(Notification n) {
            // The notification's data must be a CAUser.
            CAUser userToTry = (CAUser)n.data;
            StartCoroutine(Authenticate(userToTry));
        }

        void TryAutoLoginUser(Notification n) {
            // Runs only when both older keys exist. The user is written to the encrypted store,
            // the old password key is deleted and login starts. CA_RememberUser stays until
            // ClearRememberMe.
            if (PlayerPrefs.HasKey("CA_RememberUser")) {
                CAUser user = new CAUser();
                user.Email = PlayerPrefs.GetString("CA_RememberUser");
                if (PlayerPrefs.HasKey("CA_RememberPass")) {
                    user.Password = PlayerPrefs.GetString("CA_RememberPass");
                    // Convert the plain-text password to the encrypted remember-me store
                    PlayerPrefs.SetString("UserToRemember", CryptKeeper.EncryptString(Utilities.Serialize<CAUser>(user), "RememberUser", "SALT_PLACEHOLDER", "IV_PLACEHOLDER"));
                    PlayerPrefs.SetInt("RememberUser", 1);
                    PlayerPrefs.DeleteKey("CA_RememberPass");
                    Debug.Log("TryAutoLoginUser: remember user and password found, starting authenticate");
                    StartCoroutine(Authenticate(user));
                }
            }
        }

        System.Collections.IEnumerator Authenticate(CAUser userToTry) {
            string username = userToTry.Email;
            string password = userToTry.Password;

            CAService.AuthenticateUser auth = new CAService.AuthenticateUser(username, password);
            // The post runs as its own coroutine and is polled once per frame. An error reported
            // while waiting posts LoginFailed with -1 and ends the attempt.
            StartCoroutine(auth.Post());
            yield return null;

            while (!auth.PostComplete) {
                if (auth.ErrorWasThrown) {
                    NotificationCenter.DefaultCenter().PostNotification(this, "LoginFailed", -1);
                    Debug.LogWarning("LoginFailed: " + auth.ErrorMessage);
                    yield break;
                }

                yield return null;
            }

            AWSSession authResponse = auth.GetResponse();
            // A null response or a failed directory initialization posts LoginFailed with -1, and
            // a non-OK status is posted as the LoginFailed data.
            if (authResponse != null) {
                if (authResponse.Status == (int)CAService.CAResponse.OK) {
                    // Post Login

                    if (WebSessionDirectory.Instance.Initialize(authResponse)) {
                        // State is replaced only after WebSessionDirectory initializes, so a
                        // failed attempt leaves the previous user and session as they were.
                        currentUser = userToTry;
                        userIsAuthenticated = true;
                        awsSession = authResponse;
                        userCanAccessSessions = CheckIfCanAccess();
                        userCanAccessCloudSessions = CheckIfCanAccessCloud();

                        NotificationCenter.DefaultCenter().PostNotification(this, "LoginIsSeccessful");
                        NotificationCenter.DefaultCenter().PostNotification(this, "ResetCurrentLanguage");

                        Debug.Log("Logged in as " + currentUser.Email);
                    } else {
                        NotificationCenter.DefaultCenter().PostNotification(this, "LoginFailed", -1);
                        Debug.LogWarning("Login succeeded, but initialize failed.");
                    }
                } else {
                    NotificationCenter.DefaultCenter().PostNotification(this, "LoginFailed", authResponse.Status);
                    Debug.LogWarning("LoginFailed: " + auth.ErrorMessage);
                }
            } else {
                NotificationCenter.DefaultCenter().PostNotification(this, "LoginFailed", -1);
                Debug.LogWarning("LoginFailed: Unexpected error parsing response");
            }
        }

        void RefreshUserCheckIfCanAccess() {
            // Recomputes both flags from the current session and the local keys.
            userCanAccessSessions = CheckIfCanAccess();
            userCanAccessCloudSessions = CheckIfCanAccessCloud();
        }

        bool CheckIfCanAccess() {
            // Test AWS
            if (awsSession != null && awsSession.UserKeys != null) {
                foreach (CAUserKey r in awsSession.UserKeys) {
                    if (IsUserKey(r)) {
                        if (r.DaysLeft() != 0) { Debug.Log("CheckIfCanAccess: true"); return true; }
                    }
                }
            }
            // Test Local
            if (ApplicationVariables.use.osPlatform == ApplicationVariables.OSPlatform.OSX) { Debug.Log("CheckIfCanAccess: false"); return false; }

            foreach (CAUserKey r in LocalKeyController.use.myLocalKeys.keys) {
                if (IsHardwareKey(r)) {
                    if (r.DaysLeft() != 0) { Debug.Log("CheckIfCanAccess: true"); return true; }
                }
            }

            Debug.Log("CheckIfCanAccess: false"); return false;
        }

        bool CheckIfCanAccessCloud() {
            // Test AWS
            if (awsSession != null && awsSession.UserKeys != null) {
                // Same session key test as CheckIfCanAccess without the local fallback, so it is
                // false whenever the session has no user key with days left.
                foreach (CAUserKey r in awsSession.UserKeys) {
                    if (IsUserKey(r)) {
                        if (r.DaysLeft() != 0) { Debug.Log("CheckIfCanAccessCloud: true"); return true; }
                    }
                }
            }
            Debug.Log("CheckIfCanAccessCloud: false"); return false;
        }

        //-----------------------------------------------
        // Helpers
        //-----------------------------------------------

        public bool IsUserKey(CAUserKey caKey) {
            // The key's type id is mapped to a name, and the key is a user key when
            // ProductManager's userKeyIDs contains that name.
            KeyTypeIdLookup.KeyTypeName ktName = KeyTypeIdLookup.use.GetKeytypeName(caKey.KeyTypeId);
            return ProductManager.use.userKeyIDs.Contains(ktName);
        }
        public bool IsHardwareKey(CAUserKey caKey) {
            // A key counts as hardware when its type name is in any of the three ProductManager
            // lists checked below.
            KeyTypeIdLookup.KeyTypeName ktName = KeyTypeIdLookup.use.GetKeytypeName(caKey.KeyTypeId);

            if (ProductManager.use.standaloneKeyIDs.Contains(ktName)) { return true; }
            if (ProductManager.use.vrKeyIDs.Contains(ktName)) { return true; }
            if (ProductManager.use.zSpaceKeyIDs.Contains(ktName)) { return true; }

            return false;
        }

    }
}
