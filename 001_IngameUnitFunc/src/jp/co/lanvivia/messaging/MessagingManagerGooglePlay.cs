/*
 * Implements the messaging calls by invoking Java methods on the current Android activity through
 * Unity's AndroidJavaObject bridge.
 */
using UnityEngine;

namespace jp.co.lanvivia.messaging
{
    public class MessagingManagerGooglePlay : MessagingManager
    {
        private AndroidJavaObject activity;

        protected override void Awake()
        {
            base.Awake();

            // The activity is fetched once in Awake and kept, while the UnityPlayer class handle
            // is disposed right after.
            using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                this.activity = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }

        public override void SetupMessaging(string xadAppId, bool development)
        {
            // Arguments go in this order, development flag, app id, game object name, and must
            // match the Java method's parameters.
            this.activity.Call(
                "initMessaging",
                new object[]
                {
                    development,
                    xadAppId,
                    base.gameObject.name,
                }
            );
        }

        public override bool IsAvailable()
        {
            return this.activity.Call<bool>(
                "isAvailableMessaging",
                new object[]
                {
                }
            );
        }

        public override void SetEnable(bool b)
        {
            this.activity.Call(
                "setEnableForMessaging",
                new object[]
                {
                    b,
                }
            );
        }

    }
}
