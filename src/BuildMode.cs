/*
 * Abstract base for build modes. Each frame, _Update asks the subclass to Validate the placement,
 * prices it with GetBuildCost, checks that the local player can pay, then updates the preview and
 * tooltip and calls Finish when a build is requested. While a build mode is enabled, the materials
 * of the configured resource nodes are faded. They are gathered when the world becomes ready,
 * switched to Fade with a lower alpha in OnEnable and back to Opaque in OnDisable. Subclasses can
 * override the tooltip text, the build trigger and Pay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BelnoTor
{
    public abstract class BuildMode : EditMode
    {
        [GameDataObjectProperty(typeof(ResourceNode))]
        public List<ResourceNode> resourcesToFade;
        [Range(0f, 1f)]
        public float resourcesToFadeAlphaWhenBuilding = 0.25f;

        protected abstract void UpdatePreview(bool valid); //valid == false -> invalid preview
        protected abstract string billDescription { get; }

        //returns true == buildMode is still valid and no other action necessary
        protected abstract bool Validate(out string str); //message contains information about why we cannot build here
        protected abstract double GetBuildCost(); //in money
        protected abstract void Finish(); //call when the player wants to build

        /// <summary>
        /// Shared materials, so changing one affects every object that uses it.
        /// </summary>
        private List<Material> _materialsToFade = new List<Material>();

        public override void OnWorldBecameReady(bool isLoadedFromSavegame)
        {
            base.OnWorldBecameReady(isLoadedFromSavegame);
            InitializeMaterialsToFadeCache();
        }

        private void InitializeMaterialsToFadeCache()
        {
            // One pooled renderer list, cleared before each visualization is scanned and returned
            // to the pool at the end.
            List<Renderer> resourceDrawers = ListPool<Renderer>.Get();

            foreach (var resource in resourcesToFade)
            {
                var vizs = ManagerBehaviour<ThemeManager>.instance.theme.GetVisualizationProvider(resource).GetAllVisualizations(null);
                foreach (var viz in vizs)
                {
                    resourceDrawers.Clear();
                    viz.GetComponentsInChildren(resourceDrawers);

                    foreach (var drawer in resourceDrawers)
                    {
                        foreach (var material in drawer.sharedMaterials)
                        {
                            _materialsToFade.Add(material);
                        }
                    }
                }
                // The visualization list comes from the pool and goes back once it has been read.
                ListPool<GameObject>.Return(vizs);
            }

            ListPool<Renderer>.Return(resourceDrawers);
        }

        public override void OnEnable()
        {
            base.OnEnable();

            foreach (var material in _materialsToFade)
            {
                // The render mode is switched to Fade before the alpha is lowered.
                StandardShaderUtils.ChangeRenderMode(material, StandardShaderUtils.BlendMode.Fade);
                Color color = material.color;
                material.color = new Color(color.r, color.g, color.b, resourcesToFadeAlphaWhenBuilding);
            }
        }

        public override void OnDisable()
        {
            base.OnDisable();
            foreach (var material in _materialsToFade)
                StandardShaderUtils.ChangeRenderMode(material, StandardShaderUtils.BlendMode.Opaque);
            SimpleTooltip.CloseTooltip();
        }

        protected override void _Update()
        {
            // On a valid placement, the tooltip shows the cost and the preview counts as valid
            // only if the player can pay. A build request is honoured only when the player can
            // pay; otherwise the tooltip becomes the cannot-afford text.
            if (Validate(out var str))
            {
                double buildCost = GetBuildCost();
                UpdateTooltipMessage(buildCost);
                bool isOwningPlayerAbleToPay = Player.localPlayer.Get<IMoneyAgent>().CanPay(buildCost);
                UpdatePreview(isOwningPlayerAbleToPay);

                if (isOwningPlayerAbleToPay)
                {
                    if (IsBuildingRequested())
                    {
                        Finish();
                    }
                }
                else
                {
                    UpdateTooltip(LocalizedTextTable.instance.cannotAfford);
                }
            }
            else
            {
                // A failure with a message, even an empty one, tints the preview invalid and shows
                // the placement error. A null message only closes the tooltip and leaves the
                // preview as it was.
                if (str != null)
                {
                    UpdatePreview(false);
                    UpdateTooltip(string.Format(LocalizedTextTable.instance.invalidPlacement, str));
                }
                else
                {
                    SimpleTooltip.CloseTooltip();
                }
            }
        }

        protected virtual void Pay(double calculatedCost)
        {
            // A zero cost or a missing MoneyManager sends nothing. Otherwise money moves from the
            // local player to the state, booked as infrastructure construction at the world
            // position of the hovered tile.
            if (calculatedCost != 0 && ManagerBehaviour<MoneyManager>.instance)
            {
                ManagerBehaviour<MoneyManager>.instance.EasyMoneySend(Player.localPlayer.Get<IMoneyAgent>(), State.instance.Get<IMoneyAgent>(), calculatedCost, ManagerBehaviour<MoneyManager>.instance.infrastructureConstructionCategory, World.Pos(MousePos.tileIndex));
            }
        }

        protected virtual void UpdateTooltipMessage(double buildCost)
        {
            UpdateTooltip(Currency.ToString(buildCost, CurrencyFormat.AUTO));
        }

        protected virtual bool IsBuildingRequested()
        {
            // A left click counts only when the pointer is not over UI.
            return Input.GetMouseButtonDown(0) && !Utils.IsPointerOverUI();
        }
    }
}
