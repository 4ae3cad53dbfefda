/*
 * Keeps the attached UITexture showing the user's avatar. It fetches the avatar on enable and
 * again each time GameServer raises userLogged, and it stays subscribed only while the component
 * is enabled.
 */
using UnityEngine;

namespace Vellatix
{
    namespace TrialXtreme
    {
        [RequireComponent(typeof(UITexture))]
        public class UIAvatar : MonoBehaviour
        {
            public void OnEnable()
            {
                UpdateTex();
                GameServer.userLogged += UpdateTex;
            }

            public void OnDisable()
            {
                GameServer.userLogged -= UpdateTex;
            }

            void UpdateTex()
            {
                if (Social.SocialManager.instance)
                {
                    Social.SocialManager.GetAvatar(
                        tex =>
                        {
                            // The avatar arrives asynchronously, so the component may already be
                            // destroyed; Unity's destroyed-object check stops the texture write.
                            if (!this)
                            {
                                return;
                            }

                            Debug.Log("Avater goten");
                            UITexture texture = GetComponent<UITexture>();
                            texture.mainTexture = tex;
                        }
                    );
                }
            }
        }
    }
}
