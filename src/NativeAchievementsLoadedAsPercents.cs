/*
 * Signature for a callback that receives achievements keyed by string, each with a float value.
 */
using System.Collections.Generic;

public delegate void NativeAchievementsLoadedAsPercents(Dictionary<string, float> achievements);
