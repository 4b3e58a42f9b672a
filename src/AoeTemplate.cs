/*
 * Holds the effects and options shared by AoeObjects. CreateTemplate runs once, and
 * SubscribeObject hooks every effect to each new object, so the same effect instances serve all
 * objects of this template.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class AoeTemplate
    {
        bool Created { get; set; }
        List<IAoeEffectSubscriber> Effects { get; set; }
        public AoeOptions<Aoe.TemplateOption> Options { get; private set; }

        public void CreateTemplate(List<IAoeEffectSubscriber> effects, AoeOptions<Aoe.TemplateOption> options)
        {
            if (Created)
                throw new System.Exception("AoeTemplate already created");

            Created = true;
            
            bool shouldTrackUnits;
            // Tracking defaults to true when the option is missing.
            options.TryGetOption(Aoe.TemplateOption.TrackingUnits, out shouldTrackUnits, true);
            if (shouldTrackUnits)
            {
                // Tracking templates always get a one-second scan delay; since the indexer rejects
                // duplicates, the options passed in must not already hold TargetsUpdateDelay.
                options[Aoe.TemplateOption.TargetsUpdateDelay] = 1f;
            }

            Effects = effects;
            Options = options;
        }

        public void SubscribeObject(AoeObject obj)
        {
            foreach (IAoeEffectSubscriber effect in Effects)
            {
                effect.AoeSubscribe(obj);
            }
        }

        public bool IsHaveEffect<T>()
            where T : IAoeEffectSubscriber
        {
            return Effects.Any(e => e is T);
        }
    }
