/*
 * Registers the device with Google Cloud Messaging at startup. On success, it keeps the
 * registration id and passes it to GameOfWhales as a gcm token.
 */
using Prime31;
using UnityEngine;

public class APNController : MonoBehaviour
{
    [SerializeField]
    private string _gcmSenderId;

    private static string _registrationId;

    public static string registrationId
    {
        get { return _registrationId; }
    }

    private void Awake()
    {
        // This is hooked in Awake, which Unity runs before Start, so the handler is in place
        // before register is called.
        GoogleCloudMessagingManager.registrationSucceededEvent += regId =>
        {
            _registrationId = regId;
            GameOfWhales.Instance.UpdateToken(regId, "gcm");
        };
        GoogleCloudMessaging.checkForNotifications();
    }

    private void Start()
    {
        GoogleCloudMessaging.register(_gcmSenderId);
    }
}
