using System;
using UnityEngine;
using Xunit;

namespace BelnoTor.Tests
{
	/// <summary>
	/// The engine stand-in is one global state, so tests that use it share the "Engine"
	/// collection and never run at the same time.
	/// </summary>
	[Collection("Engine")]
	public class CoreTests : IDisposable
	{
		public CoreTests()
		{
			EngineLoop.Reset();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
		}

		[Fact]
		public void AnimateSizeTweensBetweenClosedAndOpenedSizeOverFrames()
		{
			var go = new GameObject("Panel", typeof(RectTransform));
			var rect = (RectTransform) go.transform;
			go.SetActive(false);
			var animate = go.AddComponent<AnimateSize>();
			animate.Target = rect;
			animate.TweenSpeed = 0.5f;
			animate.ClosedSize = new Vector2(10f, 20f);
			animate.OpenedSize = new Vector2(110f, 220f);
			animate.Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			animate.StartClosed = true;
			go.SetActive(true);
			Assert.Equal(new Vector2(10f, 20f), rect.sizeDelta);

			// At 60 frames a second and a tween speed of 0.5 s, each frame moves 1/30 of the way.
			animate.Open();
			EngineLoop.RunFrames(15);
			Assert.InRange(rect.sizeDelta.x, 55f, 65f);
			Assert.InRange(rect.sizeDelta.y, 110f, 130f);

			EngineLoop.RunFrames(20);
			Assert.Equal(110f, rect.sizeDelta.x, 3);
			Assert.Equal(220f, rect.sizeDelta.y, 3);

			animate.Close();
			EngineLoop.RunFrames(35);
			Assert.Equal(10f, rect.sizeDelta.x, 3);
			Assert.Equal(20f, rect.sizeDelta.y, 3);
		}
	}
}
