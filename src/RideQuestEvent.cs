/*
 * Base for quests driven by rides: while enabled it listens to Ride start and finish and remembers
 * the concrete ride's context at start. At finish it passes the current context to ProcessRide for
 * subclasses to judge.
 */
using Vellatix.TrialXtreme;
using UnityEngine;

public abstract class RideQuestEvent : QuestEvent
{
    protected IContext lastContext;

    protected override void SubscribeEvents()
    {
        base.SubscribeEvents();

        Ride.rideStarted += OnRideStarted;
        Ride.rideFinished += OnRideFinished;
    }

    protected override void UnsubscribeEvents()
    {
        base.UnsubscribeEvents();

        Ride.rideStarted -= OnRideStarted;
        Ride.rideFinished -= OnRideFinished;
    }

    void OnRideStarted(Ride ride)
    {
        lastContext = Ride.concreteRide.context;
    }

    private void OnRideFinished(Ride ride)
    {
        ProcessRide(ride, Ride.concreteRide.context);
    }

    protected abstract void ProcessRide(Ride ride, IContext context);
}
