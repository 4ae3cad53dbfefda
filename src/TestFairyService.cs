using UnityEngine;

#if ESQUIRE
public class TestFairyService : MonoBehaviour
{
    [SerializeField] private string _id = "YOUR_TESTFAIRY_APP_TOKEN";
}
#endif
