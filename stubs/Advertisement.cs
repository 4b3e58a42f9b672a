// Stand-in for the Unity Ads SDK: placements load at once, and an ad plays for a few seconds of
// real time and always ends as watched.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public interface IUnityAdsListener
    {
        void OnUnityAdsReady(string placementId);

        void OnUnityAdsDidError(string message);

        void OnUnityAdsDidStart(string placementId);

        void OnUnityAdsDidFinish(string placementId, ShowResult showResult);
    }

    public static class Advertisement
    {
        public const float AdLength = 3f;

        private static readonly List<IUnityAdsListener> listeners = new List<IUnityAdsListener>();
        private static readonly HashSet<string> readyPlacements = new HashSet<string>();
        private static string showing;

        public static bool isSupported
        {
            get
            {
                return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ||
                    Application.isEditor;
            }
        }

        public static bool isInitialized { get; private set; }

        public static bool isShowing
        {
            get { return showing != null; }
        }

        public static void AddListener(IUnityAdsListener listener)
        {
            listeners.Add(listener);
        }

        /// <summary>
        /// gameId and testMode are ignored in this stub, and initialization completes at once.
        /// Unity Ads uses the game ID to reach its service and initializes asynchronously.
        /// </summary>
        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = isSupported;
            if (!isInitialized)
                Error("Unity Ads is not supported on " + Application.platform);
        }

        public static void Load(string placementId)
        {
            if (!isInitialized)
            {
                Error("Load " + placementId + " before Initialize");
                return;
            }

            readyPlacements.Add(placementId);
            foreach (IUnityAdsListener listener in listeners.ToArray())
                listener.OnUnityAdsReady(placementId);
        }

        public static bool IsReady(string placementId)
        {
            return readyPlacements.Contains(placementId);
        }

        public static void Show(string placementId)
        {
            if (showing != null || !readyPlacements.Remove(placementId))
            {
                Error("Show " + placementId + ": placement not ready");
                return;
            }

            showing = placementId;
            Debug.Log("Advertisement: showing " + placementId);
            foreach (IUnityAdsListener listener in listeners.ToArray())
                listener.OnUnityAdsDidStart(placementId);

            var player = new GameObject("Advertisement").AddComponent<AdPlayer>();
            Object.DontDestroyOnLoad(player.gameObject);
            player.StartCoroutine(player.Play(placementId));
        }

        private static void Finish(string placementId)
        {
            showing = null;
            Debug.Log("Advertisement: finished " + placementId);
            foreach (IUnityAdsListener listener in listeners.ToArray())
                listener.OnUnityAdsDidFinish(placementId, ShowResult.Finished);
        }

        private static void Error(string message)
        {
            foreach (IUnityAdsListener listener in listeners.ToArray())
                listener.OnUnityAdsDidError(message);
        }

        private class AdPlayer : MonoBehaviour
        {
            public IEnumerator Play(string placementId)
            {
                yield return new WaitForSecondsRealtime(AdLength);
                Destroy(gameObject);
                Finish(placementId);
            }
        }
    }
}
