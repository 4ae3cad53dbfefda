/*
 * Holds the ride modes behind Ride.IRide. Each says what Finish reports to GameServer, which
 * context and ghost the ride runs against, how many restarts it allows, its display name, any bike
 * or rider it forces, and its state. The state comes from comparing the ride's distanceTime with
 * the ghost's time. Reporting modes store the server's answer in the callback, raise their own
 * event and a static one, and replay a stored answer to handlers subscribed later. A finish screen
 * that subscribes after the answer came still gets it.
 */
using System;
using UnityEngine;
namespace Vellatix.TrialXtreme
{
    /// <summary>
    /// A single ride forced onto one bike, fitted with that bike's bought parts.
    /// </summary>
    public class BikeTestingRide : SingleRide
    {
        /// <summary>
        /// Built once when the mode is made, so parts bought later don't change it.
        /// </summary>
        readonly MotoInfo.Descriptor _moto;

        public BikeTestingRide(MotoInfo moto) : base()
        {
            _moto = new MotoInfo.Descriptor(moto);
        }

        public override MotoInfo.Descriptor forceMoto
        {
            get { return _moto; }
        }
    }
    /// <summary>
    /// A race against an opponent's score; the server answer also tells whether the level's cup
    /// count rose.
    /// </summary>
    public class DuelRide : Ride.IRide
    {
        RideResult _result;
        /// <summary>
        /// Config.levelCups is taken as Finish starts, before the report; 5 before and 6 after the
        /// answer means a new cup.
        /// </summary>
        int _levelCupsBefore;
        readonly Score _opponentScore;
        /// <summary>
        /// Instance handlers get the result and the new-cup flag; the static event gets the
        /// opponent score and the result.
        /// </summary>
        private event Action<RideResult, bool> _rideReported;

        public static event Action<Score, RideResult> duelRideFinished;

        public DuelRide(Score score, bool vsFriend)
        {
            // vsFriend is fixed at construction; the other modes here report false.
            _opponentScore = score;
            this.vsFriend = vsFriend;
        }


        public virtual void Finish()
        {
            _levelCupsBefore = Config.levelCups;
            // The opponent score goes with the ride data, and the callback saves levels for
            // offline use after both events.
            GameServer.ReportScore(Ride.instance.GetData(), _opponentScore, (rideResult) =>
            {
                _result = rideResult;
                if (_rideReported != null)
                {
                    _rideReported(rideResult, Config.levelCups > _levelCupsBefore);
                }
                if (duelRideFinished != null)
                {
                    // context is the opponent score, so handlers get the same Score passed to the
                    // constructor.
                    duelRideFinished(this.context as Score, rideResult);
                }
                Config.SaveLevelsForOffline();
            });
        }

        public virtual void Start(Ride ride)
        {
            // Level fails are updated only when the ride's failsCount is zero or less.
            if( ride.failsCount <= 0 )
            {
                Config.UpdateLevelFails( ride.level.name );
            }
        }
        public IContext context
        {
            get { return _opponentScore; }
        }

        public IGhost ghost
        {
            get { return _opponentScore as IGhost; }
        }

        public bool vsFriend
        {
            get;
            private set;
        }

        public bool CanRestart(int restartCount)
        {
            // Restarts at counts 0 to 2 are allowed. At count 3, a restart is allowed only when a
            // video-ad restart is available. From count 4, none are allowed.
            return ((restartCount < 3) || (restartCount < 4 && VideoAdsController.IsRestartLevelAvailable));
        }

        public int RestartsLeft(int restartCount)
        {
            // Counts the three free restarts: count 1 leaves 2, and count 3 leaves 0.
            return 3 - restartCount;
        }

        public string displayType
        {
            get { return "Race for cash"; }
        }

        public Ride.State state
        {
            get
            {
                // A longer time than the ghost's loses, a shorter one wins, and an equal time
                // gives Draft; 41.2 against 40.9 is Defeat.
                if (Ride.instance.distanceTime > ghost.time)
                {
                    return Ride.State.Defeat;
                }
                else if (Ride.instance.distanceTime < ghost.time)
                {
                    return Ride.State.Victory;
                }
                else
                {
                    return Ride.State.Draft;
                }
            }
        }

        public void SubscribeResult(Action<RideResult, bool> onResult)
        {
            // The handler is kept for later answers and, if one has come, is called at once; the
            // cup flag is then worked out again from the current levelCups.
            _rideReported += onResult;
            if (_result != null)
            {
                onResult(_result, Config.levelCups > _levelCupsBefore);
            }
        }

        public void UnubscribeResult(Action<RideResult, bool> onResult)
        {
            _rideReported -= onResult;
        }

        public MotoInfo.Descriptor forceMoto
        {
            get { return null; }
        }

        public CharacterInfo.Descriptor forceCharacter
        {
            get { return null; }
        }
    }
    /// <summary>
    /// Training against an opponent's score: the ride is reported as training with that score,
    /// restarts are unlimited and there is no cup flag.
    /// </summary>
    public class DuelTrainingRide : Ride.IRide
    {
        RideResult _result;
        readonly Score _opponentScore;
        private event Action<RideResult> _rideReported;

        /// <summary>
        /// A separate static event from DuelRide's, so duel listeners don't hear training results.
        /// </summary>
        public static event Action<Score, RideResult> duelRideFinished;

        public DuelTrainingRide(Score score)
        {
            _opponentScore = score;
        }

        public virtual void Finish()
        {
            // Unlike DuelRide, no cup count is taken before reporting.
            GameServer.ReportTrainingScore(Ride.instance.GetData(), _opponentScore, (rideResult) =>
            {
                _result = rideResult;
                if (_rideReported != null)
                {
                    _rideReported(rideResult);
                }
                if (duelRideFinished != null)
                {
                    duelRideFinished(this.context as Score, rideResult);
                }
                Config.SaveLevelsForOffline( );
            });
        }

        public virtual void Start(Ride ride)
        {
            if (ride.failsCount <= 0)
            {
                Config.UpdateLevelFails(ride.level.name);
            }
        }
        public IContext context
        {
            get { return _opponentScore; }
        }

        public IGhost ghost
        {
            get { return _opponentScore as IGhost; }
        }

        public bool vsFriend
        {
            get { return false; }
        }

        public bool CanRestart(int restartCount)
        {
            return true;
        }

        public int RestartsLeft(int restartCount)
        {
            return 999;
        }

        public Ride.State state
        {
            get
            {
                if (Ride.instance.distanceTime > ghost.time)
                {
                    return Ride.State.Defeat;
                }
                else if (Ride.instance.distanceTime < ghost.time)
                {
                    return Ride.State.Victory;
                }
                else
                {
                    return Ride.State.Draft;
                }
            }
        }

        public void SubscribeResult(Action<RideResult> onResult)
        {
            _rideReported += onResult;
            if (_result != null)
            {
                onResult(_result);
            }
        }

        public void UnubscribeResult(Action<RideResult> onResult)
        {
            _rideReported -= onResult;
        }

        public string displayType
        {
            get { return "Race for cash training"; }
        }

        public MotoInfo.Descriptor forceMoto
        {
            get { return null; }
        }

        public CharacterInfo.Descriptor forceCharacter
        {
            get { return null; }
        }
    }
    /// <summary>
    /// A knockout turn: the ride data is reported under the knockout id, and success or failure
    /// both reach late subscribers. No restarts are allowed.
    /// </summary>
    public class KnockoutRide : Ride.IRide
    {
        Knockout _knockout;
        /// <summary>
        /// The server's knockout after the report, kept apart from the one the ride started with.
        /// </summary>
        Knockout _result;
        /// <summary>
        /// Latched on failure so a handler added afterwards still gets fail.
        /// </summary>
        bool _reportFailed;
        
        /// <summary>
        /// Raised with the server's knockout for listeners outside this ride.
        /// </summary>
        public static event Action<Knockout> knockoutRideFinished;

        private event Action<Knockout> _knockoutReported;
        private event Action _knockoutReportFailed;

        public KnockoutRide(Knockout knockout)
        {
            _knockout = knockout;
        }

        public void Finish()
        {
            // Success stores the returned knockout and raises both events; failure sets the latch
            // and raises only the failure event.
            GameServer.ReportKnockout(Ride.instance.GetData(), _knockout.knockoutId, (knockout) =>
            {
                _result = knockout;
                if (_knockoutReported != null)
                {
                    _knockoutReported(knockout);
                }
                if (knockoutRideFinished != null)
                {
                    knockoutRideFinished(knockout);
                }                
            }, 
            () => 
            {                
                _reportFailed = true;
                if (_knockoutReportFailed != null)
                {
                    _knockoutReportFailed();
                }
            });            
        }

        public virtual void Start(Ride ride)
        {
        }

        public IContext context
        {
            // Context and ghost are the starting knockout, not the reported one.
            get { return _knockout; }
        }

        public IGhost ghost
        {
            get { return context as IGhost; }
        }

        public bool vsFriend
        {
            get { return false; }
        }

        public bool CanRestart(int restartCount)
        {
            return false;
        }

        public int RestartsLeft(int restartCount)
        {
            return 0;
        }

        public Ride.State state
        {
            get
            {
                if (Ride.instance.distanceTime > ghost.time)
                {
                    return Ride.State.Defeat;
                }
                else if (Ride.instance.distanceTime < ghost.time)
                {
                    return Ride.State.Victory;
                }
                else
                {
                    return Ride.State.Draft;
                }
            }
        }

        public void SubscribeResult(Action<Knockout> onResult, Action fail)
        {
            // Both handlers stay subscribed. A stored result calls onResult, else a past failure
            // calls fail, else nothing runs until the server answers.
            _knockoutReported += onResult;
            _knockoutReportFailed += fail;
            if (_result != null)
            {
                onResult(_result);
            }
            else if (_reportFailed)
            {
                fail();
            }
        }

        public void UnubscribeResult(Action<Knockout> onResult, Action fail)
        {
            _knockoutReported -= onResult;
            _knockoutReportFailed -= fail;
        }

        public string displayType
        {
            get { return "Duel"; }
        }

        public MotoInfo.Descriptor forceMoto
        {
            get { return null; }
        }

        public CharacterInfo.Descriptor forceCharacter
        {
            get { return null; }
        }
    }
    /// <summary>
    /// A single ride run as duel training, with its own display name.
    /// </summary>
    public class KnockoutTrainingRide : SingleRide
    {
        public KnockoutTrainingRide() : base()
        {  }
        public new string displayType
        {
            get { return "Duel training"; }
        }
    }
    /// <summary>
    /// A race against a leaderboard score, reported to the leaderboard; restarts are refused and
    /// CanContinue returns true.
    /// </summary>
    public class LeaderboardRide : Ride.IRide
    {
        RideResult _result;
        readonly Score _opponentScore;
        private event Action<RideResult> _rideReported;

        public static event Action<Score, RideResult> duelRideFinished;

        public LeaderboardRide( Score score )
        {
            _opponentScore = score;
        }

        public virtual void Finish()
        {
            GameServer.ReportLeaderboardScore(Ride.instance.GetData(), _opponentScore, ( rideResult ) =>
            {
                _result = rideResult;
                if( _rideReported != null )
                {
                    _rideReported( rideResult );
                }
                if( duelRideFinished != null )
                {
                    duelRideFinished( this.context as Score, rideResult );
                }
                Config.SaveLevelsForOffline( );
            } );
        }

        public virtual void Start( Ride ride )
        {
            if( ride.failsCount <= 0 )
            {
                Config.UpdateLevelFails( ride.level.name );
            }
        }

        public IContext context
        {
            get { return _opponentScore; }
        }

        public IGhost ghost
        {
            get { return _opponentScore as IGhost; }
        }

        public bool vsFriend
        {
            get { return false; }
        }

        /// <summary>
        /// Virtual, so a subclass can change the restart and continue rules.
        /// </summary>
        public virtual bool CanRestart( int restartCount )
        {
            return false;
        }

        public virtual bool CanContinue( )
        {
            return true;
        }

        public int RestartsLeft( int restartCount )
        {
            return 999;
        }

        public Ride.State state
        {
            get
            {
                // Without a ghost the ride counts as Single, before any time is compared.
                if( ghost == null )
                {
                    return Ride.State.Single;
                }
                if( Ride.instance.distanceTime > ghost.time )
                {
                    return Ride.State.Defeat;
                }
                else if( Ride.instance.distanceTime < ghost.time )
                {
                    return Ride.State.Victory;
                }
                else
                {
                    return Ride.State.Draft;
                }
            }
        }

        public void SubscribeResult( Action<RideResult> onResult )
        {
            _rideReported += onResult;
            if( _result != null )
            {
                onResult( _result );
            }
        }

        public void UnubscribeResult( Action<RideResult> onResult )
        {
            _rideReported -= onResult;
        }

        public string displayType
        {
            get { return "Leaderboard race"; }
        }

        public MotoInfo.Descriptor forceMoto
        {
            get { return null; }
        }

        public CharacterInfo.Descriptor forceCharacter
        {
            get { return null; }
        }
    }
    /// <summary>
    /// A SingleRide with nothing changed.
    /// </summary>
    public class LevelTestingRide : SingleRide
    {
        public LevelTestingRide() : base()
        { }
    }
    /// <summary>
    /// A ride with no opponent, used as the base of the testing, training and tutorial modes;
    /// context and ghost stay null unless a subclass sets them.
    /// </summary>
    public class SingleRide : Ride.IRide
    {
        private RideResult _result;
        private event Action<RideResult> _rideReported;

        public static event Action<Score, RideResult> singleRideFinished;

        public SingleRide()
        {
        }

        public virtual void Finish()
        {
            // When logged in, the ride is reported as training with no opponent score. Offline,
            // the level is marked complete locally and no result is stored or raised, so
            // subscribers are not called.
            if( GameServer.loggedIn )
            {
                GameServer.ReportTrainingScore( Ride.instance.GetData( ), null, ( rideResult ) =>
                {
                    _result = rideResult;
                    if( _rideReported != null )
                    {
                        _rideReported( rideResult );
                    }
                    if( singleRideFinished != null )
                    {
                        // context is null unless a subclass set it, so the Score passed may be
                        // null.
                        singleRideFinished( this.context as Score, rideResult );
                    }
                    Config.SaveLevelsForOffline( );
                } );
            }
            else
            {
                Config.LevelCompleteOffline( Ride.selectedLevel );
            }
        }

        public virtual void Start(Ride ride)
        {
        }

        public IContext context
        {
            get;
            protected set;
        }

        /// <summary>
        /// Set by subclasses such as TutorialRide; the base leaves it null.
        /// </summary>
        public IGhost ghost
        {
            get;
            protected set;
        }

        public bool vsFriend
        {
            get { return false; }
        }

        public bool CanRestart(int restartCount)
        {
            return true;
        }

        public int RestartsLeft(int restartCount)
        {
            return 999;
        }

        /// <summary>
        /// Virtual so a subclass with a ghost can compare times.
        /// </summary>
        public virtual Ride.State state
        {
            get { return Ride.State.Single; }
        }

        public void SubscribeResult(Action<RideResult> onResult)
        {
            _rideReported += onResult;
            if (_result != null)
            {
                onResult(_result);
            }
        }

        public void UnubscribeResult(Action<RideResult> onResult)
        {
            _rideReported -= onResult;
        }

        public string displayType
        {
            get { return "Single player ride"; }
        }

        public virtual MotoInfo.Descriptor forceMoto
        {
            get { return null; }
        }

        public virtual CharacterInfo.Descriptor forceCharacter
        {
            get { return null; }
        }
    }
    /// <summary>
    /// A contest ride whose context is either the Contest or a ContestScore from it; the report
    /// answers with place, prize, fame prize and best time.
    /// </summary>
    public class TournamentRide : Ride.IRide
    {
        int _position;
        int _prize;
        int _prizeFame;
		float _bestTime;
        /// <summary>
        /// Marks the answer as come, since the four values can't show that by themselves.
        /// </summary>
        bool _resultGotten;

        public static event Action<Contest> contestRideFinished;
        private event Action<int, int, int, float> _contestReported;

        public TournamentRide(Contest contest)
        {
            context = contest;
        }


        /// <summary>
        /// Started from a contest score, whose contest is the one reported.
        /// </summary>
        public TournamentRide(ContestScore contestScore)
        {
            context = contestScore;
        }

        public Contest contest
        {
            get
            {
                // A context that isn't a Contest is taken as a ContestScore, and its contest is
                // used.
                var c = context as Contest;
                if (c == null)
                {
                    c = (context as ContestScore).contest;
                }
                return c;
            }
        }

        public void Finish()
        {
            // The callback stores the four values before raising events, so a subscriber added
            // later gets the same ones; the prize is also sent to Messenger under ContestReported.
            GameServer.ContestReport(Ride.instance.GetData(), contest.id, (position, prize, prizeFame, bestTime) =>
            {
                _position = position;
                _prize = prize;
                _prizeFame = prizeFame;
                _bestTime = bestTime;
                _resultGotten = true;
                if (_contestReported != null)
                {
                    _contestReported(position, prize, prizeFame, bestTime);
                }
                if (contestRideFinished != null)
                {
                    contestRideFinished(contest);
                }
                Messenger.Invoke<int>(Analytics.AnalyticsHelper.FinishReportAction.ContestReported, prize);
            });
        }

        public virtual void Start(Ride ride)
        {
        }

        public IContext context
        {
            get;
            private set;
        }

        public IGhost ghost
        {
            // Null when the context object doesn't implement IGhost, which makes state Single.
            get { return context as IGhost; }
        }

        public bool vsFriend
        {
            get { return false; }
        }

        public bool CanRestart(int restartCount)
        {
            return false;
        }

        public int RestartsLeft(int restartCount)
        {
            return 999;
        }

        public Ride.State state
        {
            get
            {
                if (ghost == null)
                {
                    return Ride.State.Single;
                }
                if (Ride.instance.distanceTime > ghost.time)
                {
                    return Ride.State.Defeat;
                }
                else if (Ride.instance.distanceTime < ghost.time)
                {
                    return Ride.State.Victory;
                }
                else
                {
                    return Ride.State.Draft;
                }
            }
        }

        public void SubscribeResult(Action<int, int, int, float> onResult)
        {
            _contestReported += onResult;
            // UIContestFinish subscribes this way and shows position + 1 and the prize.
            if (_resultGotten)
            {
                onResult(_position, _prize, _prizeFame, _bestTime);
            }
        }

		public void UnubscribeResult(Action<int, int, int, float> onResult, Action fail)
        {
            _contestReported -= onResult;
        }

        public string displayType
        {
            get { return "Tournament"; }
        }

        public MotoInfo.Descriptor forceMoto
        {
            get { return null; }
        }

        public CharacterInfo.Descriptor forceCharacter
        {
            get { return null; }
        }
    }
    /// <summary>
    /// A scripted ride against a local ghost that forces the given bike and rider descriptors; the
    /// parameterless form forces nothing and has no ghost.
    /// </summary>
    public class TutorialRide : SingleRide
    {
        private MotoInfo.Descriptor _motoDescriptor;
        private CharacterInfo.Descriptor _characterDescriptor;

        public TutorialRide() : base()
        {
        }

        public TutorialRide(LocalGhost localGhost, MotoInfo.Descriptor motoDescriptor, CharacterInfo.Descriptor characterDescriptor)
        {
            // The local ghost is both context and ghost, and the descriptors are what forceMoto
            // and forceCharacter return.
            context = localGhost;
            ghost = localGhost;
            _motoDescriptor = motoDescriptor;
            _characterDescriptor = characterDescriptor;
        }

        /// <summary>
        /// Logs an error and skips SingleRide's report and offline completion.
        /// </summary>
        public override void Finish()
        {
            Debug.LogError("Finish futorial ride");
        }

        

        public override Ride.State state
        {
            get
            {
                if (ghost == null)
                {
                    return Ride.State.Single;
                }
                if (Ride.instance.distanceTime > ghost.time)
                {
                    return Ride.State.Defeat;
                }
                else if (Ride.instance.distanceTime < ghost.time)
                {
                    return Ride.State.Victory;
                }
                else
                {
                    return Ride.State.Draft;
                }
            }
        }

        public new string displayType
        {
            get { return "Tutorial"; }
        }

        public override MotoInfo.Descriptor forceMoto
        {
            get { return _motoDescriptor; }
        }

        

        public override CharacterInfo.Descriptor forceCharacter
        {
            get { return _characterDescriptor; }
        }
    }
    /// <summary>
    /// Replays a contest score, which serves as both context and ghost.
    /// </summary>
    public class ViewContestShadowRide : ViewShadowRide
    {
        private ContestScore2 _contestScore;

        public ViewContestShadowRide(ContestScore2 contestScore)
        {
            _contestScore = contestScore;
        }

        public override IContext context
        {
            get { return _contestScore; }
        }

        public override IGhost ghost
        {
            get { return _contestScore; }
        }
    }
    /// <summary>
    /// Base for replay rides: Finish reports nothing, restarts are unlimited, state is Single
    /// unless overridden, and nothing is forced. Subclasses supply context and ghost from one
    /// stored score.
    /// </summary>
    public abstract class ViewShadowRide : Ride.IRide
    {
        public abstract IContext context { get; }
        public abstract IGhost ghost { get; }

        public virtual void Finish()
        {
        }

        public virtual void Start(Ride ride)
        {
        }

        public bool vsFriend
        {
            get { return false; }
        }

        public bool CanRestart(int restartCount)
        {
            return true;
        }

        public int RestartsLeft(int restartCount)
        {
            return 999;
        }

        /// <summary>
        /// Virtual, but neither replay subclass here changes it.
        /// </summary>
        public virtual Ride.State state
        {
            get { return Ride.State.Single; }
        }

        public string displayType
        {
            get { return "Viewer"; }
        }

        /// <summary>
        /// Not virtual, so replay subclasses can't force a bike or rider.
        /// </summary>
        public MotoInfo.Descriptor forceMoto
        {
            get { return null; }
        }

        public CharacterInfo.Descriptor forceCharacter
        {
            get { return null; }
        }
    }

    /// <summary>
    /// Replays a storyline score, which serves as both context and ghost.
    /// </summary>
    public class ViewStorylineShadowRide : ViewShadowRide
    {
        private Score2 _score;

        public ViewStorylineShadowRide(Score2 score)
        {
            _score = score;
        }

        public override IContext context
        {
            get { return _score; }
        }

        public override IGhost ghost
        {
            get { return _score; }
        }
    }
}
