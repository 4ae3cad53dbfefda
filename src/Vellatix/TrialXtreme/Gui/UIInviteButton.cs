/*
 * Invite button for the social network. When the user is already logged in, it reports one invite
 * to the game server and opens the invite dialog. Otherwise it asks whether to connect. A
 * successful login turns on autologin, reports the invite, and invites after the game-server
 * login. A failed login checks connectivity under a fade and may offer offline mode, retrying this
 * click.
 */
using Vellatix.Gui;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    using Social;

    public class UIInviteButton : MonoBehaviour
    {
        /// <summary>
        /// Raised whenever the game server answers an invite report, regardless of its done flag.
        /// </summary>
        public event System.Action facebookInviteSent;

        #region MonoBehaviour messages
        private void OnEnable()
        {   
        }

        private void OnDisable()
        {
        }
        #endregion
        
        protected void OnClick()
        {
            if(FacebookSocial.CheckLoggedIn())
            {
                // The invite is reported before the dialog opens, always with a count of 1.
                DialogCompletedWithUrlEvent();
                SocialManager.Invite();
            }else{
                UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("connectToFBInvite"), delegate(bool wantLogin) {
                    if(wantLogin) {
                        SocialManager.FacebookLogin(
                            delegate {
                                FacebookSocial.autologin = true;
                                DialogCompletedWithUrlEvent();
                                GameServer.Login(SocialManager.Invite); 
                            },
                            delegate {
                                UI.instance.ExecuteInFade(() =>  {
                                    // response.done is set inside the connectivity callback, which
                                    // marks the work wrapped in the fade as finished.
                                    var response = new ServerResponse{done = false};
                                    
                                    StartCoroutine(GameServer.C_CheckInternetConnection(delegate (bool connected) {
                                        response.done = true;
                                        
                                        // Passing OnClick lets offline-mode handling restart the
                                        // whole invite attempt.
                                        if(!connected)
                                            UIHelper.instance.SuggestOfflineMode(OnClick);
                                    }));
                                    
                                    return response;
                                });
                            }
                        );
                    }
                }, true, LanguageUtils.Localize("connect"), LanguageUtils.Localize("cancel"));
            }
        }
        
        void DialogCompletedWithUrlEvent(string dialogCompleteUrl) {
            // Each occurrence of the text "to" in the completion URL counts as one invite.
            int invitesCount = System.Text.RegularExpressions.Regex.Matches(dialogCompleteUrl, "to").Count;
            GameServer.FacebookInvite( (bool done) => {
                if( facebookInviteSent != null)
                {   
                    facebookInviteSent();
                }
            } , invitesCount );
        }

        void DialogCompletedWithUrlEvent() {
            GameServer.FacebookInvite( (bool done) => {
                if( facebookInviteSent != null)
                {   
                    facebookInviteSent();
                }
            } , 1 );
        }
    }    
}
