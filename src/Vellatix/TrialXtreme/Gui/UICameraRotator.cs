/*
 * Links drag input on this UI object to the scene's RotatingCamera and passes view and rotation
 * calls straight through to it. The camera is found lazily on first use.
 */
using UnityEngine;
using Vellatix.Gui;

namespace Vellatix.TrialXtreme.Gui
{
    public class UICameraRotator : MonoBehaviour
    {
        [SerializeField]
        private bool _freeRotation;

        private RotatingCamera _rotatingCamera;
        private RotatingCamera rotatingCamera
        {
            get
            {
                // The first use searches the scene, and later uses return the cached camera.
                return _rotatingCamera ?? (_rotatingCamera = FindObjectOfType<RotatingCamera>());
            }
        }

        protected void Start ()
        {
            // Without a camera, no drag handlers are hooked up, so dragging does nothing.
            if (!rotatingCamera)
            {
                Debug.LogError("Rotating camera not found while camera rotator takes place.");
                return;
            }

            var eventListener = UIEventListener.Get(gameObject);
            eventListener.onDrag += DragRotate;
            eventListener.onPress += DragPress;
        }

        private void DragRotate (GameObject go, Vector2 delta)
        {
            if (_freeRotation)
            {
                // Vertical drag is negated before rotating. FreeRotate is used when free rotation
                // is set, and SpringRotate otherwise.
                rotatingCamera.FreeRotate(new Vector2(delta.x , delta.y * -1f));
            }
            else
            {
                rotatingCamera.SpringRotate(new Vector2(delta.x, delta.y * -1f));
            }
        }

        private void DragPress(GameObject go, bool press)
        {

        }

        public void ChangeTargetOfView (KeyPoint keyPoint, UIFrame frame)
        {
            rotatingCamera.ChangeTargetOfView(keyPoint, frame);
        }

        public void ChangeTargetOfView(KeyPoint keyPoint, UIFrame frame, float maxHorAngle, float maxVertAngle)
        {
            rotatingCamera.ChangeTargetOfView(keyPoint, frame, maxHorAngle, maxVertAngle);
        }

        public void EnableRotation(bool rotationEnabled)
        {
            rotatingCamera.rotationEnabled = rotationEnabled;
        }
    }
}
