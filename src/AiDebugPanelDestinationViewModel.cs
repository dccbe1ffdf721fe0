/*
 * Exposes one manual destination slot's product, source and destination to a debug panel row,
 * reading everything live from the assigned slot, so setting slot changes every value at once.
 * While no slot is set, the reference properties return null and the two counts return 0.
 */
using SVGImporter;
using UnityEngine;

namespace BelnoTor
{
	public class AiDebugPanelDestinationViewModel
	{
		public ManualDestinationSlot slot { get; set; }

		public ProductDefinition product => slot?.product;
		public string productName => product?.productName;
		public SVGAsset productIcon => product?.svgIcon;

		public BuildingLogistics source => slot?.origin;
		public string sourceName => source?.userName;
		public SVGAsset sourceIcon => (SVGAsset) source?.building.svgIcon;
		public int minStoredAtSource => slot?.minStoredAtSource ?? 0;

		public BuildingLogistics destination => slot?.destination;
		public string destinationName => destination?.userName;
		public SVGAsset destinationIcon => (SVGAsset) destination?.building.svgIcon;
		public int maxAcceptedAtDestination => slot?.maxAcceptedAtDestination ?? 0;

		public void LookAtSource()
		{
			// Does nothing if there is no slot or the slot has no origin; otherwise the camera
			// jumps straight to the source building.
			if (source != null)
				CameraManager.instance.LookAt(source.building, LookAtMovementType.IMMEDIATE);
		}

		public void LookAtDestination()
		{
			if (destination != null)
				CameraManager.instance.LookAt(destination.building, LookAtMovementType.IMMEDIATE);
		}
	}
}
