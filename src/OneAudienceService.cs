/*
 * Caches the required OneAudienceUnity component in Awake, so it is available when Start
 * initialises it with the app key.
 */
using UnityEngine;

[RequireComponent(typeof(OneAudienceUnity))]
public class OneAudienceService : MonoBehaviour
{
    OneAudienceUnity _oneAudienceUnity;

	void Awake()
	{
		if(_oneAudienceUnity == null)
        {
			_oneAudienceUnity = GetComponent<OneAudienceUnity>();
		}
	}

	void Start()
	{
        _oneAudienceUnity.init("YOUR_ONEAUDIENCE_APP_KEY");
	}
}
