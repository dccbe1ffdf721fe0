/*
 * Drives Steam Workshop uploads of blueprints and checks whether uploaded blueprints still exist
 * there. Only one upload runs at a time, tracked in static fields. A new blueprint first goes
 * through CreateItem; OnCreatedItem stores its workshop id and calls UploadUpdateBlueprint again
 * to submit content, and OnItemUploaded finishes. FinishUpload clears the static state and signals
 * the shared BlueprintUploadHandle. Steam call results only arrive while SteamAPI.RunCallbacks is
 * pumped, which the caller must do. A separate query path marks blueprints that no longer resolve
 * in the workshop.
 */
using BelnoTor;
using Steamworks;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Blueprints.BlueprintWorkshopUploader
{
    public static class BlueprintWorkshopAPI
    {
        static bool isInitialized = false;

        static Steamworks.Callback<Steamworks.CreateItemResult_t> onCreatedItem;
        /// <summary>
        /// Query handle shared between CheckBlueprintsStillInWorkshop and its result callback,
        /// which reads and then releases it.
        /// </summary>
        static Steamworks.UGCQueryHandle_t ugcDetailsRequest;

        /// <summary>
        /// Kept across the create step so the handle returned to the caller is the one FinishUpload
        /// later signals.
        /// </summary>
        private static BlueprintUploadHandle currentUploadHandle;

        /// <summary>
        /// Non-null while a create or update request is pending; UploadUpdateBlueprint throws if it
        /// is set.
        /// </summary>
        static Blueprint currentlyHandlingBlueprint;

        public static void InitApi()
        {
            if (isInitialized) return;
            isInitialized = true;
        }


        /// <summary>
        /// Clears the static state before signalling, so a waiter woken by isDone can start another
        /// upload at once.
        /// </summary>
        static void FinishUpload(BlueprintUploadHandle handle, bool success)
        {
            currentlyHandlingBlueprint = null;
            currentUploadHandle = null;

            handle.wasSuccessfull = success;
            handle.isDone.Set();
        }

        


        static void OnCreatedItem(Steamworks.CreateItemResult_t result, bool IOFailure)
        {
            if (result.m_eResult != Steamworks.EResult.k_EResultOK)
            {
                Debug.Log("Item creation error: " + result.m_eResult);
                FinishUpload(currentUploadHandle, false);
                return;
            }

            if (IOFailure)
            {
                Debug.Log("IO Error!");
                FinishUpload(currentUploadHandle, false);
                return;
            }

            // Marks the blueprint as in the workshop before content is sent, so the recursive call
            // below takes the update branch.
            currentlyHandlingBlueprint.isInTheWorkshop = true;
            currentlyHandlingBlueprint.workshopId = result.m_nPublishedFileId.m_PublishedFileId;

            Debug.Log("Create workshop item with id " + currentlyHandlingBlueprint.workshopId);

            var blueprintToUploadAfterCreation = currentlyHandlingBlueprint;
            // Must be cleared first; otherwise UploadUpdateBlueprint would see an upload in
            // progress and throw.
            currentlyHandlingBlueprint = null;

            UploadUpdateBlueprint(blueprintToUploadAfterCreation);


        }

        static void OnItemUploaded( Steamworks.SubmitItemUpdateResult_t result, bool IOFailure)
        {
            // The temporary content folder is removed whatever the result, so no failure path
            // leaves it behind.
            BlueprintsSaveLoad.RemoveContentFolderForUploading();

            if (result.m_eResult != Steamworks.EResult.k_EResultOK)
            {
                Debug.Log("Item creation error: " + result.m_eResult);
                //Can happen when the steam cloud is full, or if a preview image is larger than 1MB
                if (result.m_eResult == Steamworks.EResult.k_EResultFileTooBig)
                {
                    Debug.Log("!!! Preview image is larger than 1mb or your steam cloud has no more storage !!!");
                }
                
                FinishUpload(currentUploadHandle, false);
                return;
            }

            if (IOFailure)
            {
                Debug.Log("IO Error!");
                FinishUpload(currentUploadHandle, false);
                return;
            }


            FinishUpload(currentUploadHandle, true);
        }

        /// <summary>
        /// Returns full paths of .layout files in the top folder of every installed subscribed
        /// item; returns an empty list when Steam cannot be initialised.
        /// </summary>
        public static List<string> GetAllSubscribedBlueprints()
        {
            var layoutsPaths = new List<string>();
            
            if (!Steamworks.SteamAPI.Init()) return layoutsPaths;
            
            //Checking if we're subscribed to some itms
            uint numSubscribedItems = Steamworks.SteamUGC.GetNumSubscribedItems();
            PublishedFileId_t[] items = new PublishedFileId_t[numSubscribedItems];
            // The returned count may be smaller than the array, so the loop uses it rather than
            // items.Length.
            uint numItemsFilled = Steamworks.SteamUGC.GetSubscribedItems(items, numSubscribedItems);
            
            ulong itemSize = 0;
            string itemDir = Steamworks.Constants.k_cchDeveloperMetadataMax.ToString();
            // Maximum length of the install path Steam writes into itemDir.
            var bufferSize = 1000u;//1000 characters should be more than enough to represent path to the workshop item
            uint timeStamp = 0;
            for (uint i = 0; i < numItemsFilled; ++i)
            {
                Steamworks.SteamUGC.GetItemInstallInfo(items[i], out itemSize, out itemDir, bufferSize, out timeStamp);
                Debug.Log("GetItemInstallInfo path: "+ itemDir + ", size: "+itemSize);
                // Items that are subscribed but not yet installed give no usable folder and are
                // skipped.
                if (!string.IsNullOrEmpty(itemDir) && Directory.Exists(itemDir))
                {
                    // GetFiles without a search option lists only the top folder, so layouts in
                    // subfolders are not found.
                    var files = Directory.GetFiles(itemDir);

                    foreach (var file in files)
                    {
                        if (file.EndsWith(".layout"))
                        {
                            layoutsPaths.Add(file);
                        }
                    }
                }
            }

            return layoutsPaths;
        }

        /// <summary>
        /// Either starts an item update for a blueprint that already has a workshop id, or creates
        /// the item first. Both return the same handle, which is signalled only when the whole
        /// chain ends.
        /// </summary>
        public static BlueprintUploadHandle UploadUpdateBlueprint(Blueprint blueprint)
        {
            if (currentlyHandlingBlueprint != null)
            {
                throw new InvalidOperationException("There is already an upload in progress!");
            }

            // Reused when non-null, which is what lets the call from OnCreatedItem keep the
            // caller's handle.
            if (currentUploadHandle == null)
            {
                currentUploadHandle = new BlueprintUploadHandle(currentlyHandlingBlueprint);
            }

            if (blueprint.isInTheWorkshop)
            {
                currentlyHandlingBlueprint = blueprint;
                UGCUpdateHandle_t updateHandle = Steamworks.SteamUGC.StartItemUpdate(Steamworks.SteamUtils.GetAppID(), new Steamworks.PublishedFileId_t(blueprint.workshopId));

                string title = blueprint.name;
                // Example: with prefix "Town" and name "Harbor", the title becomes "Town Harbor".
                title = GameModuleRepository.instance.currentModule.workshopTitlePrefix + " " + title;
                Steamworks.SteamUGC.SetItemTitle(updateHandle, title);
                string description = "";

                if (!string.IsNullOrEmpty(description))
                {
                    Steamworks.SteamUGC.SetItemDescription(updateHandle, description);
                }

                // Uploaded items are set to private visibility.
                Steamworks.SteamUGC.SetItemVisibility(updateHandle, WorkshopBlueprintVisibility.PRIVATE.AsSteamEnum());

                List<string> tags = new List<string>();
                tags.Add("Layout");

                Steamworks.SteamUGC.SetItemTags(updateHandle, tags);


                // Steam reads the item content from this generated folder; OnItemUploaded deletes
                // it.
                string folderPath = BlueprintsSaveLoad.GenerateContentFolderForUploading(blueprint);
                Steamworks.SteamUGC.SetItemContent(updateHandle, folderPath);

                string previewFullPath = System.IO.Path.Combine(BlueprintScreenshotMaker.saveFilesPath, blueprint.name + ".jpg");

                // Falls back to a bundled icon when no screenshot named after the blueprint
                // exists.
                if (!File.Exists(previewFullPath))
                {
                    string previewPath = "WorkshopLayoutIcon.png";
                    previewFullPath = System.IO.Path.Combine(Application.streamingAssetsPath, previewPath);
                }


                //This can fail in case the archive is greater than 1MB, this happens on screens with high resolution.
                //See: https://partner.steamgames.com/doc/api/ISteamUGC#SetItemPreview
                Steamworks.SteamUGC.SetItemPreview(updateHandle, previewFullPath);

                string changeNote = "";
                // Overwrites the description with the blueprint size; the empty description above
                // is never sent.
                Steamworks.SteamUGC.SetItemDescription(updateHandle, "Size: " + blueprint.sizeText);
                // Stored so GetUploadStatus can query progress of this update.
                currentUploadHandle.updateHandle = updateHandle;

                SteamAPICall_t handle = Steamworks.SteamUGC.SubmitItemUpdate(updateHandle, changeNote);

                // Binds the submit result to OnItemUploaded; it fires on a later RunCallbacks
                // call.
                Steamworks.CallResult<Steamworks.SubmitItemUpdateResult_t>.Create(OnItemUploaded).Set(handle);
            }
            else
            {
                currentlyHandlingBlueprint = blueprint;

                SteamAPICall_t handle = Steamworks.SteamUGC.CreateItem(Steamworks.SteamUtils.GetAppID(), Steamworks.EWorkshopFileType.k_EWorkshopFileTypeCommunity);
                // Only the create request is sent here; content follows from OnCreatedItem.
                Steamworks.CallResult<Steamworks.CreateItemResult_t>.Create(OnCreatedItem).Set(handle);
            }

            return currentUploadHandle;
        }

        public static ERemoteStoragePublishedFileVisibility AsSteamEnum(this WorkshopBlueprintVisibility visibility)
        {
            // Casts by underlying value, so each WorkshopBlueprintVisibility member must share its
            // number with the matching Steam visibility value.
            return (ERemoteStoragePublishedFileVisibility)visibility;
        }


        /// <summary>
        /// Copy of the caller's list kept until the query returns; result index i matches entry i.
        /// </summary>
        private static List<Blueprint> _blueprintsToCheckTheyStillInWorkshop = new List<Blueprint>();
        private static bool _checkingBlueprintsStillInWorkshop = false;

        public static void CheckBlueprintsStillInWorkshop(List<Blueprint> blueprintsToCheckTheyStillInWorkshop)
        {
            // Ignores new requests while a query is pending, without queuing them.
            if (_checkingBlueprintsStillInWorkshop) return;
            if (!Steamworks.SteamAPI.Init()) return;

            Debug.Log("Checking blueprints still in workshop " + blueprintsToCheckTheyStillInWorkshop.Count);

            _blueprintsToCheckTheyStillInWorkshop.Clear();

            foreach (var blueprint in blueprintsToCheckTheyStillInWorkshop)
            {
                _blueprintsToCheckTheyStillInWorkshop.Add(blueprint);
            }

            // An empty list sends no query and leaves the busy flag unset.
            if (_blueprintsToCheckTheyStillInWorkshop.Count == 0) return;

            _checkingBlueprintsStillInWorkshop = true;
            var workshopIds = new PublishedFileId_t[_blueprintsToCheckTheyStillInWorkshop.Count];
            for (int i = 0; i < _blueprintsToCheckTheyStillInWorkshop.Count; i++)
            {
                workshopIds[i] = new PublishedFileId_t(_blueprintsToCheckTheyStillInWorkshop[i].workshopId);
            }

            // Query results come back in the order of workshopIds, which the callback relies on.
            ugcDetailsRequest = Steamworks.SteamUGC.CreateQueryUGCDetailsRequest(workshopIds, (uint)_blueprintsToCheckTheyStillInWorkshop.Count);
            SteamAPICall_t steamApiCall = Steamworks.SteamUGC.SendQueryUGCRequest(ugcDetailsRequest);

            Steamworks.CallResult<Steamworks.SteamUGCQueryCompleted_t>.Create(OnBlueprintsInWorkshopResultRecieved).Set(steamApiCall);
        }

        private static void OnBlueprintsInWorkshopResultRecieved(Steamworks.SteamUGCQueryCompleted_t callResult, bool IOFailure)
        {
            // Cleared first, so any outcome, including errors, allows a new check.
            _checkingBlueprintsStillInWorkshop = false;
            if (callResult.m_eResult != EResult.k_EResultOK)
            {
                Debug.Log("QueryUGCDetailsRequest error: " + callResult.m_eResult);
                return;
            }

            if (IOFailure)
            {
                Debug.Log("IO Error!");
                return;
            }

            SteamUGCDetails_t details = new SteamUGCDetails_t();

            for (int i = 0; i < _blueprintsToCheckTheyStillInWorkshop.Count; i++)
            {
                bool success = Steamworks.SteamUGC.GetQueryUGCResult(ugcDetailsRequest, (uint)i, out details);
                // A blueprint whose entry fails or has a non-OK result loses its workshop flag and
                // id, so a later upload creates a new item.
                if (!success || details.m_eResult != EResult.k_EResultOK)
                {
                    _blueprintsToCheckTheyStillInWorkshop[i].isInTheWorkshop = false;
                    _blueprintsToCheckTheyStillInWorkshop[i].workshopId = 0;

                    continue;
                }
            }

            Steamworks.SteamUGC.ReleaseQueryUGCRequest(ugcDetailsRequest);
        }
    }

    /// <summary>
    /// Shared between BlueprintWorkshopAPI and the waiting caller: isDone is set once, and only
    /// after wasSuccessfull has been written.
    /// </summary>
    public class BlueprintUploadHandle
    {
        public System.Threading.ManualResetEvent isDone;
        public Blueprint workshopBlueprint;
        public bool wasSuccessfull;
        /// <summary>
        /// Null until an update has started; a create-only request never sets it.
        /// </summary>
        public Steamworks.UGCUpdateHandle_t? updateHandle;

        public BlueprintUploadHandle(Blueprint workshopBlueprint)
        {
            this.workshopBlueprint = workshopBlueprint;
            isDone = new System.Threading.ManualResetEvent(false);
        }

        /// <summary>
        /// Requires updateHandle to be set; reading Value on an empty nullable throws
        /// InvalidOperationException.
        /// </summary>
        public string GetUploadStatus()
        {
            ulong bytesDone, totalBytes;
            var status = SteamUGC.GetItemUpdateProgress(updateHandle.Value, out bytesDone, out totalBytes);

            // Prints the ratio formatted to two places: 512 of 1024 bytes gives "0.50"; a total of
            // 0 gives "0".
            return $"{status}: {bytesDone}/{totalBytes} (Step progress: {(totalBytes == 0 ? "0" : ((float)((double)bytesDone / totalBytes)).ToString("0.00"))} %)";
        }
    }
}
