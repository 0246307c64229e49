/*
 * Builds a share message from the injected score and the loaded scene's name, and hands it to the
 * Android share sheet through a send intent.
 */
using UnityEngine;
using strange.extensions.command.impl;

namespace steal.game.commands
{
    public class ShareScoreCommand : EventCommand
    {
        [Inject]
        public GameScore gameScore { get; set; }

        public override void Execute()
        {

            string message;
            if (gameScore.totalScore == 0)
            {
                message = string.Format("Arghh! I tried to rob {0} and failed. :-( Lets see if you can do better!",
                                                        Application.loadedLevelName);
            }
            else
            {
                message = string.Format("I just robbed ${0} from {1}!", gameScore.totalScore,
                                                        Application.loadedLevelName);
            }

            message = message + " Try it www.heistgame.example/dl";

            AndroidShare(message);


            Debug.Log("ShareScoreCommand executed");

        }

        private void AndroidShare(string msg)
        {
            // Each of these calls goes through JNI to Android Java classes, so this only works
            // when running on Android.
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

            intentObject.Call<AndroidJavaObject>("setAction",
                                intentClass.GetStatic<string>("ACTION_SEND"));

            intentObject.Call<AndroidJavaObject>("setType", "text/plain");

            intentObject.Call<AndroidJavaObject>("putExtra",
                                    intentClass.GetStatic<string>("EXTRA_SUBJECT"),
                                    "Project Steal");

            intentObject.Call<AndroidJavaObject>("putExtra",
                                    intentClass.GetStatic<string>("EXTRA_TEXT"), msg);

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            // The intent carries plain text with subject and text extras, and is started from the
            // current Unity activity.
            currentActivity.Call("startActivity", intentObject);
        }
    }
}
