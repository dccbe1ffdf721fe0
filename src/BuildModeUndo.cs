/*
 * Keeps an undo stack of buildings the local player builds while the game is paused. Undo pops the
 * newest building, refunds its paid amount from the state to the player, demolishes it and plays a
 * sound. Unpausing empties the stack, and so does building anything that reports it cannot be
 * undone. Each pushed building is watched through onDemolish, so a building demolished by other
 * means leaves the stack. Other code can replace or remove entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor {
    public class BuildModeUndo : ManagerBehaviour<BuildModeUndo> {
        [GameDataObjectProperty(typeof(AudioEvent), null)]
        public AudioEvent undoAudioEvent;

        private bool _canPushBuildings;

        [GameDataObjectProperty(typeof(InputButton), null)]
        public InputButton undoButton;

        private readonly List<Building> _buildingStack = new List<Building>();

        public bool canUndo {
            get { return _buildingStack.Count > 0; }
        }

        private void Awake() {
            // Subscribing in Awake requires the build mode instance to be findable by then.
            BuildBuildingMode.instance.OnSomethingWasBuilt += OnSomethingBuilt;
        }

        private void Update() {
            // Pushing is allowed only while paused; the first unpaused frame discards the whole
            // history.
            _canPushBuildings = ManagerBehaviour<SpeedControls>.instance.isPaused;

            if (!_canPushBuildings && _buildingStack.Count > 0) {
                _buildingStack.Clear();
            }

            if (InputManager.GetButtonDown(undoButton)) {
                UndoLastAction();
            }
        }

        public void ReplaceEntry(Building oldEntry, Building newEntry) {
            if (_buildingStack.Contains(oldEntry)) {
                // Swaps the entry in place, keeping its position in the undo order.
                _buildingStack[_buildingStack.IndexOf(oldEntry)] = newEntry;
            }
        }

        public void UndoLastAction() {
            // Undo does nothing while any edit mode is active.
            if (EditMode.IsAnyEditModeCurrentlyActive(null)) {
                return;
            }

            if (_buildingStack.Count <= 0) {
                return;
            }

            var building = _buildingStack[_buildingStack.Count - 1];

            // Unsubscribing first stops OnBuildingDemolished from removing the entry during
            // demolition, so the RemoveAt below removes exactly this building.
            building.onDemolish -= OnBuildingDemolished;

            // Returns what was paid for this building, from the state to the local player, at the
            // building's position.
            ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(State.instance.Get<IMoneyAgent>(),
                Player.localPlayer.Get<IMoneyAgent>(), building.paidToBuildAmount,
                ManagerBehaviour<MoneyManager>.instance.buildingRefundCategory, building.transform.position, 0f);

            building.OnDemolish(Player.localPlayer);
            _buildingStack.RemoveAt(_buildingStack.Count - 1);
            PlayUndoSound();
        }

        public bool IsInStack(Building building) {
            return _buildingStack.Contains(building);
        }

        public void RemoveFromStack(Building building) {
            _buildingStack.Remove(building);
        }

        private void PlayUndoSound() {
            if (undoAudioEvent) {
                SoundManager.instance.PlayOneShot(undoAudioEvent, null, GameOptions.soundEffectsValue, 0);
            }
        }

        ///////////////////////////////////////////////////////////////////////////////////////////
        // Event handling
        private void OnSomethingBuilt(Building building) {
            if (building.buildingOwner != Player.localPlayer) {
                return;
            }

            if (!_canPushBuildings) {
                return;
            }

            var component = building.GetComponent<IBuildModeInfo>();
            // A building that cannot be undone wipes the history so no undo reaches past it;
            // buildings without this component count as undoable.
            if (component != null && !component.CanBeUndone()) {
                _buildingStack.Clear();
                return;
            }

            // The subscription drops the entry if the building is demolished by other means.
            building.onDemolish += OnBuildingDemolished;
            _buildingStack.Add(building);
        }

        private void OnBuildingDemolished(Building building, IActor demolisher, IActor owner) {
            if (_buildingStack.Contains(building)) {
                _buildingStack.Remove(building);
            }
        }
    }
}
