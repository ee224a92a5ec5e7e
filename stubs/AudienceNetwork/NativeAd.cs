// Stand-in for Facebook Audience Network's NativeAd: it loads on the next frame and reports loaded.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public sealed class NativeAd : IDisposable
    {
        public string PlacementId { get; private set; }
        public bool IsValid { get; private set; }
        public GameObject RegisteredGameObject { get; private set; }
        public Action NativeAdDidLoad { get; set; }
        public Action<string> NativeAdDidFailWithError { get; set; }
        public NativeAd(string placementId) { PlacementId = placementId; }
        public void RegisterGameObject(GameObject gameObject) { RegisteredGameObject = gameObject; }
        /// <summary>
        /// This stub always loads on the next frame and never fails; Audience Network loads over
        /// the network and can fail.
        /// </summary>
        public void LoadAd()
        {
            EngineHost.NextFrame(() =>
            {
                IsValid = true;
                EngineHost.Print("Ad shown: native " + PlacementId);
                NativeAdDidLoad?.Invoke();
            });
        }
        public void Dispose() { IsValid = false; }
    }
}
