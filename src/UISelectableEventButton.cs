/*
 * Base for event buttons: SendEvent hands the subclass's evnt to each registered Flurry service,
 * and only when the Flurry flag is set.
 */
using Vellatix.Analytics;
using UnityEngine;

public abstract class UISelectableEventButton : UIAbstractEventButton {
    [SerializeField]
    private bool _sendToGoogleAnalytics = true;

    [SerializeField]
    private bool _sendToGameAnalytics = true;

    [SerializeField]
    private bool _sendToFlurryAnalytics = true;

    protected override void SendEvent() {
            foreach (var analyticsServiceInfo in AnalyticsController.services) {
                if (_sendToFlurryAnalytics && analyticsServiceInfo.service is FlurryService) {
                    // evnt is rebuilt for each matching service.
                    analyticsServiceInfo.service.ProcessEvent(evnt);
                }
            }
    }
}
