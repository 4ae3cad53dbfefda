/*
 * Default social-service behaviour as a Unity component, written as a logged-out stub for
 * subclasses to override. Login and Logout do nothing and isLoggedIn is false, so GetAvatar,
 * GetFriends and ReportScore throw through CheckLogin unless an override reports a login.
 * Subclasses raise the LoggedIn and LoginFailed delegates through OnLoggedIn and OnLoginFailed.
 */
using UnityEngine;
using System;

namespace Vellatix.Social
{
    public class SocialBase : MonoBehaviour, ISocial
    {
        public Action LoggedIn;
        public Action LoginFailed;

        public virtual string playerName
        {
            get
            {
                throw new NotImplementedException();
            }
        }


        public virtual string playerId
        {
            get
            {
                throw new NotImplementedException();
            }
        }


        public virtual void Login()
        {


        }

        public virtual void Logout()
        {

        }

        public virtual bool isLoggedIn
        {
            get
            {
                return false;
            }
        }

        public virtual string socialName
        {
            get
            {
                return "Fake stub";
            }
        }

        public virtual bool needAutologin
        {
            get
            {
                return false;
            }
            // The setter discards the value, so needAutologin stays false here.
            set
            {

            }
        }


        /// <summary>
        /// Throws a UnityException when isLoggedIn is false, so the data calls never reach their
        /// callbacks.
        /// </summary>
        protected void CheckLogin()
        {
            if (!isLoggedIn)
            {
                throw new UnityException("User is not logged in");
            }
        }

        public virtual void GetAvatar(Action<Texture2D> completed)
        {
            CheckLogin();
            // Passes no texture, so callers must handle a null avatar.
            completed(null);
        }

        public virtual void GetFriends(Action<string[]> completed)
        {
            CheckLogin();
            // Passes an empty array rather than null, so callers can loop without a check.
            completed(new string[0]);
        }

        protected void OnLoggedIn()
        {
            if (LoggedIn != null)
                LoggedIn();
        }

        protected void OnLoginFailed()
        {
            if (LoginFailed != null)
                LoginFailed();
        }

        public virtual void ReportScore(int score, Action<bool> callback)
        {
            // The callback is optional here, unlike completed in GetAvatar and GetFriends, which
            // is called unchecked.
            CheckLogin();
            
            // Simulate the operation is complete
            if (callback != null) callback(true);
        }

        public virtual void PostImage(string pathToImage, Action successCallback, Action failCallback)
        {

        }
    }

}
