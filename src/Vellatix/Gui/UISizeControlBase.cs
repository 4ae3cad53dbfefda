/*
 * Two abstract bases work out a UI size and hand it to a subclass through the abstract
 * UpdateSize(float, float). Each starts from the screen pixel size. It switches to the camera's
 * pixel size when a camera is used, then rescales to the UIRoot's manual height while keeping the
 * aspect ratio. UISizeControl pushes the size on every frame. UISizeControlBase skips the call
 * when the result equals the last one pushed, unless a refresh is forced.
 */
using UnityEngine;

namespace Vellatix.Gui
{
	public abstract class UISizeControl : MonoBehaviour
	{
		public float widthAdditive;
		public float heightAdditive;

		public float width;
		public float height;

		public Camera uiCamera;
		public bool useCamera;

		public bool useUIRoot;
		public UIRoot uiRoot;

		protected abstract void UpdateSize(float sizeX, float sizeY);

		protected void Start()
		{
			// A camera or root assigned in the inspector is kept, and a lookup happens only when
			// the matching flag is on.
			if ((uiCamera == null) && useCamera)
			{
				uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
			}
			
			if ((uiRoot == null) && useUIRoot)
			{
				uiRoot = ComponentUtils.GetParentComponent<UIRoot>(gameObject);
			}
			
			UpdateSize();
		}

		private void Update()
		{
			UpdateSize();
		}

		public void UpdateSize()
		{
			float sizeX, sizeY;
			sizeX = Screen.width;
			sizeY = Screen.height;
			
			if (useCamera && uiCamera != null)
			{
				sizeX = uiCamera.pixelWidth;
				sizeY = uiCamera.pixelHeight;
			}
			
			if (useUIRoot && uiRoot != null)
			{
				int manualHeight = uiRoot.manualHeight;
				// With a 1920x1080 camera and manualHeight 720, the aspect is 1.777…, so the
				// subclass receives 1280 by 720.
				float aspectRatio = sizeX/sizeY;
				sizeX = manualHeight*aspectRatio;
				sizeY = manualHeight;
			}
			UpdateSize(sizeX, sizeY);
		}
	}
}

public abstract class UISizeControlBase : MonoBehaviour
{
	public float widthAdditive;
	public float heightAdditive;
	
	public float width;
	public float height;

	public Camera uiCamera;
	public UIRoot uiRoot;

	protected float oldPixelWidth;
	protected float oldPixelHeight;
	
	protected abstract void UpdateSize(float sizeX, float sizeY);

	public bool useCamera = true;
	public bool useUIRoot = true;

	protected void Start()
	{
		UpdateSource();
		UpdateSize(true);
	}

	protected void UpdateSource()
	{
		if(uiCamera==null && useCamera)
		{
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}

		if (uiRoot == null && useUIRoot)
		{
			// In play mode the first registered UIRoot is taken; outside play mode the scene is
			// searched instead.
			uiRoot = Application.isPlaying ? UIRoot.list[0] : FindObjectOfType<UIRoot>();
		}
	}

	public void UpdateSize(bool refresh = false)
	{
		float sizeX, sizeY;
		sizeX = Screen.width;
		sizeY = Screen.height;

		if (useCamera && uiCamera != null)
		{
			sizeX = uiCamera.pixelWidth;
			sizeY = uiCamera.pixelHeight;
		}

		if (useUIRoot && uiRoot != null)
		{
			int manualHeight = uiRoot.manualHeight;
			float aspectRatio = sizeX/sizeY;
			sizeX = manualHeight*aspectRatio;
			sizeY = manualHeight;
		}

		// Forced refreshes from Start and OnEnable always reach the subclass; other calls pass
		// through only when the computed size differs from the last one delivered.
		if(!refresh && oldPixelWidth == sizeX && oldPixelHeight == sizeY) return;

		UpdateSize(sizeX, sizeY);

		oldPixelWidth = sizeX;
		oldPixelHeight = sizeY;
	}

	protected virtual void OnEnable()
	{
		// Setting -1 makes the cached size unequal to any real size, so the next unforced call
		// will also push.
		oldPixelHeight = -1;
		oldPixelWidth = -1;

		UpdateSource();
		UpdateSize(true);
	}
}
