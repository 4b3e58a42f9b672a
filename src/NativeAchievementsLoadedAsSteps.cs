/*
 * Signature for a callback that receives achievements keyed by string, each with an int step
 * count.
 */
using System.Collections.Generic;

public delegate void NativeAchievementsLoadedAsSteps(Dictionary<string, int> achievements);
