/*
 * Progress strip for a ride. Checkpoint markers and the player and opponent portraits sit on the
 * line from start to finish by fraction, 0 at start and 1 at finish. Markers are clones of a
 * hidden template, rebuilt on each InitializeCheckpoints call. UpdatePlayer and UpdateOpponent
 * move a portrait on every call and hide it outside that range.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix
{
    namespace TrialXtreme
    {
        namespace Gui
        {
            public class UIRideProgress : MonoBehaviour
            {
                [SerializeField]
                Transform start;
                [SerializeField]
                Transform finish;
                [SerializeField]
                Transform checkPointSource;
                [SerializeField]
                Transform playerAvatar;
                [SerializeField]
                Transform opponentAvatar;
                [SerializeField]
                UITexture playerAvatarTexture;
                [SerializeField]
                UITexture opponentAvatarTexture;

                /// <summary>
                /// Clones currently shown; InitializeCheckpoints destroys and replaces them.
                /// </summary>
                List<Transform> _checkpoints = new List<Transform>(10);

                void Awake()
                {
                    // The template and both portraits start hidden; a portrait appears on its
                    // first in-range update.
                    checkPointSource.gameObject.SetActive(false);
                    playerAvatar.gameObject.SetActive(false);
                    opponentAvatar.gameObject.SetActive(false);
                }

                public void InitializeCheckpoints(IEnumerable<float> checkpoints)
                {
                    foreach (Transform cp in _checkpoints)
                    {
                        // Skips entries whose objects were already destroyed, which Unity reports
                        // as null.
                        if (cp != null)
                        {
                            Destroy(cp.gameObject);
                        }
                    }
                    _checkpoints.Clear();

                    foreach (float cp in checkpoints)
                    {
                        Transform client = checkPointSource.Clone();
                        // The clone takes the template's world scale as its local scale before
                        // being parented.
                        client.localScale = checkPointSource.lossyScale;
                        client.PutTo(transform)
                            .ResetPR();
                        // Placed in world space by fraction, e.g. 0.25 puts the marker a quarter
                        // of the way from start to finish.
                        client.position = Vector3.Lerp(start.position, finish.position, cp);
                        client.gameObject.SetActive(true);

                        _checkpoints.Add(client);
                    }
                }

                public void InitializePlayerPortrait(Texture2D playerTexture)
                {
                    trySetTexture(playerAvatar, playerAvatarTexture, playerTexture);
                }

                public void InitializeOpponentPortrait(Texture2D opponentTexture)
                {
                    trySetTexture(opponentAvatar, opponentAvatarTexture, opponentTexture);
                }

                void trySetTexture(Transform playerAvatar, UITexture playerAvatarTexture, Texture2D playerTexture)
                {
                    UIUtils.SetTexture(playerAvatarTexture, playerTexture);
                }

                public void UpdatePlayer(float playerProgress)
                {
                    // Clamp01 leaves the value unchanged only inside 0 to 1, so 1.2 or -0.1 hides
                    // the portrait while 0.4 shows it 40% along the line.
                    playerAvatar.gameObject.SetActive(Mathf.Clamp01(playerProgress) == playerProgress);
                    Vector3 pos = Vector3.Lerp(start.localPosition, finish.localPosition, playerProgress);
                    // Fixed depths keep the player and opponent portraits on different z values.
                    pos.z = -100f;
                    playerAvatar.localPosition = pos;
                }

                public void UpdateOpponent(float opponentProgress)
                {
                    opponentAvatar.gameObject.SetActive(Mathf.Clamp01(opponentProgress) == opponentProgress);
                    Vector3 pos = Vector3.Lerp(start.localPosition, finish.localPosition, opponentProgress);
                    pos.z = -50f;
                    opponentAvatar.localPosition = pos;
                }
            }
        }
    }
}
