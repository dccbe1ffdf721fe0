using System;
using System.Collections.Generic;

namespace BelnoTor
{
	public static class ViewModelUtils
	{
		/// <summary>
		/// Makes the view models one per model, in the models' order: missing ones are created,
		/// surplus ones removed, and each is then updated from its model.
		/// </summary>
		public static void SyncViewModels<TModel, TViewModel>(
			List<TModel> models, List<TViewModel> viewModels,
			Func<TModel, TViewModel> create, Action<TModel, TViewModel> update)
		{
			for (int i = viewModels.Count; i < models.Count; i++)
			{
				viewModels.Add(create(models[i]));
			}
			if (viewModels.Count > models.Count)
			{
				viewModels.RemoveRange(models.Count, viewModels.Count - models.Count);
			}
			for (int i = 0; i < models.Count; i++)
			{
				update(models[i], viewModels[i]);
			}
		}
	}
}
