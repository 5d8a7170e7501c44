// Stand-in for the AWS Mobile SDK for Unity's Amazon namespace: RegionEndpoint, and UnityInitializer,
// the component that delivers the SDK's callbacks on the main thread, here on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Amazon
{
    public class RegionEndpoint
    {
        public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1");

        public string SystemName { get; private set; }

        private RegionEndpoint(string systemName)
        {
            SystemName = systemName;
        }

        public static RegionEndpoint GetBySystemName(string systemName)
        {
            return systemName == USEast1.SystemName ? USEast1 : new RegionEndpoint(systemName);
        }
    }

    public class UnityInitializer : MonoBehaviour
    {
        private static UnityInitializer _instance;
        private List<Action> _queued = new List<Action>();
        private List<Action> _ready = new List<Action>();

        public static void AttachToGameObject(GameObject gameObject)
        {
            _instance = gameObject.GetComponent<UnityInitializer>();
            if (_instance == null) _instance = gameObject.AddComponent<UnityInitializer>();
        }

        // Work handed over in one frame runs in the Update of a later one.
        internal static void Dispatch(Action work)
        {
            _instance._queued.Add(work);
        }

        private void Update()
        {
            List<Action> ready = _ready;
            _ready = new List<Action>();
            foreach (Action work in ready) work();
        }

        private void LateUpdate()
        {
            _ready.AddRange(_queued);
            _queued.Clear();
        }
    }
}
