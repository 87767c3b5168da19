/*
 * Runs the Facebook login button. Trigger logs analytics and starts login, and the session-opened
 * handler checks for publish permission, asking for it through reauthorization when it is missing.
 * Both paths reach reaSucceed, which logs out if publish permission is still absent. Otherwise it
 * grants a one-time login reward, sends the user id to FuseAPI and starts play through the play
 * button. Login and reauthorization failures share loginFailed, which hides the loading block and
 * logs out.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Prime31;
// Logs the player in to Facebook and requests publish permissions
public class FacebookLoginButton : MonoBehaviour
{

    public GameObject playbutton;
    public bool       reauthorized;
    /// <summary>
    /// Static, so FacebookBinding.init runs once per process even when several buttons start.
    /// </summary>
    public static bool initialized = false;

    void Start ()
    {
        if (!initialized)
        {
            initialized = true;
            FacebookBinding.init ();
        }
        // The handlers are on static events, and OnDestroy removes them so a destroyed button is
        // not called.
        FacebookManager.sessionOpenedEvent += facebookLogin;
        FacebookManager.reauthorizationSucceededEvent += reaSucceed;

        FacebookManager.loginFailedEvent += loginFailed;
        FacebookManager.reauthorizationFailedEvent += loginFailed;
    }

    void OnDestroy ()
    {
        FacebookManager.sessionOpenedEvent -= facebookLogin;
        FacebookManager.reauthorizationSucceededEvent -= reaSucceed;
        FacebookManager.loginFailedEvent -= loginFailed;
        FacebookManager.reauthorizationFailedEvent -= loginFailed;
    }

    public void Trigger ()
    {
        Hashtable loginClickResultParameters = new Hashtable (){
			{"PurchasesMade", Score.purchasesMade},
			{"BiscuitsSpent", Score.biscuitsSpent},
			{"CakesSpent", Score.cakesSpent},
			{"BiscuitBalance", Score.biscuitsRaw},
			{"CakeBalance", Score.cakes},
			{"PlayerLevel", Score.level}
		};
        StatisticsManager.RegisterEvent ("FacebookLoginClick", loginClickResultParameters);	

        Dictionary<string,string> loginClickFlurryParameters = new Dictionary<string,string> ();
        loginClickFlurryParameters.Add ("PurchasesMade", Score.purchasesMade.ToString ());
        loginClickFlurryParameters.Add ("BiscuitsSpent", Score.biscuitsSpent.ToString ());
        loginClickFlurryParameters.Add ("CakesSpent", Score.cakesSpent.ToString ());
        loginClickFlurryParameters.Add ("BiscuitBalance", Score.biscuitsRaw.ToString ());
        loginClickFlurryParameters.Add ("CakeBalance", Score.cakes.ToString ());
        FlurryAnalytics.logEventWithParameters ("Facebook Login Clickd", loginClickFlurryParameters, false);


        // The loading block stays up until a success or failure handler hides it.
        LoadingBlock.main.Show ();
        FacebookBinding.login ();
    }

    void loginFailed (P31Error error)
    {
        Debug.Log ("LOGIN FAILED");
        FlurryAnalytics.logEvent ("Facebook Login Failed", false);
        StatisticsManager.RegisterEvent ("FacebookLoginFailed");
        LoadingBlock.main.Hide ();
        // Logging out drops any partial session left by a failed login or reauthorization.
        FacebookBinding.logout ();
    }

    void reaSucceed ()
    {
        bool publish_stream = false;
        bool publish_actions = false;
        // Either publish permission is enough, and a null permission list counts as none.
        if (FacebookBinding.getSessionPermissions () != null)
        {
            publish_stream = ((List<object>)FacebookBinding.getSessionPermissions ()).Contains ("publish_stream");
            publish_actions = ((List<object>)FacebookBinding.getSessionPermissions ()).Contains ("publish_actions");
        }
        if (!publish_stream && !publish_actions)
        {
            // Reauthorization still gave no publish permission, so the session is dropped.
            FacebookBinding.logout ();
            LoadingBlock.main.Hide ();
            //Sorry, we need the permission to do what we want then
            return;
        }

        Hashtable loginSucceedResultParameters = new Hashtable (){
			{"PurchasesMade", Score.purchasesMade},
			{"BiscuitsSpent", Score.biscuitsSpent},
			{"CakesSpent", Score.cakesSpent},
			{"BiscuitBalance", Score.biscuitsRaw},
			{"CakeBalance", Score.cakes},
			{"PlayerLevel", Score.level}
		};
        StatisticsManager.RegisterEvent ("FacebookLoginSucceed", loginSucceedResultParameters);

        Dictionary<string,string> loginSucceedFlurryParameters = new Dictionary<string,string> ();
        loginSucceedFlurryParameters.Add ("PurchasesMade", Score.purchasesMade.ToString ());
        loginSucceedFlurryParameters.Add ("BiscuitsSpent", Score.biscuitsSpent.ToString ());
        loginSucceedFlurryParameters.Add ("CakesSpent", Score.cakesSpent.ToString ());
        loginSucceedFlurryParameters.Add ("BiscuitBalance", Score.biscuitsRaw.ToString ());
        loginSucceedFlurryParameters.Add ("CakeBalance", Score.cakes.ToString ());
        FlurryAnalytics.logEventWithParameters ("Facebook Login Succeeded", loginSucceedFlurryParameters, false);

        Debug.Log ("REAUTH SUCCEEDED");
        LoadingBlock.main.Hide ();	

        // The PlayerPrefs flag makes the login reward a one-time grant.
        if (PlayerPrefs.GetInt ("FacebookLoginRewardGranted", 0) == 0)
        {
            PlayerPrefs.SetInt ("FacebookLoginRewardGranted", 1);
            Score.biscuitsRaw += FacebookConfig.loginReward;
        }

        // Runs asynchronously; the rest of this method continues without waiting for its result.
        Facebook.instance.getMe (delegate(string error,FacebookMeResult result) {
            if (error != null)
            {
                Debug.Log ("GetMe Error: " + error);
                return;
            }
            if (result == null)
            {
                Debug.Log ("GetMe Result Is Null");
                return;
            }
            Debug.Log ("Got my facebook credentials: " + result.name + " [" + result.id + "]");
            FuseAPI.FacebookLogin (result.id, result.name, FacebookBinding.getAccessToken ());
        });
        AchievementManager.LogAchievement (Achievement.SocialZombie);
        FacebookConfig.isLoggedIn = true;
        NewMenuController.main.ClosePregameMenu (true);
        // Sent as a Unity message, so the play button's Trigger method is called by name.
        playbutton.SendMessage ("Trigger");
    }

    void facebookLogin ()
    {
        LoadingBlock.main.Show ();
        bool publish_stream = false;
        bool publish_actions = false;
        if (FacebookBinding.getSessionPermissions () != null)
        {
            publish_stream = ((List<object>)FacebookBinding.getSessionPermissions ()).Contains ("publish_stream");
            publish_actions = ((List<object>)FacebookBinding.getSessionPermissions ()).Contains ("publish_actions");
        }
        // Without publish permission, login waits for reauthorization and reaSucceed runs from its
        // event; with it, reaSucceed runs at once.
        if (!publish_stream && !publish_actions)
        {
            string[] permissions = new string[]{ "publish_actions", "publish_stream" };
            FacebookBinding.reauthorizeWithPublishPermissions (permissions, FacebookSessionDefaultAudience.Friends);
        }
        else
        {
            reaSucceed ();
        }

    }
}
