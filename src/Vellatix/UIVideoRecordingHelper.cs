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

        void OnApplicationPause ( bool pause )
        {
            UpdateButton();
        }

        /// <summary>
        /// Always hides the record button, whatever the enable, disable or pause state; no path
        /// here shows it.
        /// </summary>
        void UpdateButton ()
        {
            _recordButton.gameObject.SetActive(false);
        }
        void G_RecordVideo ()
        {
            Vellatix.TrialXtreme.Gui.EveryplayController.Start();
        }
    }   
}
