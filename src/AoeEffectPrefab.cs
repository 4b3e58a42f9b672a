/*
 * For each AoeObject it is subscribed to, instantiates a prefab as that object's child. It then
 * passes the stored options and the subscription on to every effect component found on the
 * instance, so prefab effects join the same event flow.
 */
using UnityEngine;
using System;

public class AoeEffectPrefab : IAoeEffectInitializer, IAoeEffectSubscriber
    {
        public AoeEffectPrefab(GameObject prefab)
        {
            Prefab = prefab;
        }

        GameObject Prefab { get; set; }
        protected AoeOptions<Aoe.EffectOption> Options { get; private set; }

        public void AoeEffectInit(AoeOptions<Aoe.EffectOption> options)
        {
            if (Options != null)
                throw new Exception("Initing aoeEffectPrefabSubscriber but Options already != null");

            Options = options;
        }

        public void AoeSubscribe(AoeObject aoe)
        {
            GameObject instance = UnityEngine.Object.Instantiate<GameObject>(Prefab);
            // Passing false keeps the prefab's local transform, so the instance sits relative to
            // the AOE and goes away with it as a child.
            instance.transform.SetParent(aoe.transform, false);

            IAoeEffectSubscriber[] subscribers = instance.GetComponentsInChildren<IAoeEffectSubscriber>();
            foreach (IAoeEffectSubscriber sub in subscribers)
            {
                var init = sub as IAoeEffectInitializer;

                if (init != null) init.AoeEffectInit(Options);
                sub.AoeSubscribe(aoe);
            }
        }
    }
