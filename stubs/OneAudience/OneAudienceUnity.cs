// Stand-in for the OneAudience SDK component: init is accepted and nothing is sent.
using UnityEngine;

public class OneAudienceUnity : MonoBehaviour
{
	public void init(string appKey)
	{
	}
}
