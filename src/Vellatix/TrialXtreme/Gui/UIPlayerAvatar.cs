/*
 * Fills a player badge with a name label, an optional flag texture and a frame sprite taken from
 * league data, and stores a profile id. The avatar texture is set separately through UpdateAvatar.
 * Each serialized widget is checked before use, so a prefab may leave any of them unassigned. The
 * static ShowShowcase opens a UI fade, requests the profile's showcase and shows it when the
 * server callback arrives.
 */
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIPlayerAvatar : MonoBehaviour 
    {
        [SerializeField]
        UITexture _playerAvatar;
		[SerializeField]
		UITexture _playerFlag;
        [SerializeField]
        UILabel _playerName;
		[SerializeField]
		UISprite _frameSprite;

		private string _profileId;

        public void Init( string playerName, Texture2D playerFlag, int leagueIndex, string profileId = null )
        {
            // The league is looked up every time, though only the frame sprite uses it.
            LeagueInfo league = Assets.GetSingleton<Leagues>().GetLeague(leagueIndex);

            if (_playerName)
            {
                _playerName.text = playerName;
            }

			if (_playerFlag)
			{
				// Without a flag texture the widget is hidden, so no earlier image stays on
				// screen.
				if(playerFlag)
				{
					UIUtils.SetTexture(_playerFlag, playerFlag);
					_playerFlag.gameObject.SetActive(true);
				}
				else
				{
					_playerFlag.gameObject.SetActive(false);
				}
			}

			if(_frameSprite)
			{
				_frameSprite.spriteName = league.frame;
			}

			// Stays null when the caller passes no id.
			_profileId = profileId;
        } // Init	

        public void UpdateAvatar( Texture2D avatar )
        {
            if (_playerAvatar)
            {
                UIUtils.SetTexture(_playerAvatar, avatar);
            }
        } // UpdateAvatar

		
		void OnClick()
		{

		}


		public static void ShowShowcase(string profileId)
		{
			// A null or empty id returns before any fade starts.
			if( string.IsNullOrEmpty( profileId ) )
			{
				return;
			}

			Vellatix.Gui.UI.instance.ExecuteInFade( () => 
			{
				// The fade helper receives this object with done set to false. The fetch callback
				// sets it to true only after the showcase is shown.
				ServerResponse workDone = new ServerResponse()
				{
					done = false
				};
				
				GameServer.FetchShowcase( profileId, ( ShowcaseInfo showcaseInfo ) =>
				{
					Vellatix.Gui.UI.instance.showcase.Show( showcaseInfo );
					workDone.done = true;
				} );
				
				return workDone;
			} );
		}

    } // UIPlayeAvatar
} // Vellatix
