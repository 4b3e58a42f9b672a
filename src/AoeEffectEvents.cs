/*
 * Base for AOE effects that react to an AoeObject through overridable hooks. AoeEffectInit stores
 * the options once. AoeSubscribe then attaches the hooks to an object's events, and because one
 * instance can serve many objects, each hook receives the object that raised it.
 */
using System;

public abstract class AoeEffectEvents : IAoeEffectInitializer, IAoeEffectSubscriber
    {
        protected AoeOptions<Aoe.EffectOption> Options { get; private set; }

        public void AoeEffectInit(AoeOptions<Aoe.EffectOption> options)
        {
            if (Options != null)
                throw new Exception("Initing aoeEffectEventsSubscriber but Options already != null");

            Options = options;
        }

        public void AoeSubscribe(AoeObject aoe)
        {
            aoe.InitComplete += OnInit;
            aoe.Destroying += OnDestroy;
            aoe.Unsubscribe += OnUnsubscribe;
            aoe.TargetAppeared += OnTargetAppeared;
            aoe.TargetsUpdated += OnTargetsUpdated;
            aoe.EventRaised += OnEventRaised;
        }

        protected virtual void OnEventRaised(AoeObject aoe, Aoe.Event eventType)
        {
        }

        protected virtual void OnTargetsUpdated(AoeObject aoe, bool firstTime)
        {
        }

        protected virtual void OnTargetAppeared(AoeObject aoe, ICommonBehaviour unit, bool firstTime)
        {
        }

        protected virtual void OnInit(AoeObject aoe)
        {
        }

        protected virtual void OnDestroy(AoeObject aoe)
        {
        }

        /// <summary>
        /// Not virtual, so every subscription is undone the same way; AoeObject raises Destroying
        /// before Unsubscribe, so OnDestroy overrides still run first.
        /// </summary>
        void OnUnsubscribe(AoeObject aoe)
        {
            aoe.InitComplete -= OnInit;
            aoe.Destroying -= OnDestroy;
            aoe.Unsubscribe -= OnUnsubscribe;
            aoe.TargetAppeared -= OnTargetAppeared;
            aoe.TargetsUpdated -= OnTargetsUpdated;
            aoe.EventRaised -= OnEventRaised;
        }
    }
