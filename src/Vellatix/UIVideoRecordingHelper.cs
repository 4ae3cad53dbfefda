/*
 * Shows or hides a record button according to Everyplay.IsRecordingSupported, rechecking on
 * enable, on disable and on each change of application pause; G_RecordVideo calls
 * EveryplayController.Start.
 */
namespace Vellatix
{
	public class UIVideoRecordingHelper : UnityEngine.MonoBehaviour
	{
        [UnityEngine.SerializeField]
        UIButton _recordButton;

        void OnEnable ()
        {
            UpdateButton();
        }

        void OnDisable ()
        {
            UpdateButton();
        }

        /// <summary>
        /// The check runs on both pause and resume, because the pause flag is ignored.
        /// </summary>
        void OnApplicationPause ( bool pause )
        {
            UpdateButton();
        }

        /// <summary>
        /// Shows the record button only where Everyplay can record.
        /// </summary>
        void UpdateButton ()
        {
            _recordButton.gameObject.SetActive(Everyplay.IsRecordingSupported());
        }
        void G_RecordVideo ()
        {
            EveryplayController.Start();
        }
    }   
}
