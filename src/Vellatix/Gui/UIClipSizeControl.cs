using UnityEngine;

namespace Vellatix.Gui
{
	[ExecuteInEditMode()]
	public class UIClipSizeControl : UISizeControl
	{
		private UIPanel _uiPanel	= null;
		private float	_startWidth;
		private float	_startHeight;

		/// <summary>
		/// Use this for initialization
		/// </summary>
		void	Start()
		{
			_uiPanel = GetComponent<UIPanel>();
			if(_uiPanel != null)
			{
				// Remember the panel's starting clip size so ResetPanel can put it back when the
				// object is disabled or destroyed.
				_startWidth = _uiPanel.clipRange.z;
				_startHeight = _uiPanel.clipRange.w;						
			}
			base.Start();
		}

		/// <summary>
		/// Update the size of the clip content.
		/// </summary>
		protected override void	UpdateSize(float sizeX, float sizeY)
		{
			if(_uiPanel == null)
			{
				return;
			}
			Vector4	v = _uiPanel.clipRange;
			// A width or height of zero or less leaves that side of the clip range as it was. For
			// example, sizeX 800, width 0.5 and widthAdditive -20 give 380.
			if(width > 0)
			{
				v.z = sizeX * width + widthAdditive;
			}
			if(height > 0)
			{
				v.w = sizeY * height + heightAdditive;
			}
			if(v.w != _uiPanel.clipRange.w || v.z != _uiPanel.clipRange.z)
			{
				_uiPanel.clipRange = v;
			}

		}

		/// <summary>
		/// Commands to be called when enabling the game object.
		/// </summary>
		void	OnEnable()
		{
			// Unity calls OnEnable before Start, so on the first enable _uiPanel is still null and
			// this does nothing.
			UpdateSize();
		}

		/// <summary>
		/// Commands to be called when disabling the game object.
		/// </summary>
		void OnDisable()
		{
			ResetPanel();
		}

		/// <summary>
		/// Commands to be called when destroying the game object.
		/// </summary>
		void OnDestroy()
		{
			ResetPanel();
		}

		/// <summary>
		/// Reset the panel to the original state.
		/// </summary>
		void ResetPanel()
		{
			if(_uiPanel == null)
			{
				return;
			}
			Vector4	v = _uiPanel.clipRange;
			v.z = _startWidth;
			v.w = _startHeight;
			if(v != _uiPanel.clipRange)
			{
				_uiPanel.clipRange = v;
			}
		}
	}
}
