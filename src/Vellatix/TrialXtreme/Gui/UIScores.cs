/*
 * Shows the selected level's scores from the player's friends as a grid of rows. UIScores.OnShow
 * runs the load inside a UI fade: it fetches the friend list, then the scores for those friends,
 * then rebuilds the grid and marks the response done. Each UIScoreInfo row shows a time, avatar,
 * flag and name. A click on an unlocked row goes to the UIScores found above it.
 */
using Vellatix.Gui;
using Vellatix.Social;
using System.Collections.Generic;
using UnityEngine;

namespace Vellatix.TrialXtreme.Gui
{
    public class UIScoreInfo : UIChooseListItem
    {
        [SerializeField]
        UITexture _avatar;

        [SerializeField]
        UILabel _time;

        [SerializeField]
        UITexture _flag;

        [SerializeField]
        UILabel _userNameLabel;

        Score score;

        /// <summary>
        /// Looked up among the parents on every access, not cached.
        /// </summary>
        protected UIScores uiScores { get { return ComponentUtils.GetParentComponent<UIScores>(this); } }

        public void UpdateItem(Score item)
        {
            score = item;
            Debug.Log(score.time);
            _time.text = StringUtils.SecondsToString(score.time);

            SocialManager.GetAvatar(score.ids, (tex) => UIUtils.SetTexture(_avatar, tex));

            var flag = CountryDetection.instance.LoadFlag(score.country);
            // Uses Unity's object check: when no flag loads, the flag texture is hidden rather
            // than left showing an old one.
            if (flag)
            {
                UIUtils.SetTexture(_flag, flag);
                _flag.gameObject.SetActive(true);
            }
            else
            {
                _flag.gameObject.SetActive(false);
            }

            _userNameLabel.text = item.userName;
        }

        void Play()
        {
            uiScores.Play(score);
        }

        void OnClick()
        {
            if (enabled && !score.locked)
            {
                Play();
            }
        }
    }

    public class UIScores : MonoBehaviour
    {
        [SerializeField]
        UIPagedGrid _grid;

        [SerializeField]
        UIScoreInfo _scoreViewSource;

        List<Score> _scoresFreinds;

        ServerResponse _serverResponse;

        void OnShow()
        {
            UI.instance.ExecuteInFade(() =>
            {
                _serverResponse = new ServerResponse() { done = false };
                LoadScores(() =>
                {
                    UpdateList(_scoresFreinds);
                });

                return _serverResponse;
            });
        }

        void LoadScores(System.Action onComplete)
        {
            SocialManager.GetFriends((friendList) =>
            {
                GameServer.FetchScores(Ride.selectedLevel.name, friendList, friends =>
                {
                    // Returns early when this component was destroyed while the requests ran.
                    if (this == null)
                    {
                        return;
                    }
                    _scoresFreinds = friends.ToList();
                    onComplete();
                });
            });
        }

        void UpdateList(IEnumerable<Score> scores)
        {
            foreach (var pack in _grid.GetComponentsInChildren<UIScoreInfo>())
            {
                Object.DestroyImmediate(pack.gameObject);
            }

            UIChooseList chooseList = _grid.GetComponent<UIChooseList>();
            Transform gParent = _grid.transform;
            int i = 0;
            foreach (var score in scores)
            {
                UIScoreInfo go2 = _scoreViewSource.Clone(gParent);
                go2.transform.localScale = Vector3.one;

                go2.name = string.Format("Score{0:000}", i++);

                // UpdateItem runs before Init here, the reverse of the order in the package grids.
                go2.UpdateItem(score);
                go2.Init(chooseList, score);
            }

            _grid.Reposition();
            chooseList.Init(_grid.arrangement, _grid.pageRealWidth, _grid.pageRealHeight);
            // Done is set only after the grid is rebuilt, so anything waiting on this response
            // sees a filled list.
            _serverResponse.done = true;
        }

        public void Play(Score score)
        {
            Debug.LogError("THIS IS NOT SUPPOSED TO BE IN USE");
            Ride.concreteRide = new SingleRide();
        }
    }
}
