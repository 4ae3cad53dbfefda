/*
 * Turns touches into a pressed state for a button. Its box collider is projected into a screen
 * rectangle, and every frame each touch is tested against that rectangle. The rectangle is built
 * once a UI camera exists and is then reused.
 */
using UnityEngine;
using Vellatix;
using Vellatix.Gui;

public class UIButtonTrigger : MonoBehaviour
{
    [SerializeField]
    private GameObject _forceTouchWidget;

    [SerializeField]
    private UISprite _forceTouchSprite;

    [SerializeField]
    private Transform _forceTouchSlider;

    public bool pressed;
    public bool touched;

    public float force
    {
        get;
        private set;
    }

    /// <summary>
    /// Stays null until a UI camera is available, so Update keeps retrying until it gets a value.
    /// </summary>
    private Rect? _screenRect;

    private Rect? calculateScreenRect ()
    {
        var camera = UICamera.currentCamera;

        if (!camera)
            return null;

        var collider = GetComponent<BoxCollider>();

        // These are opposite corners of the collider box. For example, center (0,0,0) and size
        // (2,1,0) give local points (-1,-0.5,0) and (1,0.5,0), which are moved to world space and
        // then projected.
        var p1 = transform.TransformPoint(collider.center - collider.size / 2);
        var s1 = camera.WorldToScreenPoint(p1);

        var p2 = transform.TransformPoint(collider.center + collider.size / 2);
        var s2 = camera.WorldToScreenPoint(p2);

        return new Rect()
        {
            min = s1.GetXY(),
            max = s2.GetXY()
        };
    }

    private void Awake ()
    {
        if (!_forceTouchWidget)
            return;

        _forceTouchWidget.SetActive(false);
    }

    void Start ()
    {
        useGUILayout = false;
    }

    void Update ()
    {
        if (!_screenRect.HasValue)
            _screenRect = calculateScreenRect();

        if (!_screenRect.HasValue)
            return;

        // Reset every frame, so the state holds only while a touch stays inside the rectangle.
        pressed = false;
        force = 0f;
        UpdateForceTourchWidget(0f);

        foreach (var touch in Input.touches)
        {
            if (_screenRect.Value.Contains(touch.position))
            {
                pressed = true;
                force = 1f;
                break;
            }
        }
    }

    private void UpdateForceTourchWidget (float touchForce)
    {
        if (!_forceTouchSprite)
            return;
        // Force 0 gives a fill of 0.77 and force 1 gives 1.0.
        _forceTouchSprite.fillAmount = 0.77f + touchForce * (1f - 0.77f);
        // The rotation is reset first so that angles do not add up from frame to frame.
        _forceTouchSlider.localRotation = Quaternion.identity;
        _forceTouchSlider.Rotate(Vector3.forward, -Mathf.Clamp(touchForce * 63.63f, 0f, 63.63f));
    }
}
