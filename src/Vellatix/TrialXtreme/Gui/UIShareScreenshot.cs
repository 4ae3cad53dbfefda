/*
 * Shows a saved screenshot and shares it to Facebook or Twitter. OnShowArgs stores the path in a
 * static field, readable through filepath, and loads the image into a texture. Each share runs
 * inside a UI fade with a ServerResponse that is marked done on success, on failure, on a failed
 * login or when the screen has been destroyed. When the service is not logged in, the share logs
 * in there and then on the game server before posting.
 */
using System;
using System.Collections;
using System.IO;
using Vellatix.Gui;
using Vellatix.Social;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIShareScreenshot : MonoBehaviour
    {
        [SerializeField]
        private UITexture _screenshotTexture;
        [SerializeField]
        private GameObject _fbButton;
        [SerializeField]
        private GameObject _twitterButton;
        /// <summary>
        /// Static, so the last path outlives this screen and is shared by every instance.
        /// </summary>
        private static string _filepath;

        public static string filepath
        {
            get
            {
                return _filepath;
            }
        }

        void OnShowArgs(object arg)
        {
            // Arguments that are not strings are ignored.
            if (arg is string)
            {
                _filepath = arg as string;

                // A missing file sends the player to take a photo, yet the load below still
                // starts.
                if (!File.Exists(_filepath))
                {
                    UIHelper.instance.ShowTakePhoto();
                }

                StartCoroutine(C_LoadScreenshot(_filepath));
            }
        }

        private IEnumerator C_LoadScreenshot(string filepath)
        {
            var www = new WWW("file:///" + filepath);
            yield return www;

            // On a load error the player is sent back to take a photo; otherwise the texture is
            // shown.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(www.error);
                UIHelper.instance.ShowTakePhoto();
            }
            else
            {
                _screenshotTexture.mainTexture = www.texture;
            }
        }

        void PressBack()
        {
            UI.instance.Back();
        }

        void G_ShareScreenFB()
        {
            UI.instance.ExecuteInFade(() =>
            {
                ServerResponse response = new ServerResponse() { done = false };
                // Both outcomes hide the Facebook button and mark the response done before showing
                // a message.
                Action postSuccess = () =>
                {
                    HideLoadingScreen(_fbButton, response);
                    UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("SharePhotoToSuccess", LanguageUtils.Localize("facebook")), () => { });
                };
                Action postFailed = () =>
                {
                    HideLoadingScreen(_fbButton, response);
                    // Answering yes restarts the whole share, including the login check.
                    UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("SharePhotoToFailedTryAgain", LanguageUtils.Localize("facebook")), answer =>
                    {
                        if (answer)
                        {
                            G_ShareScreenFB();
                        }
                    });
                };
                if (!FacebookSocial.CheckLoggedIn())
                {
                    FacebookSocial.autologin = true;
                    SocialManager.FacebookLogin(() =>
                    {
                        GameServer.Login(() =>
                        {
                            // If the screen was destroyed during login, the response is still
                            // completed but nothing is posted.
                            if (!this)
                            {
                                response.done = true;
                                return;
                            }
                            SocialManager.facebookSocial.PostImage(_filepath, postSuccess, postFailed);
                        });
                    }, () =>
                    {
                        // On a failed Facebook login the connection is checked. Offline players
                        // are offered offline mode with this share as the retry; connected players
                        // see nothing further.
                        UI.instance.StartCoroutine(GameServer.C_CheckInternetConnection(connected =>
                        {
                            HideLoadingScreen(null, response);
                            if (!connected)
                            {
                                UIHelper.instance.SuggestOfflineMode(G_ShareScreenFB);
                            }
                        }));
                    });
                }
                else
                {
                    SocialManager.facebookSocial.PostImage(_filepath, postSuccess, postFailed);
                }
                return response;
            });
        }

        void G_ShareScreenTwitter()
        {
            UI.instance.ExecuteInFade(() =>
            {
                ServerResponse response = new ServerResponse() { done = false };
                // Same pattern as the Facebook share, hiding the Twitter button instead.
                Action postSuccess = () =>
                {
                    HideLoadingScreen(_twitterButton, response);
                    UI.instance.ShowUnifiedMessage(LanguageUtils.Localize("SharePhotoToSuccess", LanguageUtils.Localize("twitter")), () => { });
                };
                Action postFailed = () =>
                {
                    HideLoadingScreen(_twitterButton, response);
                    UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("SharePhotoToFailedTryAgain", LanguageUtils.Localize("twitter")), answer =>
                    {
                        if (answer)
                        {
                            G_ShareScreenTwitter();
                        }
                    });
                };
                if (!TwitterSocial.CheckLoggedIn())
                {
                    TwitterSocial.autologin = true;
                    // Like the Facebook branch, this coroutine runs on the UI so it keeps running
                    // if the screen is destroyed first.
                    UI.instance.StartCoroutine(SocialManager.C_TwitterLogin(success =>
                    {
                        if (success)
                        {
                            GameServer.Login(() =>
                            {
                                if (!this)
                                {
                                    response.done = true;
                                    return;
                                }
                                SocialManager.twitterSocial.PostImage(_filepath, postSuccess, postFailed);
                            });
                        }
                        else
                        {
                            // A failed Twitter login only ends the wait: the button stays visible
                            // and no message is shown.
                            HideLoadingScreen(null, response);
                        }
                    }));
                }
                else
                {
                    SocialManager.twitterSocial.PostImage(_filepath, postSuccess, postFailed);
                }
                return response;
            });
        }

        /// <summary>
        /// buttonGO may be null to skip hiding; the response is marked done in every case.
        /// </summary>
        private void HideLoadingScreen(GameObject buttonGO, ServerResponse responseObject)
        {
            if (buttonGO != null)
            {
                buttonGO.SetActive(false);
            }
            responseObject.done = true;
        }
    }
}
