/*
 * On Start, obtains an analytics instance from the assigned loader and parents it under this
 * object.
 */
using UnityEngine;

namespace Vellatix.Analytics
{
	public class AnalyticsRoot : MonoBehaviour
	{
		[SerializeField]
		AnalyticsLoader _loader;
		
		GameObject _analytics;
		
		void Start()
		{
			_analytics = _loader.LoadAnalytics();
			_analytics.transform.parent = transform;
		}
		
	}
}
