/*
 * Sets up the race options screen for the selected level: placeholder avatars, the bet, a random
 * opponent fetched from the server and the level's top score. OnShowArgs uses a ServerResponse
 * handed in by the caller. OnShow makes its own and runs InitStuff inside a UI fade; either way
 * the server callback in InitStuff marks that response done. Once an opponent score arrives,
 * RandomOpponent plays the roll animation and then reveals the opponent's name and flag.
 */
using Vellatix.Gui;
using Vellatix.Social;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{

    public class UIPlayOptions : MonoBehaviour
    {
        [SerializeField]
        UILabel _moneyLabel;

        [SerializeField]
        UIButton _raceForMoneyButton;

        [SerializeField]
        UIFrameInfo _opponentFrame;

        [SerializeField]
        UITexture[] _textures;

        [SerializeField]
        UILabel _opponentName;

        [SerializeField]
        UITexture _opponentFlag;

        [SerializeField]
        Animation _animation;

        [SerializeField]
        UIFrameInfo _levelsFrame;

        [SerializeField]
        UIFrameInfo _levelScoresFrame;

        [SerializeField]
        UILabel _firstOpponentName;

        [SerializeField]
        UITexture _firstOpponentFlag;

        [SerializeField]
        UITexture _firstOpponentAvatar;

        [SerializeField]
        UIGrid _buttonGrid;

        [SerializeField]
        GameObject _competitivePlayButton;

        ServerResponse _serverResponse;

        /// <summary>
        /// Static, so every instance of this screen shares it; InitTextures reads materials from it
        /// by index.
        /// </summary>
        static System.Collections.Generic.List<Material> _materialsCache = new System.Collections.Generic.List<Material>();

        /// <summary>
        /// Opponent score for a money race. It stays null until the server returns one, which keeps
        /// the money race button hidden.
        /// </summary>
        Score _score;

        Score _topScore;

        void OnShowArgs(object serverResponseObject)
        {
            _serverResponse = serverResponseObject as ServerResponse;
            InitTextures();
            InitStuff();
        }

        void OnShow()
        {
            InitTextures();
            _serverResponse = new ServerResponse() { done = false };
            UI.instance.ExecuteInFade(() => {
                InitStuff();
                // The fade receives the response object before the server answers; the callback in
                // InitStuff sets done later.
                return _serverResponse;
            });
        }

        void OnHide()
        {
            
        }

        void InitTextures()
        {
            _opponentName.text = string.Empty;
            _firstOpponentName.text = string.Empty;
            _firstOpponentFlag.gameObject.SetActive(false);
            var defaults = Assets.GetItem<Defaults>("Def");
            int cache = 0;
            // Fills every texture but the last: slot i uses cached material i when the cache holds
            // one, otherwise a random default avatar. With five textures and two cached materials,
            // slots 0 and 1 are cached, 2 and 3 are random, and slot 4 is left for the opponent.
            for (int i = 0; i < _textures.Count() - 1 /*last one is for opponent*/; i++)
            {
                var tex = _textures[i];
                if (_materialsCache.Count > cache)
                {
                    tex.material = _materialsCache[cache];
                }
                else
                {
                    UIUtils.SetTexture(tex, defaults.GetAvatar(new[] { "" + UnityEngine.Random.Range(1, 1000) }));
                }
                cache++;
            }
        }

        void InitStuff()
        {
            _moneyLabel.text = StringUtils.Fmt("{0:#,##0}", Ride.selectedLevel.bet);
            // Hidden until the server supplies an opponent score.
            _raceForMoneyButton.gameObject.SetActive(false);

            UICurrentFrameLabel.changeTitle(Ride.selectedLevel.title);

            GameServer.RideRandomScore(Ride.selectedLevel.name, Ride.selectedLevel.needCompleteTraining, (score, topScore) => {
                // The server callback can arrive after the screen is destroyed, so it returns
                // early then.
                if(!this)
                {
                    return;
                }
                if (score != null)
                {
                    _score = score;
                    _raceForMoneyButton.gameObject.SetActive(true);
                    // A coroutine cannot start on an inactive object, so the roll only runs while
                    // the screen is shown.
                    if (gameObject.activeInHierarchy)
                    {
                        StartCoroutine(RandomOpponent());
                    }
                }
                _topScore = topScore;
                FillTopScore();
                _serverResponse.done = true;

                // When Config.abCompetitiveRace is set, the competitive button appears only once
                // the level's first task is completed; otherwise it always appears.
                if (Config.abCompetitiveRace)
                {
                    _competitivePlayButton.SetActive(Ride.selectedLevel._task1.isCompleted);
                }
                else
                {
                    _competitivePlayButton.SetActive(true);
                }

                _buttonGrid.Reposition();
            });
        }

        void ResetOpponent()
        {
            // Stops a running roll before asking for a new opponent, so two rolls never overlap.
            StopAllCoroutines();

            GameServer.RideRandomScore(Ride.selectedLevel.name, Ride.selectedLevel.needCompleteTraining, (score, topScore) => {
                if (score != null && this)
                {
                    _score = score;
                    _raceForMoneyButton.gameObject.SetActive(true);
                    _animation.Stop();
                    StartCoroutine(RandomOpponent());
                }
                _serverResponse.done = true;
            });
        }

        IEnumerator RandomOpponent()
        {
            _opponentFlag.gameObject.SetActive(false);

            if (_score == null)
            {
                yield break;
            }

            // The avatar arrives asynchronously into the last texture, the slot InitTextures
            // leaves for the opponent.
            SocialManager.GetAvatar(_score.playerIds, (tex) => {
                if (this)
                {
                    var opponent = _textures[_textures.Length - 1];
                    UIUtils.SetTexture(opponent, tex);
                }
            });

            // Rewinds the clip so each roll plays from the start, then waits its full length
            // before revealing the name and flag.
            AnimationState state = _animation[_animation.clip.name];
            state.time = 0f;
            _animation.Play();

            yield return new WaitForSeconds(state.length);

            _opponentName.text = _score.playerName;

            Texture2D flag = CountryDetection.instance.LoadFlag(_score.country);
            // The flag stays hidden when none loads for the opponent's country.
            if (flag != null && _opponentFlag.material != null)
            {
                _opponentFlag.gameObject.SetActive(true);
                UIUtils.SetTexture(_opponentFlag, flag);
            }
        }

        void FillTopScore()
        {
            if(_topScore == null)
            {
                return;
            }
            SocialManager.GetAvatar(_topScore.playerIds, (tex) => {
                if (this)
                {
                    UIUtils.SetTexture(_firstOpponentAvatar, tex);
                }
            });

            _firstOpponentName.text = _topScore.playerName;

            Texture2D flag = CountryDetection.instance.LoadFlag(_topScore.country);
            if (flag != null && _opponentFlag.material != null)
            {
                _firstOpponentFlag.gameObject.SetActive(true);
                UIUtils.SetTexture(_firstOpponentFlag, flag);
            }
        }

        void RaceForFun()
        {
            UIHelper.instance.PlaySingle(Ride.selectedLevel.name);
        }

        void RaceForMoney()
        {
            if (_score != null)
            {
                // Needs an opponent score; without one the tap does nothing.
                UIHelper.instance.PlayRegular(Ride.selectedLevel.name, _score.playerId, null);
            }
        }

        void RaceWithFriend()
        {
            // Without a Facebook login the player is asked to connect first. Agreeing opens the
            // opponent frame through the login helper, and cancelling does nothing.
            if (!FacebookSocial.CheckLoggedIn())
            {
                UI.instance.AskUnifiedQuestion(LanguageUtils.Localize("connectFbToPlayWithFriend"), (wantLogin) =>
                {
                    if (wantLogin)
                    {
                        UISocialShare.CheckFacebookLoginAndExecute(() => 
                        {
                            if (!this)
                            {
                                return;
                            }
                            _opponentFrame.Show();
                        });
                    }
                }, true, LanguageUtils.Localize("connect"), LanguageUtils.Localize("cancel"));
            }
            else
            {
                _opponentFrame.Show();
            }
        }

        void PressBack()
        {
            _levelsFrame.Show();
        }

        void G_RaceCompetitive()
        {
            _levelScoresFrame.Show();
        }
    }
}
