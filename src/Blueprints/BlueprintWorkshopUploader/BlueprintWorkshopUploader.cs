/*
 * Runs a blueprint upload synchronously: after null and Steam checks, it starts the upload and
 * blocks the calling thread until the handle is signalled. It then raises uploadSuccessful or
 * uploadFailed.
 */
using System;
using Steamworks;
using UnityEngine;

namespace Blueprints.BlueprintWorkshopUploader
{
    public static class BlueprintWorkshopUploader
    {
        public static Action<Blueprint> uploadSuccessful;
        public static Action uploadFailed;
        public static void Upload(Blueprint blueprint)
        {
            if (blueprint == null)
            {
                Debug.LogError("Trying to upload null bluepirnt");
                uploadFailed?.Invoke();
                return;
            }
            Debug.Log($"Uploading blueprint: {blueprint.name}");
            if (!Steamworks.SteamAPI.Init())
            {
                Debug.Log($"Steam api init failed");
                uploadFailed?.Invoke();
                return;
            }
            var handle = BlueprintWorkshopAPI.UploadUpdateBlueprint(blueprint);
            // WaitOne(10) returns false on timeout, so RunCallbacks runs about every 10 ms; the
            // call results that set isDone are dispatched by that call.
            while (!(handle.isDone).WaitOne(10))
            {
                SteamAPI.RunCallbacks();
            }
            if (handle.wasSuccessfull)
            {
                Debug.Log($"Blueprint uploaded successfully");
                uploadSuccessful?.Invoke(blueprint);
            }
            else
            {
                Debug.Log($"Error uploading the blueprint!");
                uploadFailed?.Invoke();
            }
        }
    }
}
