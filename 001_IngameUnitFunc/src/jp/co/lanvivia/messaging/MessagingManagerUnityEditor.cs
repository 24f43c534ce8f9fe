/*
 * Answers messaging calls without native code: setup reports success, availability is true, and
 * enabling or disabling raises a successful register or unregister result.
 */
namespace jp.co.lanvivia.messaging
{
    public class MessagingManagerUnityEditor : MessagingManager
    {
        public override void SetupMessaging(string xipAppId, bool development)
        {
            base.InvokeOnSetupResult(true);
        }

        public override bool IsAvailable()
        {
            return true;
        }

        public override void SetEnable(bool b)
        {
            if (b)
            {
                InvokeOnRegisterResult(true);
                return;
            }
            InvokeOnUnRegisterResult(true);
        }
    }
}
