using System.Collections.Generic;
using BelnoTor;
using Blueprints.BlueprintWorkshopUploader;
using Blueprints.BuildModes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Blueprints
{
    /// <summary>
    /// The panel listing the player's blueprints. It registers itself on Awake and starts hidden;
    /// opening it closes the construction bar's menu and lists the blueprints, one entry each: a
    /// click on an entry selects it and starts placing it. The panel also starts a new selection,
    /// saves it under the name typed in, and uploads the selected blueprint to the workshop.
    /// </summary>
    public class BlueprintsPanel : MonoBehaviour
    {
        public static BlueprintsPanel instance { get; private set; }

        public bool isOpen => gameObject.activeSelf;

        public Button entryPrefab;

        public Transform entriesParent;

        public TMP_InputField nameField;

        public readonly List<Blueprint> blueprints = new List<Blueprint>();

        public Blueprint selected { get; private set; }

        private readonly List<Button> _entries = new List<Button>();

        private void Awake()
        {
            instance = this;
            BlueprintWorkshopUploader.BlueprintWorkshopUploader.uploadSuccessful += BlueprintsSaveLoad.Save;
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            BlueprintWorkshopUploader.BlueprintWorkshopUploader.uploadSuccessful -= BlueprintsSaveLoad.Save;
            if (instance == this)
            {
                instance = null;
            }
        }

        public void Toggle(ConstructionBarBuiltInBehaviours constructionBar)
        {
            if (isOpen)
            {
                Hide();
                return;
            }
            constructionBar.constructionBar.menu.Close();
            gameObject.SetActive(true);
            Refresh();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Lists the blueprints anew, and asks the workshop whether the uploaded ones are still there.
        /// </summary>
        public void Refresh()
        {
            foreach (Button entry in _entries)
            {
                Destroy(entry.gameObject);
            }
            _entries.Clear();
            blueprints.Clear();
            blueprints.AddRange(BlueprintsSaveLoad.LoadAll());

            foreach (Blueprint blueprint in blueprints)
            {
                Button entry = Instantiate(entryPrefab, entriesParent);
                entry.name = blueprint.name;
                entry.gameObject.SetActive(true);
                entry.onClick.AddListener(() => Select(blueprint));
                _entries.Add(entry);
            }

            BlueprintWorkshopAPI.CheckBlueprintsStillInWorkshop(blueprints.FindAll(b => b.isInTheWorkshop && !b.isLoadedFromWorkshop));
        }

        public void Select(Blueprint blueprint)
        {
            selected = blueprint;
            BlueprintPlaceMode.instance.Place(blueprint);
        }

        public void NewBlueprint()
        {
            BlueprintCreateMode.instance.StartMode();
        }

        public void SaveSelection()
        {
            string name = string.IsNullOrEmpty(nameField.text) ? BlueprintCreationData.defaultName : nameField.text;
            if (BlueprintCreateMode.instance.Save(name) != null)
            {
                BlueprintCreateMode.instance.StopMode();
                Refresh();
            }
        }

        public void UploadSelected()
        {
            BlueprintWorkshopUploader.BlueprintWorkshopUploader.Upload(selected);
        }
    }
}
